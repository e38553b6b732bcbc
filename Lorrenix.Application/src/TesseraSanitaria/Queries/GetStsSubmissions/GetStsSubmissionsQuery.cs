/*
 * Answers a query for STS submissions by reading them directly from the submission queue, passing
 * along the optional status filter and cancellation token.
 */
using ErrorOr;
using Synaptrix;
using Lorrenix.Application.TesseraSanitaria.DTOs;
using Lorrenix.Domain.TesseraSanitaria;

namespace Lorrenix.Application.TesseraSanitaria.Queries.GetStsSubmissions;

/// <summary>Lists STS submissions, optionally filtered by status.</summary>
public sealed record GetStsSubmissionsQuery(
    StsSubmissionStatus? Status = null) : IRequest<ErrorOr<IReadOnlyList<StsSubmissionDto>>>;

internal sealed class GetStsSubmissionsQueryHandler(IStsSubmissionQueue queue)
    : IRequestHandler<GetStsSubmissionsQuery, ErrorOr<IReadOnlyList<StsSubmissionDto>>>
{
    /// <summary>
    /// Always wraps the queue's list in a successful ErrorOr. A null Status goes to GetAllAsync
    /// unchanged.
    /// </summary>
    public async ValueTask<ErrorOr<IReadOnlyList<StsSubmissionDto>>> Handle(
        GetStsSubmissionsQuery query, CancellationToken cancellationToken) =>
        ErrorOrFactory.From<IReadOnlyList<StsSubmissionDto>>(await queue.GetAllAsync(query.Status, cancellationToken));
}
