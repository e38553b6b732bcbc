namespace Lorrenix.Infrastructure.Persistence.Documents;

/// <summary>
/// A paired remote device; only the hash and salt of its token are stored. Times are UTC ticks.
/// </summary>
public class RemoteClientDocument
{
    public Guid Id { get; set; }
    public string DeviceName { get; set; } = string.Empty;
    public string TokenHash { get; set; } = string.Empty;
    public string TokenSalt { get; set; } = string.Empty;
    public long RegisteredAtTicks { get; set; }
    public long? LastSeenAtTicks { get; set; }
    public bool IsRevoked { get; set; }
}
