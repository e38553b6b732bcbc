using Lorrenix.Domain.Appointments;

namespace Lorrenix.Application.Appointments.DTOs;

/// <summary>
/// Raw appointment data returned from queries. UI formats the subject name and times.
/// </summary>
public sealed record AppointmentDto(
    Guid Id,
    AppointmentSubjectDto Subject,
    Guid? BillingCustomerId,
    string? BillingCustomerDisplayName,
    DateTimeOffset Start,
    DateTimeOffset End,
    string? Notes,
    Guid? ProductId,
    string? ProductName,
    List<AppointmentResourceDto> Resources,
    AppointmentOutcome? Outcome,
    Guid? RescheduledToAppointmentId,
    Guid? RescheduledFromAppointmentId,
    bool ConsentCollected,
    bool IsRegularized,
    int HistoryEntriesCount,
    List<AppointmentHistoryEntryDto> History);
