/*
 * Records holding product rows and issued-invoice rows read for migration, plus the summary an
 * import returns: counts per entity kind, skipped invoices and warnings.
 */
namespace Lorrenix.Application.DataMigration.FattureInCloud;

public sealed record FattureInCloudProdottoDto(
    string Categoria,
    string Codice,
    string Nome,
    string Descrizione,
    decimal PrezzoNetto,
    decimal AliquotaIva,
    string DescrizioneAliquotaIva,
    string UnitaDiMisura);

public sealed record FattureInCloudFatturaEmessaDto(
    int Numero,
    DateOnly Data,
    string ClienteNome,
    string VatNumber,
    string CodiceFiscale,
    decimal Imponibile,
    decimal Iva,
    decimal RivalsaInps,
    decimal CassaPrevidenziale,
    decimal AltraCassaPrevidenziale);

/// <summary>
/// Invoices report created and skipped counts, while the other kinds report created and updated
/// counts instead.
/// </summary>
public sealed record FattureInCloudImportResult(
    int ClientiCreati,
    int ClientiAggiornati,
    int FornitoriCreati,
    int FornitoriAggiornati,
    int ProdottiCreati,
    int ProdottiAggiornati,
    int FattureVenditaCreate,
    int FattureVenditaSaltate,
    IReadOnlyList<string> Warnings);
