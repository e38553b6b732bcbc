using System.Text.Json.Serialization;

namespace Lorrenix.Infrastructure.RemoteAccess;

/// <summary>
/// A device's pairing request: its name and the code it shows, to be compared on the desktop.
/// </summary>
internal sealed record PairRequestWire(
    [property: JsonPropertyName("t")] int T,
    [property: JsonPropertyName("n")] string? N,
    [property: JsonPropertyName("c")] string? C);
