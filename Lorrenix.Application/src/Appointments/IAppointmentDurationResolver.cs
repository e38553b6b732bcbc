/*
 * Contract yielding an optional integer duration from an optional product and resource ids.
 */
namespace Lorrenix.Application.Appointments;

public interface IAppointmentDurationResolver
{
    Task<int?> ResolveAsync(Guid? productId, IReadOnlyList<Guid> resourceIds, CancellationToken ct = default);
}
