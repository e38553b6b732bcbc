/*
 * Request that carries the Guid of the appointment resource to restore.
 */
using ErrorOr;

using Synaptrix;

namespace Lorrenix.Application.Appointments.Commands.RestoreAppointmentResource;

public sealed record RestoreAppointmentResourceCommand(
    Guid ResourceId) : IRequest<ErrorOr<Updated>>;
