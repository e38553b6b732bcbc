using ErrorOr;
using Synaptrix;

namespace Lorrenix.Application.Invoices.Commands;

/// <summary>
/// Associa a una fattura un cliente "a perdere": il dentista inserisce i dati
/// anagrafici e fiscali del paziente e l'indirizzo di fatturazione.
/// </summary>
public sealed record SetInvoiceTemporaryCustomerCommand(
    string InvoiceId,
    string CountryCode,
    string? VatId,
    string? FiscalCode,
    string? CompanyName,
    string? FirstName,
    string? LastName,
    string Street,
    string StreetNumber,
    string PostalCode,
    string City,
    string Province,
    string AddressCountry = "IT",
    string? Email = null,
    string? SdiCode = null,
    string? PecAddress = null) : IRequest<ErrorOr<Success>>;
