/*
 * Binds a positional record to JSON with short keys through System.Text.Json property-name
 * attributes, so the wire shape can be serialized or deserialized.
 */
using System.Text.Json.Serialization;

namespace Lorrenix.Infrastructure.RemoteAccess;

/// <summary>
/// St, Rt and Su default to null, so code constructing the record can leave them out.
/// </summary>
internal sealed record PairResponseWire(
    [property: JsonPropertyName("t")] int T,
    [property: JsonPropertyName("ok")] bool Ok,
    [property: JsonPropertyName("k")] string? K,
    [property: JsonPropertyName("tok")] string? Tok,
    [property: JsonPropertyName("p")] int P,
    [property: JsonPropertyName("st")] string? St = null,
    [property: JsonPropertyName("rt")] string? Rt = null,
    [property: JsonPropertyName("su")] string? Su = null);
