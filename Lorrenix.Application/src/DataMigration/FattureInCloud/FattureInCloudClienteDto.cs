/*
 * Immutable record for one entry in Clienti. Only Denominazione is required, and every other field
 * may be null.
 */
namespace Lorrenix.Application.DataMigration.FattureInCloud;

public sealed record FattureInCloudClienteDto(
    string Denominazione,
    string? Indirizzo,
    string? Comune,
    string? Cap,
    string? Provincia,
    string? Paese,
    string? Email,
    string? Telefono,
    string? Fax,
    string? VatNumber,
    string? FiscalCode,
    string? PecAddress,
    string? SdiCode,
    string? IndirizzoSpedizione
    );
