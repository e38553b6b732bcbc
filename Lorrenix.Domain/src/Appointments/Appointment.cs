/*
 * Models one appointment and its lifecycle. Create checks the time range and builds a new
 * instance, and the Update methods change single fields. Reschedule logs each time change in the
 * history before applying it, and is refused once RecordOutcome has set an outcome, which can be
 * set only once. Rehydrate rebuilds an instance from stored values without running any of these
 * checks. Rule failures come back as ErrorOr errors rather than exceptions.
 */
namespace Lorrenix.Domain.Appointments;

using ErrorOr;
using Lorrenix.Domain.Primitives;

public sealed class Appointment : Entity<AppointmentId>
{
    /// <summary>
    /// Resource ids are kept in insertion order, and Create, UpdateResources and Rehydrate add them
    /// without removing duplicates.
    /// </summary>
    private readonly List<Guid> _resourceIds = [];
    /// <summary>
    /// Log of time changes. Reschedule appends to it and Rehydrate loads it, and nothing here
    /// removes entries. Callers see it read-only through History.
    /// </summary>
    private readonly List<AppointmentHistoryEntry> _history = [];

    /// <summary>
    /// Private, so an instance can only be built through Create or Rehydrate.
    /// </summary>
    private Appointment(AppointmentId id) : base(id) { }

    /// <summary>
    /// null! silences the nullable warning, and both Create and Rehydrate assign Subject in their
    /// object initializers.
    /// </summary>
    public AppointmentSubject Subject { get; private set; } = null!;
    public Guid? BillingCustomerId { get; private set; }
    public DateTimeOffset Start { get; private set; }
    public DateTimeOffset End { get; private set; }
    public string? Notes { get; private set; }
    public Guid? ProductId { get; private set; }
    /// <summary>
    /// AsReadOnly wraps the live list, so callers see later changes but cannot add or remove items.
    /// </summary>
    public IReadOnlyList<Guid> ResourceIds => _resourceIds.AsReadOnly();
    public AppointmentOutcome? Outcome { get; private set; }
    public Guid? RescheduledToAppointmentId { get; private set; }
    public Guid? RescheduledFromAppointmentId { get; private set; }
    public IReadOnlyList<AppointmentHistoryEntry> History => _history.AsReadOnly();
    public bool ConsentCollected { get; private set; }
    public bool IsRegularized { get; private set; }

    public static ErrorOr<Appointment> Create(
        AppointmentId id, AppointmentSubject subject,
        DateTimeOffset start, DateTimeOffset end,
        string? notes = null, Guid? billingCustomerId = null,
        Guid? productId = null, IEnumerable<Guid>? resourceIds = null,
        Guid? rescheduledFromAppointmentId = null)
    {
        // Equal instants are rejected too: start 10:00 with end 10:00 fails, and end 10:01 passes.
        // DateTimeOffset compares UTC instants, so 10:00+02:00 and 08:00+00:00 count as equal.
        if (end <= start)
            return Error.Validation("Appointment.InvalidTimeRange", "L'orario di fine deve essere successivo all'orario di inizio.");

        var appointment = new Appointment(id)
        {
            Subject = subject,
            Start = start,
            End = end,
            Notes = notes,
            BillingCustomerId = billingCustomerId,
            ProductId = productId,
            RescheduledFromAppointmentId = rescheduledFromAppointmentId
        };

        // A null sequence leaves the list empty.
        if (resourceIds is not null) appointment._resourceIds.AddRange(resourceIds);
        return appointment;
    }

    public ErrorOr<Updated> UpdateSubject(AppointmentSubject subject) { Subject = subject; return Result.Updated; }
    public ErrorOr<Updated> UpdateBillingCustomer(Guid? billingCustomerId) { BillingCustomerId = billingCustomerId; return Result.Updated; }
    public ErrorOr<Updated> UpdateProduct(Guid? productId) { ProductId = productId; return Result.Updated; }
    /// <summary>
    /// Clear runs before AddRange, so the new set replaces the old one instead of merging with it.
    /// An empty sequence removes every resource.
    /// </summary>
    public ErrorOr<Updated> UpdateResources(IEnumerable<Guid> resourceIds) { _resourceIds.Clear(); _resourceIds.AddRange(resourceIds); return Result.Updated; }
    public ErrorOr<Updated> UpdateNotes(string? notes) { Notes = notes; return Result.Updated; }

    /// <summary>
    /// Uses the same range rule as Create. Unlike Reschedule, it writes no history entry and is not
    /// blocked by a recorded outcome.
    /// </summary>
    public ErrorOr<Updated> UpdateTimeRange(DateTimeOffset start, DateTimeOffset end)
    {
        if (end <= start)
            return Error.Validation("Appointment.InvalidTimeRange", "L'orario di fine deve essere successivo all'orario di inizio.");
        Start = start;
        End = end;
        return Result.Updated;
    }

    public ErrorOr<Updated> Reschedule(DateTimeOffset newStart, DateTimeOffset newEnd, Guid? changedByOperatorId, string? changedByOperatorName, string? reason = null)
    {
        // The outcome check runs first, so a closed appointment reports the conflict even when the
        // new range is also invalid.
        if (Outcome is not null)
            return Error.Conflict("Appointment.AlreadyClosed", "Non è possibile spostare un appuntamento che ha già un esito registrato.");

        if (newEnd <= newStart)
            return Error.Validation("Appointment.InvalidTimeRange", "L'orario di fine deve essere successivo all'orario di inizio.");

        // The entry copies the current Start and End before the lines below overwrite them. If
        // those assignments ran first, the new times would be logged as the previous ones.
        _history.Add(new AppointmentHistoryEntry(
            DateTimeOffset.UtcNow, Start, End, newStart, newEnd,
            changedByOperatorId, changedByOperatorName, reason));

        Start = newStart;
        End = newEnd;
        return Result.Updated;
    }

    public ErrorOr<Updated> RecordOutcome(AppointmentOutcome outcome, Guid? rescheduledToAppointmentId = null)
    {
        // Outcome is write-once: a second call fails even with the same value, and only Rehydrate
        // can set it otherwise.
        if (Outcome is not null)
            return Error.Conflict("Appointment.OutcomeAlreadyRecorded", "L'esito è già stato registrato su questo appuntamento.");

        // Only Rescheduled requires a target id. For any other outcome, a supplied id is still
        // stored in RescheduledToAppointmentId.
        if (outcome == AppointmentOutcome.Rescheduled && rescheduledToAppointmentId is null)
            return Error.Validation("Appointment.MissingRescheduleTarget",
                "Per l'esito 'Spostato' è necessario specificare il nuovo appuntamento creato.");

        Outcome = outcome;
        RescheduledToAppointmentId = rescheduledToAppointmentId;
        return Result.Updated;
    }

    /// <summary>
    /// One-way flag that nothing here resets apart from Rehydrate.
    /// </summary>
    public void MarkConsentCollected() => ConsentCollected = true;
    /// <summary>
    /// Flips on every call, so two calls restore the starting value.
    /// </summary>
    public void ToggleRegularized() => IsRegularized = !IsRegularized;

        /// <summary>
        /// Restores persisted state as given, with no checks on range, outcome or resources. Both
        /// resourceIds and history must be non-null, because they go straight to AddRange.
        /// </summary>
        public static Appointment Rehydrate(AppointmentId id, AppointmentSubject subject, Guid? billingCustomerId,
                                        DateTimeOffset start, DateTimeOffset end, string? notes,
                                        Guid? productId, IEnumerable<Guid> resourceIds, AppointmentOutcome? outcome,
                                        Guid? rescheduledToAppointmentId, Guid? rescheduledFromAppointmentId,
                                        bool consentCollected, bool isRegularized,
                                        IEnumerable<AppointmentHistoryEntry> history)
    {
        var a = new Appointment(id)
        {
            Subject = subject, BillingCustomerId = billingCustomerId, Start = start, End = end, Notes = notes,
            ProductId = productId, Outcome = outcome, RescheduledToAppointmentId = rescheduledToAppointmentId,
            RescheduledFromAppointmentId = rescheduledFromAppointmentId,
            ConsentCollected = consentCollected, IsRegularized = isRegularized
        };
        a._resourceIds.AddRange(resourceIds);
        a._history.AddRange(history);
        return a;
    }
}

/// <summary>Traccia ogni variazione di orario su un appuntamento, con chi l'ha richiesta e il motivo.</summary>
public sealed record AppointmentHistoryEntry(
    DateTimeOffset ChangedAt,
    DateTimeOffset PreviousStart,
    DateTimeOffset PreviousEnd,
    DateTimeOffset NewStart,
    DateTimeOffset NewEnd,
    Guid? ChangedByOperatorId,
    string? ChangedByOperatorName,
    string? Reason
);
