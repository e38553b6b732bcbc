/*
 * Returns one customer's consent records, newest first. The customer id arrives as text and must
 * parse as a ULID. The handler then loads that customer's records and sorts them itself, so the
 * output order does not depend on the repository's order.
 */
using ErrorOr;
using Lorrenix.Application.Privacy.DTOs;
using Lorrenix.Domain.Customers;
using Lorrenix.Domain.Privacy.Consents;
using Synaptrix;

namespace Lorrenix.Application.Privacy.Queries.GetConsentHistory;

/// <summary>
/// Storico consensi per un Customer (append-only, tutte le versioni + decisioni).
/// </summary>
public sealed record GetConsentHistoryQuery(string CustomerId)
    : IRequest<ErrorOr<IReadOnlyList<ConsentRecordDto>>>;

internal sealed class GetConsentHistoryQueryHandler(IConsentRecordRepository repository)
    : IRequestHandler<GetConsentHistoryQuery, ErrorOr<IReadOnlyList<ConsentRecordDto>>>
{
    private readonly IConsentRecordRepository _repository = repository;

    public async ValueTask<ErrorOr<IReadOnlyList<ConsentRecordDto>>> Handle(
        GetConsentHistoryQuery request,
        CancellationToken cancellationToken)
    {
        // Text that fails the ULID parse returns a validation error without touching the
        // repository.
        if (!Ulid.TryParse(request.CustomerId, out Ulid u))
        {
            return Error.Validation("Consent.CustomerId", "CustomerId non valido (ULID atteso).");
        }

        IReadOnlyList<ConsentRecord> records = await _repository.GetByCustomerAsync(
            new CustomerId(u), cancellationToken);

        // LINQ's OrderByDescending is a stable sort, so records with equal CollectedAt keep the
        // order the repository returned them in.
        return records
            .OrderByDescending(r => r.CollectedAt)
            .Select(r => r.ToDto())
            .ToList();
    }
}
