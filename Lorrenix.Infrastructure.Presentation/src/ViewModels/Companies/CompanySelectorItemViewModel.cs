/*
 * Immutable entry for a company picker that holds an id, the name to show and an optional cloud
 * id, which is null when not passed.
 */
using Lorrenix.Application.Companies.DTOs;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.Companies;

public sealed class CompanySelectorItemViewModel
{
    public string Id          { get; }
    public string DisplayName { get; }
    public string? CloudId    { get; }

    public CompanySelectorItemViewModel(string id, string displayName, string? cloudId = null)
    {
        Id          = id;
        DisplayName = displayName;
        CloudId     = cloudId;
    }

}
