using ErrorOr;
using Lorrenix.Domain.Primitives;

namespace Lorrenix.Domain.Privacy.Consents;

/// <summary>
/// Immutable snapshot of a single consent item selection, recorded at the time of consent.
/// Contains denormalized title of the item for audit purposes.
/// </summary>
public sealed class ConsentDecision : ValueObject
{
    public ConsentItemId ItemId { get; }
    public ConsentTreatmentCategory Category { get; }
    public string ItemTitle { get; }
    public bool Granted { get; }

    private ConsentDecision(ConsentItemId itemId, ConsentTreatmentCategory category, string itemTitle, bool granted)
    {
        ItemId = itemId;
        Category = category;
        ItemTitle = itemTitle;
        Granted = granted;
    }

    public static ErrorOr<ConsentDecision> Create(
        ConsentItemId itemId,
        ConsentTreatmentCategory category,
        string itemTitle,
        bool granted)
    {
        if (string.IsNullOrWhiteSpace(itemTitle))
            return Error.Validation("ConsentDecision.ItemTitle", "Il titolo della voce di consenso è obbligatorio.");

        // The stored title is trimmed, so snapshots that differ only in surrounding spaces compare
        // equal.
        return new ConsentDecision(itemId, category, itemTitle.Trim(), granted);
    }

    /// <summary>
    /// The title takes part in equality, so the same item under a renamed title is a different
    /// decision.
    /// </summary>
    protected override IEnumerable<object?> GetEqualityComponents()
    {
        yield return ItemId;
        yield return Category;
        yield return ItemTitle;
        yield return Granted;
    }
}
