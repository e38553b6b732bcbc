/*
 * Wraps an optional appointment identifier returned as a nullable Guid.
 */
namespace Lorrenix.Application.Appointments.DTOs;

public sealed record RecordOutcomeResultDto(Guid? NewAppointmentId);
