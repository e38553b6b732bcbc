/*
 * Company record read back from the company endpoints, mapping snake_case JSON keys to properties.
 */
namespace Lorrenix.Infrastructure.Port.FatturaElettronicaApi.Aziende;

using System.Text.Json.Serialization;

public sealed class AziendaDto
{
    /// <summary>
    /// Accepts the id either as a JSON number or as a numeric string such as "42".
    /// </summary>
    [JsonPropertyName("id")]
    [JsonNumberHandling(JsonNumberHandling.AllowReadingFromString)]
    public long Id { get; init; }

    [JsonPropertyName("ragione_sociale")]
    public string? RagioneSociale { get; init; }

    [JsonPropertyName("piva")]
    public string? Piva { get; init; }

    [JsonPropertyName("cfis")]
    public string? Cfis { get; init; }

    [JsonPropertyName("iban")]
    public string? Iban { get; init; }
}
