namespace Lorrenix.Application.Appointments.DTOs;

/// <summary>
/// Who the appointment is for: contact details and, when present, the linked
/// CRM customer together with its display name.
/// </summary>
public sealed record AppointmentSubjectDto(
    string? DisplayName,
    string? Phone,
    string? Email,
    string? LinkedCustomerId,
    string? LinkedCustomerDisplayName);
