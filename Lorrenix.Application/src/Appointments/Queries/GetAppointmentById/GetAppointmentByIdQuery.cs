/*
 * Loads one appointment by id and maps it to a DTO, returning a not-found error when the
 * repository has no match.
 */
using System;
using ErrorOr;
using Lorrenix.Application.Appointments.DTOs;
using Lorrenix.Domain.Appointments;
using Synaptrix;

namespace Lorrenix.Application.Appointments.Queries.GetAppointmentById;

public sealed record GetAppointmentByIdQuery(Guid AppointmentId) : IRequest<ErrorOr<AppointmentDto>>;

internal sealed class GetAppointmentByIdQueryHandler(
    IAppointmentRepository appointments,
    IAppointmentResourceRepository resources) : IRequestHandler<GetAppointmentByIdQuery, ErrorOr<AppointmentDto>>
{
    public async ValueTask<ErrorOr<AppointmentDto>> Handle(GetAppointmentByIdQuery query, CancellationToken cancellationToken)
    {
        var id = new AppointmentId(query.AppointmentId);
        var appointment = await appointments.FindByIdAsync(id, cancellationToken);
        // Resources are loaded only after the appointment is found, so a missing id costs a single
        // lookup.
        if (appointment is null)
        {
            return Error.NotFound("Appointment.NotFound", "Appuntamento non trovato.");
        }

        // Only active resources go to the mapper, so archived resources are absent from what it
        // receives.
        var allResources = await resources.GetAllActiveAsync(cancellationToken);
        return AppointmentMapper.ToDto(appointment, allResources);
    }
}
