/*
 * Requests all custom body chart views; the result is either a DTO list or errors.
 */
using ErrorOr;

using Lorrenix.Application.PatientFiles.DTOs;

using Synaptrix;

namespace Lorrenix.Application.PatientFiles.Queries.GetAllBodyChartCustomViews;

public sealed record GetAllBodyChartCustomViewsQuery()
    : IRequest<ErrorOr<List<BodyChartCustomViewDto>>>;
