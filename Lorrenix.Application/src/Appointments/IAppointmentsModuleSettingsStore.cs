/*
 * Async, cancellable contract to read and write the appointments module settings as a single DTO.
 */
using Lorrenix.Application.Appointments.DTOs;

namespace Lorrenix.Application.Appointments;

public interface IAppointmentsModuleSettingsStore
{
    Task<AppointmentsModuleSettingsDto> GetAsync(CancellationToken cancellationToken = default);

    Task SaveAsync(AppointmentsModuleSettingsDto settings, CancellationToken cancellationToken = default);
}
