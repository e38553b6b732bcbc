/*
 * JSON shape of an attachment entry: three optional, init-only strings bound by explicit
 * snake_case names.
 */
using System.Text.Json.Serialization;

namespace Lorrenix.Infrastructure.Port.FatturaElettronicaApi.Fatture;

public sealed class AllegatoDto
{
    [JsonPropertyName("nome_file")]
    public string? NomeFile { get; init; }

    [JsonPropertyName("descrizione")]
    public string? Descrizione { get; init; }

    [JsonPropertyName("file_base64")]
    public string? FileBase64 { get; init; }
}
