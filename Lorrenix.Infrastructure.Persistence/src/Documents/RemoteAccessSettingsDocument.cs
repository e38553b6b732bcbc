/*
 * Remote access settings: an on/off switch, the app key, the local port and heartbeat interval
 * with their defaults, and the last public address and NAT mapping result recorded.
 */
namespace Lorrenix.Infrastructure.Persistence.Documents;

/// <summary>
/// Single settings document of remote access.
/// </summary>
public class RemoteAccessSettingsDocument
{
    public string Id { get; set; } = string.Empty;
    public Guid AppKey { get; set; }
    public bool IsEnabled { get; set; }
    /// <summary>
    /// A new instance starts at port 7433 with a 5-minute heartbeat.
    /// </summary>
    public int LocalPort { get; set; } = 7433;
    public string? LastKnownPublicIp { get; set; }
    public int? LastKnownExternalPort { get; set; }
    public string? LastNatProtocol { get; set; }
    /// <summary>
    /// Defaults to false until a mapping result is recorded.
    /// </summary>
    public bool LastNatMappingSucceeded { get; set; }
    public int HeartbeatIntervalMinutes { get; set; } = 5;
}
