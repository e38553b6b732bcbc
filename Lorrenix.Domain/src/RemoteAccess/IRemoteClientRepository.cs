/*
 * Create, read, update and delete store for RemoteClient entries, looked up by RemoteClientId or
 * listed all together.
 */
namespace Lorrenix.Domain.RemoteAccess;

public interface IRemoteClientRepository
{
    Task<RemoteClient> FindByIdAsync(RemoteClientId id, CancellationToken cancellationToken = default);

    Task<List<RemoteClient>> GetAllAsync(CancellationToken cancellationToken = default);

    Task AddAsync(RemoteClient client, CancellationToken cancellationToken = default);

    Task UpdateAsync(RemoteClient client, CancellationToken cancellationToken = default);

    /// <summary>
    /// Takes only the id and returns a plain Task, so no result reports a missing entry.
    /// </summary>
    Task DeleteAsync(RemoteClientId id, CancellationToken cancellationToken = default);
}
