/*
 * Loads and saves AppointmentResource entities, either one by id or as lists: every resource, only
 * the active ones, or those of one ResourceType.
 */
using ErrorOr;
using Lorrenix.Domain;

namespace Lorrenix.Domain.Appointments;

public interface IAppointmentResourceRepository
{
    Task<AppointmentResource> FindByIdAsync(AppointmentResourceId id, CancellationToken cancellationToken = default);
    /// <summary>
    /// Unlike GetAllAsync, this list holds only active resources.
    /// </summary>
    Task<List<AppointmentResource>> GetAllActiveAsync(CancellationToken cancellationToken = default);
    /// <summary>
    /// Filters on ResourceType alone, with no active-only filter in the signature.
    /// </summary>
    Task<List<AppointmentResource>> GetByTypeAsync(ResourceType type, CancellationToken cancellationToken = default);
    Task<List<AppointmentResource>> GetAllAsync(CancellationToken cancellationToken = default);
    Task AddAsync(AppointmentResource resource, CancellationToken cancellationToken = default);
    Task UpdateAsync(AppointmentResource resource, CancellationToken cancellationToken = default);
}
