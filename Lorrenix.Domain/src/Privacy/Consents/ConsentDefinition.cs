/*
 * Holds the editable consent configuration: a list of consent items plus the privacy notice text,
 * link and policy date. Items are added, edited, removed, deactivated or reactivated only through
 * this class, looked up by id, and each success stamps LastUpdatedAt with the current UTC time.
 * Every instance, whether built by CreateEmpty or Rehydrate, uses the same
 * ConsentDefinitionId.Singleton id.
 */
using ErrorOr;
using Lorrenix.Domain.Primitives;

namespace Lorrenix.Domain.Privacy.Consents;

public sealed class ConsentDefinition : Entity<ConsentDefinitionId>
{
    private ConsentDefinition(ConsentDefinitionId id) : base(id) { }

    public IReadOnlyList<ConsentItem> Items => _items;
    private readonly List<ConsentItem> _items = [];

    public string? PrivacyNoticeText { get; private set; }
    public string? PrivacyNoticeUrl { get; private set; }
    public DateOnly? PolicyVersionDate { get; private set; }
    public DateTimeOffset? LastUpdatedAt { get; private set; }

    public static ConsentDefinition CreateEmpty() =>
        new(ConsentDefinitionId.Singleton);

    /// <summary>
    /// No checks are made, so this always succeeds; null inputs stay null and whitespace-only text
    /// becomes an empty string after Trim.
    /// </summary>
    public ErrorOr<Updated> UpdatePrivacyNotice(string? text, string? url, DateOnly? policyVersionDate)
    {
        PrivacyNoticeText = text?.Trim();
        PrivacyNoticeUrl = url?.Trim();
        PolicyVersionDate = policyVersionDate;
        LastUpdatedAt = DateTimeOffset.UtcNow;
        return Result.Updated;
    }

    // Returns the created ConsentItem (not just Success) so the caller receives its generated Id.
    public ErrorOr<ConsentItem> AddItem(
        ConsentTreatmentCategory category,
        string title,
        string? description,
        bool isMandatory,
        int? displayOrder = null)
    {
        // Without an explicit order the item goes after the highest existing one, e.g. orders 0, 2
        // and 5 give 6, and an empty list gives 0; an explicit value is used as is, even if
        // another item already has it.
        var order = displayOrder ?? (_items.Count == 0 ? 0 : _items.Max(i => i.DisplayOrder) + 1);

        var result = ConsentItem.Create(ConsentItemId.New(), category, title, description, isMandatory, order);
        // On a validation error from ConsentItem.Create nothing is added and LastUpdatedAt is left
        // unchanged.
        if (result.IsError) return result.Errors;
        _items.Add(result.Value);
        LastUpdatedAt = DateTimeOffset.UtcNow;
        return result.Value;
    }

    public ErrorOr<Updated> UpdateItem(
        ConsentItemId itemId,
        ConsentTreatmentCategory category,
        string title,
        string? description,
        bool isMandatory,
        int displayOrder)
    {
        var item = _items.FirstOrDefault(i => i.Id == itemId);
        if (item is null)
            return Error.NotFound("Consent.ItemNotFound", "Voce di consenso non trovata.");

        // The item is changed in place inside the list; LastUpdatedAt is stamped only if
        // ConsentItem.Update returns no error.
        var result = item.Update(category, title, description, isMandatory, displayOrder);
        if (result.IsError) return result.Errors;
        LastUpdatedAt = DateTimeOffset.UtcNow;
        return Result.Updated;
    }

    public ErrorOr<Deleted> RemoveItem(ConsentItemId itemId)
    {
        var item = _items.FirstOrDefault(i => i.Id == itemId);
        if (item is null)
            return Error.NotFound("Consent.ItemNotFound", "Voce di consenso non trovata.");

        // The item is dropped for good, unlike DeactivateItem, and the other items keep their
        // orders, so gaps remain; AddItem still continues after the highest order.
        _items.Remove(item);
        LastUpdatedAt = DateTimeOffset.UtcNow;
        return Result.Deleted;
    }

    public ErrorOr<Updated> DeactivateItem(ConsentItemId itemId)
    {
        var item = _items.FirstOrDefault(i => i.Id == itemId);
        if (item is null)
            return Error.NotFound("Consent.ItemNotFound", "Voce di consenso non trovata.");

        // LastUpdatedAt is stamped whenever the item exists, whatever state it was already in.
        item.Deactivate();
        LastUpdatedAt = DateTimeOffset.UtcNow;
        return Result.Updated;
    }

    public ErrorOr<Updated> ReactivateItem(ConsentItemId itemId)
    {
        var item = _items.FirstOrDefault(i => i.Id == itemId);
        if (item is null)
            return Error.NotFound("Consent.ItemNotFound", "Voce di consenso non trovata.");

        item.Reactivate();
        LastUpdatedAt = DateTimeOffset.UtcNow;
        return Result.Updated;
    }

    // Hydrate persisted state — bypasses validation (data already validated before storage)
    public static ConsentDefinition Rehydrate(
        string? privacyNoticeText,
        string? privacyNoticeUrl,
        DateOnly? policyVersionDate,
        DateTimeOffset? lastUpdatedAt,
        IEnumerable<ConsentItem> items)
    {
        // Fields are restored as stored, LastUpdatedAt included, rather than stamped with the
        // current time.
        var def = new ConsentDefinition(ConsentDefinitionId.Singleton)
        {
            PrivacyNoticeText = privacyNoticeText,
            PrivacyNoticeUrl = privacyNoticeUrl,
            PolicyVersionDate = policyVersionDate,
            LastUpdatedAt = lastUpdatedAt,
        };
        // Items are appended in the order given, with no sorting or duplicate check.
        def._items.AddRange(items);
        return def;
    }
}
