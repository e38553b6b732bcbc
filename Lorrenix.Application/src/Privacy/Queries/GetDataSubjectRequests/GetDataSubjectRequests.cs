using ErrorOr;
using Lorrenix.Application.Privacy.DTOs;
using Lorrenix.Domain.Privacy;
using Lorrenix.Domain.Privacy.DataSubjectRequests;
using Synaptrix;

namespace Lorrenix.Application.Privacy.Queries.GetDataSubjectRequests;

/// <summary>
/// Query per la lista delle richieste privacy.
/// </summary>
/// <param name="Status">Se non null, filtra per status.</param>
/// <param name="OverdueOnly">Se true, restituisce solo quelle con <c>DueDate</c> scaduto e status non finale.</param>
public sealed record GetDataSubjectRequestsQuery(
    DataSubjectRequestStatus? Status = null,
    bool OverdueOnly = false) : IRequest<ErrorOr<IReadOnlyList<DataSubjectRequestDto>>>;

internal sealed class GetDataSubjectRequestsQueryHandler(IDataSubjectRequestRepository repository)
    : IRequestHandler<GetDataSubjectRequestsQuery, ErrorOr<IReadOnlyList<DataSubjectRequestDto>>>
{
    private readonly IDataSubjectRequestRepository _repository = repository;

    public async ValueTask<ErrorOr<IReadOnlyList<DataSubjectRequestDto>>> Handle(
        GetDataSubjectRequestsQuery request,
        CancellationToken cancellationToken)
    {
        // Today is taken once, in UTC, so the overdue filter and every DTO use the same date. Near
        // midnight it can differ from the local date.
        DateOnly today = DateOnly.FromDateTime(DateTime.UtcNow);

        // With OverdueOnly true, Status is ignored.
        IReadOnlyList<DataSubjectRequest> requests = request.OverdueOnly
            ? await _repository.GetOverdueAsync(today, cancellationToken)
            : await _repository.GetFilteredAsync(request.Status, cancellationToken);

        // Newest received first, whichever repository call supplied the list.
        return requests
            .OrderByDescending(r => r.ReceivedOn)
            .Select(r => r.ToDto(today))
            .ToList();
    }
}
