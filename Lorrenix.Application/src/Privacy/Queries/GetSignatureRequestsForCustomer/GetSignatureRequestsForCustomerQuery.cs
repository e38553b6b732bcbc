/*
 * Handles a query that parses a customer id string as a ULID, loads that customer's signature
 * requests from the repository, and maps each entity to a PrivacySignatureRequestDto in repository
 * order.
 */
using ErrorOr;
using Lorrenix.Application.Privacy.ESignature;
using Lorrenix.Domain.Customers;
using Lorrenix.Domain.Privacy.ESignature;
using Synaptrix;

namespace Lorrenix.Application.Privacy.Queries.GetSignatureRequestsForCustomer;

public sealed record GetSignatureRequestsForCustomerQuery(string CustomerId)
    : IRequest<ErrorOr<IReadOnlyList<PrivacySignatureRequestDto>>>;

internal sealed class GetSignatureRequestsForCustomerQueryHandler(
    IPrivacySignatureRequestRepository repository)
    : IRequestHandler<GetSignatureRequestsForCustomerQuery, ErrorOr<IReadOnlyList<PrivacySignatureRequestDto>>>
{
    public async ValueTask<ErrorOr<IReadOnlyList<PrivacySignatureRequestDto>>> Handle(
        GetSignatureRequestsForCustomerQuery request,
        CancellationToken cancellationToken)
    {
        // A string that is not a valid ULID returns a validation error before the repository is
        // called.
        if (!Ulid.TryParse(request.CustomerId, out var custUlid))
            return Error.Validation("ESign.CustomerId", "CustomerId non valido (ULID atteso).");

        var entities = await repository.GetByCustomerAsync(new CustomerId(custUlid), cancellationToken);

        // ToList materializes the projection, so the result does not enumerate lazily; a customer
        // with no requests yields a successful empty list.
        return ErrorOrFactory.From<IReadOnlyList<PrivacySignatureRequestDto>>(entities
            .Select(r => new PrivacySignatureRequestDto(
                r.Id.Value,
                r.CustomerId.Value.ToString(),
                null,
                r.SignerUrl,
                r.Status.ToString(),
                r.RequestedAt,
                r.CompletedAt,
                r.SignedDocumentPath))
            .ToList());
    }
}
