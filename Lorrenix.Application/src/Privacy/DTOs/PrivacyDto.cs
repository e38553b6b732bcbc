/*
 * Holds the treatment record DTO and extension methods that map privacy domain entities to DTOs,
 * unwrapping typed ids and turning customer ids into strings.
 */
namespace Lorrenix.Application.Privacy.DTOs;

using Lorrenix.Domain.Privacy;
using Lorrenix.Domain.Privacy.Audit;
using Lorrenix.Domain.Privacy.Consents;
using Lorrenix.Domain.Privacy.DataSubjectRequests;
using Lorrenix.Domain.Privacy.TreatmentRecords;

// ── Treatment record ──────────────────────────────────────────────────────────

public sealed record TreatmentRecordDto(
    Guid Id,
    string Name,
    string Purpose,
    LegalBasis LegalBasis,
    string? DataCategories,
    string? DataSubjectCategories,
    string? Recipients,
    string? ThirdCountryTransfers,
    int? RetentionMonths,
    string? SecurityMeasures,
    bool IsSystemDefined);

// ── Mappers ───────────────────────────────────────────────────────────────────

internal static class PrivacyMappers
{
    /// <summary>
    /// Copies the entry field by field; only CustomerId changes form, from its wrapped value to a
    /// string.
    /// </summary>
    public static AuditEntryDto ToDto(this AuditEntry e) => new(
        e.Id.Value, e.OccurredAt, e.Action,
        e.OperatorId, e.OperatorName,
        e.CustomerId.Value.ToString(), e.CustomerDisplayName,
        e.RelatedEntityId, e.RelatedEntityType,
        e.Notes);

    /// <summary>
    /// IsOverdue is true only while ClosedOn is unset and the deadline is strictly before the given
    /// today: with the deadline on day 10, day 10 gives false and day 11 gives true, and a closed
    /// request always gives false.
    /// </summary>
    public static DataSubjectRequestDto ToDto(this DataSubjectRequest r, DateOnly today) => new(
        r.Id.Value, r.CustomerId.Value.ToString(), r.CustomerDisplayName,
        r.RequestType, r.ReceivedOn, r.ResponseDeadline, r.Status,
        r.ReceivedVia, r.Notes, r.ClosedOn, r.AssignedOperatorId,
        !r.ClosedOn.HasValue && r.ResponseDeadline < today);

    public static TreatmentRecordDto ToDto(this TreatmentRecord t) => new(
        t.Id.Value, t.Name, t.Purpose, t.LegalBasis,
        t.DataCategories, t.DataSubjectCategories, t.Recipients,
        t.ThirdCountryTransfers, t.RetentionMonths, t.SecurityMeasures,
        t.IsSystemDefined);

    public static ConsentItemDto ToDto(this ConsentItem i) => new(
        i.Id.Value, i.Category, i.Title, i.Description,
        i.IsMandatory, i.IsActive, i.DisplayOrder);

    /// <summary>
    /// Items are sorted ascending by DisplayOrder before mapping; OrderBy is stable, so items with
    /// equal order keep their stored sequence.
    /// </summary>
    public static ConsentDefinitionDto ToDto(this ConsentDefinition d) => new(
        d.PrivacyNoticeText, d.PrivacyNoticeUrl,
        d.PolicyVersionDate, d.LastUpdatedAt,
        d.Items.OrderBy(i => i.DisplayOrder).Select(ToDto).ToList());

    public static ConsentDecisionDto ToDto(this ConsentDecision d) => new(
        d.ItemId.Value, d.Category, d.ItemTitle, d.Granted);

    /// <summary>
    /// Decisions map through the overload above into a new list, keeping the record's order.
    /// </summary>
    public static ConsentRecordDto ToDto(this ConsentRecord r) => new(
        r.Id.Value, r.CustomerId.Value.ToString(), r.CollectedAt,
        r.ContextType, r.ContextReference,
        r.CollectedByOperatorId, r.CollectedByOperatorName,
        r.Notes,
        r.Decisions.Select(ToDto).ToList());
}
