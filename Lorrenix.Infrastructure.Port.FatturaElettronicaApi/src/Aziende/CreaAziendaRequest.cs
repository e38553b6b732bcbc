namespace Lorrenix.Infrastructure.Port.FatturaElettronicaApi.Aziende;

using System.Text.Json.Serialization;

/// <summary>
///     Payload di <c>POST /api/{versione}/aziende</c>. Tutti i campi sono obbligatori.
/// </summary>
public sealed class CreaAziendaRequest
{
    /// <summary>
    /// The required modifier makes callers set every field at construction, but an empty string
    /// still gets through.
    /// </summary>
    [JsonPropertyName("ragione_sociale")]
    public required string RagioneSociale { get; init; }

    [JsonPropertyName("piva")]
    public required string Piva { get; init; }

    [JsonPropertyName("cfis")]
    public required string Cfis { get; init; }

    [JsonPropertyName("iban")]
    public required string Iban { get; init; }
}
