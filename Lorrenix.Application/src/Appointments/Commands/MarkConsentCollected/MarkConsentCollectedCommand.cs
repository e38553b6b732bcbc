/*
 * Request to mark consent as collected for one appointment, answered with Updated or errors.
 */
using ErrorOr;
using Lorrenix.Domain.Appointments;
using Synaptrix;

namespace Lorrenix.Application.Appointments.Commands.MarkConsentCollected;

public sealed record MarkConsentCollectedCommand(Guid AppointmentId) : IRequest<ErrorOr<Updated>>;
