/*
 * Lists, adds and deletes BodyChartCustomView entries. With no update method, changing a view
 * means deleting it and adding a new one.
 */
namespace Lorrenix.Domain.PatientFiles;

public interface IBodyChartCustomViewRepository
{
    Task<List<BodyChartCustomView>> GetAllAsync(CancellationToken cancellationToken = default);
    Task AddAsync(BodyChartCustomView view, CancellationToken cancellationToken = default);
    Task DeleteAsync(BodyChartCustomViewId id, CancellationToken cancellationToken = default);
}
