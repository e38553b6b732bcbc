/*
 * Request to archive one appointment resource by its Guid.
 */
using ErrorOr;
using Synaptrix;

namespace Lorrenix.Application.Appointments.Commands.ArchiveAppointmentResource;

public sealed record ArchiveAppointmentResourceCommand(Guid ResourceId) : IRequest<ErrorOr<Updated>>;
