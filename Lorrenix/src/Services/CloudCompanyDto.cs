using System;
using System.Text.Json.Serialization;

namespace Lorrenix.Services;

/// <summary>
/// Rappresenta un'azienda posseduta dalla postazione (tenant) sul cloud Lorrenix.
/// </summary>
public sealed record CloudCompanyDto(
    [property: JsonPropertyName("id")] Guid Id,
    [property: JsonPropertyName("name")] string Name,
    [property: JsonPropertyName("vatNumber")] string VatNumber,
    [property: JsonPropertyName("fiscalCode")] string FiscalCode,
    [property: JsonPropertyName("sdiCode")] string SdiCode,
    [property: JsonPropertyName("pecAddress")] string PecAddress,
    [property: JsonPropertyName("address")] string Address,
    [property: JsonPropertyName("city")] string City,
    [property: JsonPropertyName("zipCode")] string ZipCode,
    [property: JsonPropertyName("province")] string Province,
    [property: JsonPropertyName("country")] string Country,
    [property: JsonPropertyName("email")] string Email,
    [property: JsonPropertyName("phone")] string Phone,
    [property: JsonPropertyName("notes")] string Notes,
    [property: JsonPropertyName("invoiceCredits")] int InvoiceCredits,
    [property: JsonPropertyName("updatedAt")] DateTimeOffset UpdatedAt,
    [property: JsonPropertyName("createdAt")] DateTimeOffset CreatedAt);
