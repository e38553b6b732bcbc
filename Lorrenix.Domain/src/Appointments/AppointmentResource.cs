/*
 * Represents a bookable resource with a name, a type, an optional default duration, an archive
 * flag, an optional linked operator and availability slots. Create throws exceptions for a blank
 * name or a bad duration, while Update returns validation errors for the same rules.
 * LinkToOperator accepts only ServiceProvider resources. Rehydrate restores stored values without
 * checks.
 */
namespace Lorrenix.Domain.Appointments;

using ErrorOr;
using Lorrenix.Domain.Primitives;

public sealed class AppointmentResource : Entity<AppointmentResourceId>
{
    /// <summary>
    /// Starts empty after Create and is filled by Update, which keeps only valid slots, or by
    /// Rehydrate, which keeps them all.
    /// </summary>
    private readonly List<ResourceAvailabilitySlot> _availability = [];

    private AppointmentResource(AppointmentResourceId id) : base(id) { }

    public string Name { get; private set; } = null!;
    public ResourceType Type { get; private set; }
    public int? DefaultDurationMinutes { get; private set; }
    public bool IsArchived { get; private set; }
    public Guid? LinkedOperatorId { get; private set; }
    public IReadOnlyList<ResourceAvailabilitySlot> Availability => _availability.AsReadOnly();

    public static AppointmentResource Create(AppointmentResourceId id, string name, ResourceType type, int? defaultDurationMinutes = null)
    {
        if (string.IsNullOrWhiteSpace(name))
            throw new ArgumentException("Il nome della risorsa non può essere vuoto.", nameof(name));
        // The pattern is < 1 is false for null, so null means there is no default duration. A
        // value of 0 or less is rejected, and 1 passes.
        if (defaultDurationMinutes is < 1)
            throw new ArgumentException("La durata deve essere almeno 1 minuto.", nameof(defaultDurationMinutes));
        // The name is stored trimmed, so "  Room A " becomes "Room A".
        return new AppointmentResource(id) { Name = name.Trim(), Type = type, DefaultDurationMinutes = defaultDurationMinutes, IsArchived = false };
    }

    public ErrorOr<Updated> Update(string name, int? defaultDurationMinutes, IEnumerable<ResourceAvailabilitySlot>? availability = null)
    {
        if (string.IsNullOrWhiteSpace(name))
            return Error.Validation("AppointmentResource.Name", "Il nome non può essere vuoto.");
        if (defaultDurationMinutes is < 1)
            return Error.Validation("AppointmentResource.Duration", "La durata deve essere almeno 1 minuto.");

        Name = name.Trim();
        DefaultDurationMinutes = defaultDurationMinutes;
        // A null argument leaves the current slots unchanged, while an empty sequence clears all
        // of them.
        if (availability is not null)
        {
            _availability.Clear();
            // Slots whose IsValid is false are dropped without any error being reported.
            _availability.AddRange(availability.Where(s => s.IsValid));
        }
        return Result.Updated;
    }

    public ErrorOr<Updated> LinkToOperator(Guid operatorId)
    {
        // Only the type is checked. An archived resource can still be linked, and a new link
        // replaces any earlier operator id.
        if (Type != ResourceType.ServiceProvider)
            return Error.Conflict("AppointmentResource.WrongType",
                "Solo le risorse di tipo ServiceProvider possono essere collegate a un operatore.");

        LinkedOperatorId = operatorId;
        return Result.Updated;
    }

    public void UnlinkOperator() => LinkedOperatorId = null;
    public void Archive() => IsArchived = true;
    public void Restore() => IsArchived = false;

        /// <summary>
        /// The name is stored exactly as given, with no trimming or validation.
        /// </summary>
        public static AppointmentResource Rehydrate(AppointmentResourceId id, string name, ResourceType type,
                                                int? defaultDurationMinutes, bool isArchived,
                                                Guid? linkedOperatorId,
                                                IEnumerable<ResourceAvailabilitySlot>? availability = null)
    {
        var r = new AppointmentResource(id)
        {
            Name = name, Type = type, DefaultDurationMinutes = defaultDurationMinutes, IsArchived = isArchived,
            LinkedOperatorId = linkedOperatorId
        };
        if (availability is not null) r._availability.AddRange(availability);
        return r;
    }
}
