/*
 * Groups one required customer id with an optional display name, related entity id and type, and
 * notes, each defaulting to null.
 */
using Lorrenix.Domain.Customers;

namespace Lorrenix.Application.Privacy;

public readonly record struct AuditTarget(
    CustomerId CustomerId,
    string? CustomerDisplayName = null,
    Guid? RelatedEntityId = null,
    string? RelatedEntityType = null,
    string? Notes = null);
