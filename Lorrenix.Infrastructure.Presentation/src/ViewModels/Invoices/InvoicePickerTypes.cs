using Lorrenix.Application.Customers.DTOs;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.Invoices;

/// <summary>
/// One option in the invoice-type picker.
/// </summary>
public sealed record InvoiceTypeOption(string Code, string Label);

/// <summary>
/// A customer-picker row: the raw <see cref="CustomerDto"/> together with the
/// pre-composed display name so the picker template can bind by simple
/// property paths without null-conditional gymnastics.
/// </summary>
public sealed record CustomerPickerItem(string Id, string DisplayName, CustomerDto Dto);
