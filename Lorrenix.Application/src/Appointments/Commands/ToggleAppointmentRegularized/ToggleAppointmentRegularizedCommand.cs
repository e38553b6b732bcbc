/*
 * Request naming the appointment whose regularized flag should flip.
 */
using ErrorOr;

using Synaptrix;

namespace Lorrenix.Application.Appointments.Commands.ToggleAppointmentRegularized;

public sealed record ToggleAppointmentRegularizedCommand(
    Guid AppointmentId) : IRequest<ErrorOr<Updated>>;
