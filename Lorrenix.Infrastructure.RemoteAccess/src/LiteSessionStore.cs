using System.Collections.Concurrent;
using System.Net;

namespace Lorrenix.Infrastructure.RemoteAccess;

/// <summary>
/// Stato di autenticazione di una connessione Lite, tra messaggi successivi
/// sullo stesso endpoint. Lo stato vive fuori dall'handler: ogni messaggio
/// arriva ad handler instanziati per-richiesta, quindi niente campi d'istanza.
/// </summary>
public sealed class LiteSession
{
    public string DeviceToken { get; init; } = string.Empty;
    public string? OperatorId { get; set; }

    /// <summary>
    /// A session counts as authenticated only once OperatorId has been set. Registering the device
    /// alone is not enough.
    /// </summary>
    public bool IsOperatorAuthenticated => OperatorId is not null;
}

internal sealed class LiteSessionStore
{
    private readonly ConcurrentDictionary<string, LiteSession> _sessions = new();

    /// <summary>
    /// Registering again from the same endpoint replaces the earlier session, which drops any
    /// operator login it held.
    /// </summary>
    public LiteSession Register(EndPoint endPoint, string deviceToken)
    {
        var session = new LiteSession { DeviceToken = deviceToken };
        _sessions[KeyOf(endPoint)] = session;
        return session;
    }

    public LiteSession? Get(EndPoint endPoint)
        => _sessions.TryGetValue(KeyOf(endPoint), out var session) ? session : null;

    public void Remove(EndPoint endPoint)
        => _sessions.TryRemove(KeyOf(endPoint), out _);

    /// <summary>
    /// Every null endpoint maps to the same empty-string key, so all of them share one entry.
    /// </summary>
    private static string KeyOf(EndPoint? ep) => ep?.ToString() ?? string.Empty;
}
