/*
 * Maps AppointmentResource to its storage document and back. The resource type is stored as its
 * enum name, each availability day as the DayOfWeek integer and each time as an "HH:mm" string.
 */
using Lorrenix.Domain.Appointments;
using Lorrenix.Infrastructure.Persistence.Documents;

namespace Lorrenix.Infrastructure.Persistence.Mapping;

internal static class AppointmentResourceDocumentMapper
{
    /// <summary>
    /// Formatting with "HH:mm" drops seconds, so 09:30:45 is stored as "09:30". Days use the
    /// DayOfWeek numbering, with Sunday as 0.
    /// </summary>
    internal static AppointmentResourceDocument ToDocument(AppointmentResource r) => new()
    {
        Id = r.Id.Value,
        Name = r.Name,
        Type = r.Type.ToString(),
        DefaultDurationMinutes = r.DefaultDurationMinutes,
        IsArchived = r.IsArchived,
        LinkedOperatorId = r.LinkedOperatorId,
        Availability = r.Availability.Select(s => new ResourceAvailabilitySlotDocument
        {
            Day = (int)s.Day,
            From = s.From.ToString("HH:mm"),
            To = s.To.ToString("HH:mm")
        }).ToList()
    };

    /// <summary>
    /// ParseExact accepts only the "HH:mm" form, and an unknown Type name makes Enum.Parse throw.
    /// Availability is passed as a deferred Select, so a bad time string throws only when Rehydrate
    /// enumerates it.
    /// </summary>
    internal static AppointmentResource ToDomain(AppointmentResourceDocument doc) =>
        AppointmentResource.Rehydrate(
            new AppointmentResourceId(doc.Id),
            doc.Name,
            Enum.Parse<ResourceType>(doc.Type),
            doc.DefaultDurationMinutes,
            doc.IsArchived,
            doc.LinkedOperatorId,
            doc.Availability.Select(s => new ResourceAvailabilitySlot(
                (DayOfWeek)s.Day,
                TimeOnly.ParseExact(s.From, "HH:mm"),
                TimeOnly.ParseExact(s.To, "HH:mm"))));
}
