/*
 * Request to delete one appointment by its Guid.
 */
using ErrorOr;
using Synaptrix;

namespace Lorrenix.Application.Appointments.Commands.DeleteAppointment;

public sealed record DeleteAppointmentCommand(Guid AppointmentId) : IRequest<ErrorOr<Deleted>>;
