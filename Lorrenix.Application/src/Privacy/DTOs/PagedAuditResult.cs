/*
 * Holds one page of audit entries with its page number, page size and total count.
 */
namespace Lorrenix.Application.Privacy.DTOs;

public sealed record PagedAuditResult(
    IReadOnlyList<AuditEntryDto> Items,
    int Page,
    int PageSize,
    int TotalCount);
