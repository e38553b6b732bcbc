/*
 * Defines the request carrying an appointment id with subject contact details, optional billing
 * customer, start, end, notes, optional product and resource ids, answered by ErrorOr<Updated>.
 */
using Synaptrix;
using ErrorOr;

namespace Lorrenix.Application.Appointments.Commands.UpdateAppointment;

public sealed record UpdateAppointmentCommand(
    Guid AppointmentId,
    string SubjectDisplayName,
    string? SubjectPhone,
    string? SubjectEmail,
    string? SubjectLinkedCustomerId,
    Guid? BillingCustomerId,
    DateTimeOffset Start,
    DateTimeOffset End,
    string? Notes,
    Guid? ProductId,
    List<Guid> ResourceIds) : IRequest<ErrorOr<Updated>>;
