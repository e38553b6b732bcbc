/*
 * Returns the appointments module settings straight from the settings store, with no extra checks
 * or mapping.
 */
using ErrorOr;
using Lorrenix.Application.Appointments.DTOs;
using Synaptrix;

namespace Lorrenix.Application.Appointments.Queries.GetAppointmentsModuleSettings;

public sealed record GetAppointmentsModuleSettingsQuery : IRequest<ErrorOr<AppointmentsModuleSettingsDto>>;

internal sealed class GetAppointmentsModuleSettingsQueryHandler(IAppointmentsModuleSettingsStore store) : IRequestHandler<GetAppointmentsModuleSettingsQuery, ErrorOr<AppointmentsModuleSettingsDto>>
{
    public async ValueTask<ErrorOr<AppointmentsModuleSettingsDto>> Handle(GetAppointmentsModuleSettingsQuery query, CancellationToken cancellationToken)
    {
        // The store result is returned as is; the handler adds no error of its own.
        return await store.GetAsync(cancellationToken);
    }
}
