/*
 * Lists the resources of one ResourceType as DTOs. The handler asks the repository for resources
 * of that type and maps each one through AppointmentMapper.ToResourceDto.
 */
using ErrorOr;
using Lorrenix.Application.Appointments.DTOs;
using Synaptrix;

namespace Lorrenix.Application.Appointments.Queries.GetResourcesByType;

public sealed record GetResourcesByTypeQuery(Lorrenix.Domain.Appointments.ResourceType Type)
    : IRequest<ErrorOr<List<AppointmentResourceDto>>>;

internal sealed class GetResourcesByTypeQueryHandler
    : IRequestHandler<GetResourcesByTypeQuery, ErrorOr<List<AppointmentResourceDto>>>
{
    private readonly Lorrenix.Domain.Appointments.IAppointmentResourceRepository _resources;

    public GetResourcesByTypeQueryHandler(Lorrenix.Domain.Appointments.IAppointmentResourceRepository resources) =>
        _resources = resources;

    public async ValueTask<ErrorOr<List<AppointmentResourceDto>>> Handle(
        GetResourcesByTypeQuery query, CancellationToken cancellationToken)
    {
        var list = await _resources.GetByTypeAsync(query.Type, cancellationToken);
        // The list converts implicitly to a successful ErrorOr, so an empty result is a success
        // and never an error.
        return list.Select(AppointmentMapper.ToResourceDto).ToList();
    }
}
