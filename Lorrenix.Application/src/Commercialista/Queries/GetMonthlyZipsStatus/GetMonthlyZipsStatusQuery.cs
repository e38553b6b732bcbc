/*
 * Builds a twelve-entry status list for one year's monthly ZIP archives. For each month in turn it
 * asks the ZIP service whether the archive exists and, only when it does, asks for its path. The
 * handler always returns a success value.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Lorrenix.Application.Commercialista;
using ErrorOr;
using Synaptrix;

namespace Lorrenix.Application.Commercialista.Queries.GetMonthlyZipsStatus;

/// <summary>
/// Query per ottenere lo stato dei file ZIP mensili
/// </summary>
public sealed record GetMonthlyZipsStatusQuery(int Year) 
    : IRequest<ErrorOr<IReadOnlyList<MonthlyZipInfoDto>>>;

internal sealed class GetMonthlyZipsStatusQueryHandler : IRequestHandler<GetMonthlyZipsStatusQuery, ErrorOr<IReadOnlyList<MonthlyZipInfoDto>>>
{
    private readonly ICommercialZipService _zipService;
    
    public GetMonthlyZipsStatusQueryHandler(ICommercialZipService zipService)
    {
        _zipService = zipService;
    }
    
    public async ValueTask<ErrorOr<IReadOnlyList<MonthlyZipInfoDto>>> Handle(
        GetMonthlyZipsStatusQuery request,
        CancellationToken cancellationToken)
    {
        // Entries run from month 1 to 12, so January is entry 0 and December is entry 11. A month
        // with no archive gets a null ZipPath.
        var result = new List<MonthlyZipInfoDto>(12);
        for (int month = 1; month <= 12; month++)
        {
            var exists = await _zipService.ExistsAsync(request.Year, month);
            var path = exists ? _zipService.GetZipPath(request.Year, month) : null;
            result.Add(new MonthlyZipInfoDto(month, exists, path));
        }
        return result;
    }
}
