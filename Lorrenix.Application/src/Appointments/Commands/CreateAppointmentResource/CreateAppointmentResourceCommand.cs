/*
 * Input for a new appointment resource; omitting DefaultDurationMinutes leaves it null.
 */
using Lorrenix.Domain.Appointments;
using ErrorOr;
using Synaptrix;

namespace Lorrenix.Application.Appointments.Commands.CreateAppointmentResource;

public sealed record CreateAppointmentResourceCommand(
    string Name,
    ResourceType Type,
    int? DefaultDurationMinutes = null) : IRequest<ErrorOr<Guid>>;
