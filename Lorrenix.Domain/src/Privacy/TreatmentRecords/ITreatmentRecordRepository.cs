/*
 * Treatment record repository adding a check, returning a plain bool, for whether a name already
 * exists.
 */
using Lorrenix.Domain.Repositories;

namespace Lorrenix.Domain.Privacy.TreatmentRecords;

public interface ITreatmentRecordRepository : IRepository<TreatmentRecordId, TreatmentRecord>
{
    Task<bool> ExistsByNameAsync(string name, CancellationToken ct = default);
}
