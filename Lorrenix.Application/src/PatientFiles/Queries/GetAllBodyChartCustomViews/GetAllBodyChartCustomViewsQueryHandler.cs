/*
 * Answers the all-views query by loading every custom body chart view from the repository and
 * mapping each one to a DTO, with its Id turned into a string.
 */
using ErrorOr;

using Lorrenix.Application.PatientFiles.DTOs;
using Lorrenix.Domain.PatientFiles;

using Synaptrix;

namespace Lorrenix.Application.PatientFiles.Queries.GetAllBodyChartCustomViews;

internal sealed class GetAllBodyChartCustomViewsQueryHandler
    : IRequestHandler<GetAllBodyChartCustomViewsQuery, ErrorOr<List<BodyChartCustomViewDto>>>
{
    private readonly IBodyChartCustomViewRepository _repository;

    public GetAllBodyChartCustomViewsQueryHandler(IBodyChartCustomViewRepository repository)
    {
        _repository = repository;
    }

    public async ValueTask<ErrorOr<List<BodyChartCustomViewDto>>> Handle(GetAllBodyChartCustomViewsQuery request, CancellationToken cancellationToken)
    {
        var views = await _repository.GetAllAsync(cancellationToken);
        // An empty repository result gives an empty list rather than an error, and the list
        // converts implicitly to a successful ErrorOr.
        return views.Select(v => new BodyChartCustomViewDto(v.Id.ToString(), v.Name, v.ImageFileName)).ToList();
    }
}
