/*
 * Maps the consent definition and its consent items to documents and back. The policy date is
 * stored as a "yyyy-MM-dd" string, the last update as a UTC DateTime and each item category as its
 * enum name.
 */
using Lorrenix.Domain.Privacy;
using Lorrenix.Domain.Privacy.Consents;
using Lorrenix.Infrastructure.Persistence.Documents;

namespace Lorrenix.Infrastructure.Persistence.Mapping;

internal static class ConsentDefinitionDocumentMapper
{
    /// <summary>
    /// Both date fields are optional; null values stay null in the document.
    /// </summary>
    internal static ConsentDefinitionDocument ToDocument(ConsentDefinition def) => new()
    {
        Id = def.Id,
        PrivacyNoticeText = def.PrivacyNoticeText,
        PrivacyNoticeUrl = def.PrivacyNoticeUrl,
        PolicyVersionDate = def.PolicyVersionDate?.ToString("yyyy-MM-dd"),
        LastUpdatedAt = def.LastUpdatedAt?.UtcDateTime,
        Items = def.Items.Select(i => new ConsentItemDocument
        {
            Id = i.Id.Value,
            Category = i.Category.ToString(),
            Title = i.Title,
            Description = i.Description,
            IsMandatory = i.IsMandatory,
            IsActive = i.IsActive,
            DisplayOrder = i.DisplayOrder
        }).ToList()
    };

    /// <summary>
    /// Rehydrate takes no id argument, so the document's Id is not read here.
    /// </summary>
    internal static ConsentDefinition ToDomain(ConsentDefinitionDocument doc)
    {
        // Items are a deferred Select, so an unknown category name makes Enum.Parse throw only
        // when Rehydrate enumerates them.
        var items = doc.Items.Select(d => ConsentItem.Rehydrate(
            new ConsentItemId(d.Id),
            Enum.Parse<ConsentTreatmentCategory>(d.Category),
            d.Title,
            d.Description,
            d.IsMandatory,
            d.IsActive,
            d.DisplayOrder));

        return ConsentDefinition.Rehydrate(
            doc.PrivacyNoticeText,
            doc.PrivacyNoticeUrl,
            doc.PolicyVersionDate is not null ? DateOnly.ParseExact(doc.PolicyVersionDate, "yyyy-MM-dd") : null,
            doc.LastUpdatedAt.HasValue ? new DateTimeOffset(DateTime.SpecifyKind(doc.LastUpdatedAt.Value, DateTimeKind.Utc)) : null,
            items);
    }
}
