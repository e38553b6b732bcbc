/*
 * Models one consent item within a treatment category, with title, description, a mandatory flag,
 * a display position and an active flag. Create and Update apply the same checks to title and
 * description and trim both, while Rehydrate restores stored values as given. Deactivate and
 * Reactivate change only the active flag.
 */
using ErrorOr;
using Lorrenix.Domain.Primitives;

namespace Lorrenix.Domain.Privacy.Consents;

public sealed class ConsentItem : Entity<ConsentItemId>
{
    public string Title { get; private set; } = string.Empty;
    public string Description { get; private set; } = string.Empty;
    /// <summary>
    /// Starts true and Create sets it true again; only Rehydrate or Deactivate can make it false.
    /// </summary>
    public bool IsActive { get; private set; } = true;

    private ConsentItem(ConsentItemId id) : base(id) { }

    public ConsentTreatmentCategory Category { get; private set; }
    public bool IsMandatory { get; private set; }
    /// <summary>
    /// Any int is accepted, including negative values or values shared with other items.
    /// </summary>
    public int DisplayOrder { get; private set; }

    public static ErrorOr<ConsentItem> Create(
        ConsentItemId id,
        ConsentTreatmentCategory category,
        string title,
        string description,
        bool isMandatory,
        int displayOrder)
    {
        if (string.IsNullOrWhiteSpace(title))
            return Error.Validation("Consent.Title", "Il titolo è obbligatorio.");

        if (string.IsNullOrWhiteSpace(description))
            return Error.Validation("Consent.Description", "La descrizione è obbligatoria.");

        return new ConsentItem(id)
        {
            Category     = category,
            Title        = title.Trim(),
            Description  = description.Trim(),
            IsMandatory  = isMandatory,
            DisplayOrder = displayOrder,
            IsActive     = true,
        };
    }

    public ErrorOr<Updated> Update(
        ConsentTreatmentCategory category,
        string title,
        string description,
        bool isMandatory,
        int displayOrder)
    {
        // Both checks run before any field is assigned, so a failed update leaves the item
        // unchanged; a blank title is reported ahead of a blank description.
        if (string.IsNullOrWhiteSpace(title))
            return Error.Validation("Consent.Title", "Il titolo è obbligatorio.");

        if (string.IsNullOrWhiteSpace(description))
            return Error.Validation("Consent.Description", "La descrizione è obbligatoria.");

        Category     = category;
        Title        = title.Trim();
        Description  = description.Trim();
        IsMandatory  = isMandatory;
        DisplayOrder = displayOrder;
        // IsActive is not touched, so editing a deactivated item keeps it deactivated.
        return Result.Updated;
    }

    public void Deactivate() => IsActive = false;
    public void Reactivate() => IsActive = true;

    public static ConsentItem Rehydrate(
        ConsentItemId id,
        ConsentTreatmentCategory category,
        string title,
        string description,
        bool isMandatory,
        bool isActive,
        int displayOrder) => new(id)
    {
        Category     = category,
        Title        = title,
        Description  = description,
        IsMandatory  = isMandatory,
        IsActive     = isActive,
        DisplayOrder = displayOrder,
    };
}
