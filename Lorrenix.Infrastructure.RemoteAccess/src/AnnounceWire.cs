using System.Text.Json.Serialization;

namespace Lorrenix.Infrastructure.RemoteAccess;

/// <summary>
/// LAN pairing beacon sent by UDP: the station name and the TCP port that takes pairing requests.
/// </summary>
internal sealed record AnnounceWire(
    [property: JsonPropertyName("t")] int T,
    [property: JsonPropertyName("n")] string N,
    [property: JsonPropertyName("p")] int P);
