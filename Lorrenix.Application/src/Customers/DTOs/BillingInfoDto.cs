namespace Lorrenix.Application.Customers.DTOs;

/// <summary>Data transfer object for customer billing and tax information.</summary>
/// <param name="FiscalCode">The Italian fiscal code.</param>
/// <param name="VatNumber">The optional Italian VAT number.</param>
/// <param name="SdiCode">The optional Codice Destinatario SDI code.</param>
/// <param name="PecAddress">The optional certified email address.</param>
public sealed record BillingInfoDto(
    string FiscalCode,
    string? VatNumber,
    string? SdiCode,
    string? PecAddress);
