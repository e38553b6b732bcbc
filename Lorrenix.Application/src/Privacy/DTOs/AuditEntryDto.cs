/*
 * Immutable record for one privacy audit entry: its time and action, plus optional operator,
 * customer, related-entity and note details.
 */
using Lorrenix.Domain.Privacy;

namespace Lorrenix.Application.Privacy.DTOs;

public sealed record AuditEntryDto(
    Guid Id,
    DateTimeOffset OccurredAt,
    AuditActionType Action,
    Guid? OperatorId,
    string? OperatorName,
    string? CustomerId,
    string? CustomerDisplayName,
    Guid? RelatedEntityId,
    string? RelatedEntityType,
    string? Notes);
