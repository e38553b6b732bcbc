/*
 * Generic by-id storage contract. Lookups, inserts, updates and deletes carry their outcome in an
 * ErrorOr value, so failures come back as errors in the result. ExistsAsync alone answers with a
 * plain bool.
 */
using ErrorOr;

namespace Lorrenix.Domain.Repositories;

/// <summary>
/// Storage operations shared by the aggregates kept by id.
/// </summary>
public interface IRepository<TId, T>
{
    Task<ErrorOr<T>> GetByIdAsync(TId id, CancellationToken cancellationToken = default);

    Task<ErrorOr<IReadOnlyList<T>>> GetAllAsync(CancellationToken cancellationToken = default);

    Task<bool> ExistsAsync(TId id, CancellationToken cancellationToken = default);

    Task<ErrorOr<T>> AddAsync(T entity, CancellationToken cancellationToken = default);

    /// <summary>
    /// On success the result carries only the Updated marker, not the entity.
    /// </summary>
    Task<ErrorOr<Updated>> UpdateAsync(T entity, CancellationToken cancellationToken = default);

    Task<ErrorOr<Deleted>> DeleteAsync(TId id, CancellationToken cancellationToken = default);
}
