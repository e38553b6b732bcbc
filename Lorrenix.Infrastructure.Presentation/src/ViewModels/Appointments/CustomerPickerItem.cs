/*
 * Pairs a customer DTO with an id and a display name, which ToString returns.
 */
using Lorrenix.Application.Customers.DTOs;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.Appointments;

public sealed record CustomerPickerItem(string Id, string DisplayName, CustomerDto Dto)
{
    public override string ToString() => DisplayName;
}
