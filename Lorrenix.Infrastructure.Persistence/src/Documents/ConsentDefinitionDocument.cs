/*
 * Stored shape of a consent definition: the notice text, an optional link and version date, and a
 * list of items, each with its own Guid, category, texts, flags and display order.
 */
using Lorrenix.Domain.Privacy.Consents;

namespace Lorrenix.Infrastructure.Persistence.Documents;

/// <summary>
/// Stored consent definition (privacy notice and its items); PolicyVersionDate is "yyyy-MM-dd".
/// </summary>
public class ConsentDefinitionDocument
{
    public ConsentDefinitionId Id { get; set; } = null!;
    public string PrivacyNoticeText { get; set; } = string.Empty;
    public string? PrivacyNoticeUrl { get; set; }
    /// <summary>
    /// Kept as text rather than a date type, so parsing the yyyy-MM-dd value happens outside this
    /// type and a malformed string is not rejected here.
    /// </summary>
    public string? PolicyVersionDate { get; set; }
    public DateTime? LastUpdatedAt { get; set; }
    public List<ConsentItemDocument> Items { get; set; } = new();
}

public class ConsentItemDocument
{
    public Guid Id { get; set; }
    public string Category { get; set; } = string.Empty;
    public string Title { get; set; } = string.Empty;
    public string Description { get; set; } = string.Empty;
    /// <summary>
    /// IsMandatory and IsActive are independent flags, both false on a new item.
    /// </summary>
    public bool IsMandatory { get; set; }
    public bool IsActive { get; set; }
    public int DisplayOrder { get; set; }
}
