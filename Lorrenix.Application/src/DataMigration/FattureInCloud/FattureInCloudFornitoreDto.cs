/*
 * Record for one entry in Fornitori, shaped like the Cliente record: Denominazione is required and
 * the other fields may be null, but it has no Fax, SdiCode or IndirizzoSpedizione.
 */
namespace Lorrenix.Application.DataMigration.FattureInCloud;

public sealed record FattureInCloudFornitoreDto(
    string Denominazione,
    string? Indirizzo,
    string? Comune,
    string? Cap,
    string? Provincia,
    string? Paese,
    string? Email,
    string? Telefono,
    string? VatNumber,
    string? FiscalCode,
    string? PecAddress
    );
