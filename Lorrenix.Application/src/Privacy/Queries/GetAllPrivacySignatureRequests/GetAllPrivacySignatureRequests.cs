/*
 * Returns every stored privacy signature request as a flat list of DTOs. The handler loads all
 * entities in one repository call and projects each one, with no filtering, paging or ordering of
 * its own.
 */
using ErrorOr;
using Lorrenix.Application.Privacy.ESignature;
using Lorrenix.Domain.Privacy.ESignature;
using Synaptrix;

namespace Lorrenix.Application.Privacy.Queries.GetAllPrivacySignatureRequests;

public sealed record GetAllPrivacySignatureRequestsQuery
    : IRequest<ErrorOr<IReadOnlyList<PrivacySignatureRequestDto>>>;

internal sealed class GetAllPrivacySignatureRequestsQueryHandler(
    IPrivacySignatureRequestRepository repository)
    : IRequestHandler<GetAllPrivacySignatureRequestsQuery,
        ErrorOr<IReadOnlyList<PrivacySignatureRequestDto>>>
{
    private readonly IPrivacySignatureRequestRepository _repository = repository;

    public async ValueTask<ErrorOr<IReadOnlyList<PrivacySignatureRequestDto>>> Handle(
        GetAllPrivacySignatureRequestsQuery request,
        CancellationToken cancellationToken)
    {
        IReadOnlyList<PrivacySignatureRequest> items = await _repository.GetAllAsync(cancellationToken);

        // Strongly typed ids are unwrapped to their raw values, and the customer id and status
        // become strings, so callers get plain values rather than domain types. ToList builds the
        // whole list before the handler returns.
        return items
            .Select(r => new PrivacySignatureRequestDto(
                Id: r.Id.Value,
                CustomerId: r.CustomerId.Value.ToString(),
                CustomerName: null!,
                SignerUrl: r.SignerUrl,
                Status: r.Status.ToString(),
                RequestedAt: r.RequestedAt,
                CompletedAt: r.CompletedAt,
                SignedDocumentPath: r.SignedDocumentPath))
            .ToList();
    }
}
