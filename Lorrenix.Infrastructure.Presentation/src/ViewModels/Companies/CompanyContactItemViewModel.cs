/*
 * Row model for a company contact that keeps the DTO's type, value and label and adds a display
 * label for the type.
 */
using Lorrenix.Application.Companies.DTOs;
using Lorrenix.Domain.Companies.ValueObjects;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.Companies;

public sealed class CompanyContactItemViewModel
{
    public string Type  { get; }
    public string Value { get; }
    public string? Label { get; }
    public string TypeLabel { get; }

    public CompanyContactItemViewModel(CompanyContactDto dto)
    {
        Type  = dto.Type;
        Value = dto.Value;
        Label = dto.Label;
        // A type string that does not parse keeps its raw text. A numeric string such as "99"
        // parses even if no member has that value, and Localize then falls back to "99".
        TypeLabel = Enum.TryParse<CompanyContactType>(dto.Type, out var t)
            ? Localize(t)
            : dto.Type;
    }

    private static string Localize(CompanyContactType t) => t switch
    {
        CompanyContactType.Phone  => "Telefono",
        CompanyContactType.MobilePhone => "Cellulare",
        CompanyContactType.Fax    => "Fax",
        CompanyContactType.Email  => "E-mail",
        CompanyContactType.PecEmail    => "PEC",
        _                         => t.ToString(),
    };
}
