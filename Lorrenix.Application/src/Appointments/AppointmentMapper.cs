/*
 * Turns domain appointments and resources into the DTOs the query handlers return. ToDto resolves
 * each resource id against the supplied resource list and reuses ToSubjectDto and ToResourceDto.
 * Several DTO fields are always set to null here.
 */
using Lorrenix.Application.Appointments.DTOs;
using Lorrenix.Domain.Appointments;

namespace Lorrenix.Application.Appointments;

internal static class AppointmentMapper
{
    internal static AppointmentDto ToDto(Appointment appointment, IEnumerable<AppointmentResource> allResources)
    {
        var resources = appointment.ResourceIds
            .Select(rid =>
            {
                // Each id is found by a linear scan of allResources, so the cost grows with ids
                // times resources.
                var resource = allResources.FirstOrDefault(x => x.Id.Value == rid);
                // An id with no match becomes a placeholder that keeps the id. It has the name
                // "—", type Space, is not archived and has null availability, so every stored id
                // still appears in the result.
                if (resource is null) return new AppointmentResourceDto(rid, "—", ResourceType.Space, null, false, null, null, null);
                return ToResourceDto(resource);
            })
            .ToList();

        // HistoryCount is the full history size, and the entries are listed newest first by
        // ChangedAt.
        return new AppointmentDto(
            appointment.Id.Value,
            ToSubjectDto(appointment.Subject),
            appointment.BillingCustomerId,
            null,
            appointment.Start,
            appointment.End,
            appointment.Notes,
            appointment.ProductId,
            null,
            resources,
            appointment.Outcome,
            appointment.RescheduledToAppointmentId,
            appointment.RescheduledFromAppointmentId,
            appointment.ConsentCollected,
            appointment.IsRegularized,
            appointment.History.Count,
            appointment.History.OrderByDescending(h => h.ChangedAt).Select(h =>
                new AppointmentHistoryEntryDto(h.ChangedAt, h.PreviousStart, h.PreviousEnd,
                    h.NewStart, h.NewEnd, h.ChangedByOperatorName, h.Reason)).ToList());
    }

    internal static AppointmentSubjectDto ToSubjectDto(AppointmentSubject subject) =>
        new(subject.DisplayName, subject.Phone, subject.Email, subject.LinkedCustomerId, null);

    /// <summary>
    /// Availability bounds are formatted with the "HH:mm" pattern, so nine-oh-five in the morning
    /// becomes "09:05" and five in the afternoon becomes "17:00".
    /// </summary>
    internal static AppointmentResourceDto ToResourceDto(AppointmentResource resource) =>
        new(
            resource.Id.Value,
            resource.Name,
            resource.Type,
            resource.DefaultDurationMinutes,
            resource.IsArchived,
            resource.LinkedOperatorId,
            null,
            resource.Availability.Select(s =>
                new ResourceAvailabilitySlotDto(s.Day, s.From.ToString("HH:mm"), s.To.ToString("HH:mm"))).ToList());
}
