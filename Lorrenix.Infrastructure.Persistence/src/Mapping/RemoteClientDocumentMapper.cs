/*
 * Converts remote clients to stored documents and back, copying the token hash and salt unchanged
 * and keeping timestamps as UTC tick counts.
 */
using Lorrenix.Domain.RemoteAccess;
using Lorrenix.Infrastructure.Persistence.Documents;

namespace Lorrenix.Infrastructure.Persistence.Mapping;

internal static class RemoteClientDocumentMapper
{
    internal static RemoteClientDocument ToDocument(RemoteClient client)
    {
        // UtcTicks stores the instant without its offset: 09:30+02:00 is stored as the ticks of
        // 07:30 UTC.
        return new RemoteClientDocument
        {
            Id               = client.Id.Value,
            DeviceName       = client.DeviceName,
            TokenHash        = client.TokenHash,
            TokenSalt        = client.TokenSalt,
            RegisteredAtTicks = client.RegisteredAt.UtcTicks,
            LastSeenAtTicks  = client.LastSeenAt?.UtcTicks,
            IsRevoked        = client.IsRevoked,
        };
    }

    internal static RemoteClient ToDomain(RemoteClientDocument doc)
    {
        // Ticks are read back at offset zero, so the instant is kept but the original offset is
        // not.
        return RemoteClient.Rehydrate(
            new RemoteClientId(doc.Id),
            doc.DeviceName,
            doc.TokenHash,
            doc.TokenSalt,
            new DateTimeOffset(doc.RegisteredAtTicks, TimeSpan.Zero),
            doc.LastSeenAtTicks.HasValue
                ? new DateTimeOffset(doc.LastSeenAtTicks.Value, TimeSpan.Zero)
                : null,
            doc.IsRevoked);
    }
}
