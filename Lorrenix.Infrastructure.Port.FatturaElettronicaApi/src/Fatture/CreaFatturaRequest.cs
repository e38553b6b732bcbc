/*
 * Request body for creating an invoice: a recipient, document data, rows and an optional sender
 * VAT number. Every property except PivaMittente is required, so an initializer that omits one
 * does not compile.
 */
using System.Text.Json.Serialization;

namespace Lorrenix.Infrastructure.Port.FatturaElettronicaApi.Fatture;

public sealed class CreaFatturaRequest
{
    [JsonPropertyName("destinatario")]
    public required DestinatarioRequest Destinatario { get; init; }

    [JsonPropertyName("documento")]
    public required DocumentoRequest Documento { get; init; }

    [JsonPropertyName("righe")]
    public required IReadOnlyList<RigaRequest> Righe { get; init; }

    [JsonPropertyName("piva_mittente")]
    public string? PivaMittente { get; init; }
}

/// <summary>
/// Nested objects use PascalCase JSON names, unlike the snake_case names of the outer request, so
/// each name is fixed per attribute.
/// </summary>
public sealed class DestinatarioRequest
{
    [JsonPropertyName("CodiceSDI")]
    public required string CodiceSDI { get; init; }

    [JsonPropertyName("PartitaIVA")]
    public required string PartitaIVA { get; init; }

    [JsonPropertyName("Denominazione")]
    public required string Denominazione { get; init; }

    [JsonPropertyName("Indirizzo")]
    public required string Indirizzo { get; init; }

    [JsonPropertyName("CAP")]
    public required string CAP { get; init; }

    [JsonPropertyName("Comune")]
    public required string Comune { get; init; }

    [JsonPropertyName("Provincia")]
    public required string Provincia { get; init; }
}

public sealed class DocumentoRequest
{
    [JsonPropertyName("Data")]
    public required string Data { get; init; }

    [JsonPropertyName("Numero")]
    public required string Numero { get; init; }
}

public sealed class RigaRequest
{
    [JsonPropertyName("Descrizione")]
    public required string Descrizione { get; init; }

    /// <summary>
    /// The price is sent as a string that callers must format, while the VAT rate is an integer and
    /// cannot hold a fraction.
    /// </summary>
    [JsonPropertyName("PrezzoUnitario")]
    public required string PrezzoUnitario { get; init; }

    [JsonPropertyName("AliquotaIVA")]
    public required int AliquotaIVA { get; init; }
}
