using Lorrenix.Domain.Appointments;
using Lorrenix.Infrastructure.Persistence.Documents;

namespace Lorrenix.Infrastructure.Persistence.Mapping;

internal static class AppointmentDocumentMapper
{
    /// <summary>
    /// Each DateTimeOffset is stored through UtcTicks, so its offset is dropped and only the
    /// instant is kept: 10:00 at +02:00 is stored as the ticks of 08:00 UTC. ToList gives the
    /// document its own ResourceIds and History lists, separate from the appointment's collections.
    /// </summary>
    internal static AppointmentDocument ToDocument(Lorrenix.Domain.Appointments.Appointment a) => new()
    {
        Id = a.Id.Value,
        SubjectDisplayName = a.Subject.DisplayName,
        SubjectPhone = a.Subject.Phone,
        SubjectEmail = a.Subject.Email,
        SubjectLinkedCustomerId = a.Subject.LinkedCustomerId,
        BillingCustomerId = a.BillingCustomerId,
        StartTicks = a.Start.UtcTicks,
        EndTicks = a.End.UtcTicks,
        Notes = a.Notes,
        ProductId = a.ProductId,
        ResourceIds = a.ResourceIds.ToList(),
        Outcome = a.Outcome?.ToString(),
        RescheduledToAppointmentId = a.RescheduledToAppointmentId,
        RescheduledFromAppointmentId = a.RescheduledFromAppointmentId,
        ConsentCollected = a.ConsentCollected,
        IsRegularized = a.IsRegularized,
        History = a.History.Select(h => new AppointmentHistoryEntryDocument
        {
            ChangedAtTicks = h.ChangedAt.UtcTicks,
            PreviousStartTicks = h.PreviousStart.UtcTicks,
            PreviousEndTicks = h.PreviousEnd.UtcTicks,
            NewStartTicks = h.NewStart.UtcTicks,
            NewEndTicks = h.NewEnd.UtcTicks,
            ChangedByOperatorId = h.ChangedByOperatorId,
            ChangedByOperatorName = h.ChangedByOperatorName,
            Reason = h.Reason
        }).ToList()
    };

    /// <summary>
    /// An invalid stored subject throws InvalidOperationException instead of returning an error;
    /// the message carries the document Id and the first validation error.
    /// </summary>
    internal static Lorrenix.Domain.Appointments.Appointment ToDomain(AppointmentDocument doc)
    {
        var subjectResult = AppointmentSubject.Create(
            doc.SubjectDisplayName, doc.SubjectPhone, doc.SubjectEmail, doc.SubjectLinkedCustomerId);
        if (subjectResult.IsError)
        {
            throw new InvalidOperationException(
                $"Dati AppointmentSubject non validi per appuntamento {doc.Id}: {subjectResult.FirstError.Description}");
        }

        // Ticks are read at offset zero and then shifted to the machine's local offset. Stored
        // 08:00 UTC comes back as 10:00+02:00 on a +02:00 machine: the instant is the same, but
        // the offset is the reader's, not the one that was saved.
        var history = doc.History.Select(h => new AppointmentHistoryEntry(
            new DateTimeOffset(h.ChangedAtTicks, TimeSpan.Zero).ToLocalTime(),
            new DateTimeOffset(h.PreviousStartTicks, TimeSpan.Zero).ToLocalTime(),
            new DateTimeOffset(h.PreviousEndTicks, TimeSpan.Zero).ToLocalTime(),
            new DateTimeOffset(h.NewStartTicks, TimeSpan.Zero).ToLocalTime(),
            new DateTimeOffset(h.NewEndTicks, TimeSpan.Zero).ToLocalTime(),
            h.ChangedByOperatorId,
            h.ChangedByOperatorName,
            h.Reason)).ToList();

        // A null Outcome stays null, but a stored name that matches no AppointmentOutcome member
        // makes Enum.Parse throw.
        return Lorrenix.Domain.Appointments.Appointment.Rehydrate(
            new AppointmentId(doc.Id),
            subjectResult.Value,
            doc.BillingCustomerId,
            new DateTimeOffset(doc.StartTicks, TimeSpan.Zero).ToLocalTime(),
            new DateTimeOffset(doc.EndTicks, TimeSpan.Zero).ToLocalTime(),
            doc.Notes,
            doc.ProductId,
            doc.ResourceIds,
            doc.Outcome is not null ? Enum.Parse<AppointmentOutcome>(doc.Outcome) : null,
            doc.RescheduledToAppointmentId,
            doc.RescheduledFromAppointmentId,
            doc.ConsentCollected,
            doc.IsRegularized,
            history);
    }
}
