/*
 * Handles the query by loading every treatment record from the repository, sorting by Name, and
 * mapping each through PrivacyMappers.ToDto into a list.
 */
using ErrorOr;
using Lorrenix.Application.Privacy.DTOs;
using Lorrenix.Domain.Privacy.TreatmentRecords;
using Synaptrix;

namespace Lorrenix.Application.Privacy.Queries.GetTreatmentRecords;

/// <summary>Returns the complete catalogue of treatment finalities, ordered by name. Read-only, no side effects.</summary>
public sealed record GetTreatmentRecordsQuery : IRequest<ErrorOr<IReadOnlyList<TreatmentRecordDto>>>;

internal sealed class GetTreatmentRecordsQueryHandler(ITreatmentRecordRepository repository)
    : IRequestHandler<GetTreatmentRecordsQuery, ErrorOr<IReadOnlyList<TreatmentRecordDto>>>
{
    public async ValueTask<ErrorOr<IReadOnlyList<TreatmentRecordDto>>> Handle(
        GetTreatmentRecordsQuery request,
        CancellationToken cancellationToken)
    {
        var all = await repository.GetAllAsync(cancellationToken);
        // A repository failure is returned with its errors unchanged, so no sorting or mapping is
        // attempted.
        if (all.IsError)
            return all.Errors;

        // An empty catalogue yields a successful empty list; records with equal names keep their
        // repository order because OrderBy is stable.
        return ErrorOrFactory.From<IReadOnlyList<TreatmentRecordDto>>(
            all.Value.OrderBy(t => t.Name).Select(DTOs.PrivacyMappers.ToDto).ToList());
    }
}
