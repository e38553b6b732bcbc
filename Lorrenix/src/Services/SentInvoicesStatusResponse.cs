using System.Text.Json.Serialization;

namespace Lorrenix.Services;

/// <summary>
/// Risposta del LicenseServerApp al polling dello stato SDI delle fatture inviate.
/// </summary>
public sealed record SentInvoicesStatusResponse(
    [property: JsonPropertyName("invoices")] IReadOnlyList<SentInvoiceStatusDto> Invoices);

/// <summary>
/// Stato SDI di una singola fattura inviata via FiC.
/// </summary>
public sealed record SentInvoiceStatusDto(
    [property: JsonPropertyName("externalId")] long ExternalId,
    [property: JsonPropertyName("numeroDocumento")] string? NumeroDocumento,
    [property: JsonPropertyName("dataDocumento")] string? DataDocumento,
    [property: JsonPropertyName("tipoDocumento")] string? TipoDocumento,
    [property: JsonPropertyName("sdiStato")] string? SdiStato,
    [property: JsonPropertyName("sdiIdentificativo")] string? SdiIdentificativo,
    [property: JsonPropertyName("sdiNomeFile")] string? SdiNomeFile,
    [property: JsonPropertyName("sdiMessaggio")] string? SdiMessaggio,
    [property: JsonPropertyName("sdiDataAggiornamento")] string? SdiDataAggiornamento,
    [property: JsonPropertyName("xml")] string? Xml,
    [property: JsonPropertyName("isComplete")] bool IsComplete);
