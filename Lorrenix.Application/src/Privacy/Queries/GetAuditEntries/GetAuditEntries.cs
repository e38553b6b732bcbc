/*
 * Serves one page of audit entries, optionally filtered by operator, customer, action type and
 * time range. The handler normalizes the paging values and parses the customer id text. It then
 * queries the repository twice with identical filters, once for the page of items and once for the
 * total count, so the result carries both.
 */
using ErrorOr;
using Lorrenix.Application.Privacy.DTOs;
using Lorrenix.Domain.Customers;
using Lorrenix.Domain.Privacy;
using Lorrenix.Domain.Privacy.Audit;
using Synaptrix;

namespace Lorrenix.Application.Privacy.Queries.GetAuditEntries;

/// <summary>
/// Lista paginata delle voci di audit, con filtri opzionali.
/// </summary>
/// <param name="Page">1-based.</param>
/// <param name="PageSize">Default 50, max 500.</param>
public sealed record GetAuditEntriesQuery(
    int Page = 1,
    int PageSize = 50,
    Guid? OperatorId = null,
    string? CustomerId = null,
    AuditActionType? Action = null,
    DateTimeOffset? From = null,
    DateTimeOffset? To = null) : IRequest<ErrorOr<PagedAuditResult>>;

internal sealed class GetAuditEntriesQueryHandler(IAuditEntryRepository repository)
    : IRequestHandler<GetAuditEntriesQuery, ErrorOr<PagedAuditResult>>
{
    private readonly IAuditEntryRepository _repository = repository;

    public async ValueTask<ErrorOr<PagedAuditResult>> Handle(
        GetAuditEntriesQuery request,
        CancellationToken cancellationToken)
    {
        // Out-of-range paging is corrected rather than rejected: Page 0 or -3 becomes 1, PageSize
        // 0 becomes 1, and PageSize 800 becomes 500.
        int page = Math.Max(1, request.Page);
        int pageSize = Math.Clamp(request.PageSize, 1, 500);

        CustomerId? customerId = null;
        // Blank CustomerId text means no customer filter. Any other text must parse as a ULID, or
        // the query fails before any repository call.
        if (!string.IsNullOrWhiteSpace(request.CustomerId))
        {
            if (!Ulid.TryParse(request.CustomerId, out Ulid u))
            {
                return Error.Validation("Audit.CustomerId", "CustomerId non valido (ULID atteso).");
            }
            customerId = new CustomerId(u);
        }

        IReadOnlyList<AuditEntry> items = await _repository.GetPagedAsync(
            page, pageSize,
            request.OperatorId, customerId, request.Action, request.From, request.To,
            cancellationToken);

        // The count gets the same filters but no paging, so total covers every matching entry, not
        // just this page.
        int total = await _repository.CountAsync(
            request.OperatorId, customerId, request.Action, request.From, request.To,
            cancellationToken);

        return new PagedAuditResult(
            items.Select(PrivacyMappers.ToDto).ToList(),
            page, pageSize, total);
    }
}
