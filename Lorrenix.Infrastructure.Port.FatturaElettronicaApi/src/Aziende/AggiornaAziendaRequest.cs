namespace Lorrenix.Infrastructure.Port.FatturaElettronicaApi.Aziende;

using System.Text.Json.Serialization;

/// <summary>
///     Payload (tutto opzionale) di <c>POST /api/{versione}/aziende/{id}</c>.
/// </summary>
public sealed class AggiornaAziendaRequest
{
    /// <summary>
    /// Both fields are optional; a null property is sent as null unless the serializer options
    /// leave nulls out.
    /// </summary>
    [JsonPropertyName("iban")]
    public string? Iban { get; init; }

    [JsonPropertyName("ragione_sociale")]
    public string? RagioneSociale { get; init; }
}
