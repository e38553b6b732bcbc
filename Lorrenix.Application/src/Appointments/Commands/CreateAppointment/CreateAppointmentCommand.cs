/*
 * Input for creating an appointment; the handler fills a null End from product and resource
 * durations and returns the new appointment's Guid.
 */
using ErrorOr;
using Synaptrix;

namespace Lorrenix.Application.Appointments.Commands.CreateAppointment;

public sealed record CreateAppointmentCommand(
    string SubjectDisplayName,
    string? SubjectPhone,
    string? SubjectEmail,
    string? SubjectLinkedCustomerId,
    Guid? BillingCustomerId,
    DateTimeOffset Start,
    DateTimeOffset? End,
    string? Notes,
    Guid? ProductId,
    List<Guid> ResourceIds,
    Guid? RescheduledFromAppointmentId = null) : IRequest<ErrorOr<Guid>>;
