/*
 * Operator repository adding a list of active operators and a check for whether any admin exists.
 */
using ErrorOr;
using Lorrenix.Domain.Repositories;

namespace Lorrenix.Domain.Operators;

public interface IOperatorRepository : IRepository<OperatorId, Operator>
{
    Task<ErrorOr<IReadOnlyList<Operator>>> GetAllActiveAsync(CancellationToken cancellationToken = default);

    /// <summary>
    /// Returns a plain bool, not an ErrorOr.
    /// </summary>
    Task<bool> ExistsAdminAsync(CancellationToken cancellationToken = default);
}
