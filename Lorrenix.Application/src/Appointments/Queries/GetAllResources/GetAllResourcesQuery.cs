/*
 * Lists appointment resources as DTOs, reading every stored resource or only the active ones
 * depending on the query flag, then mapping each through AppointmentMapper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ErrorOr;
using Lorrenix.Application.Appointments.DTOs;
using Lorrenix.Domain.Appointments;
using Synaptrix;

namespace Lorrenix.Application.Appointments.Queries.GetAllResources;

public sealed record GetAllResourcesQuery(bool IncludeArchived = false) : IRequest<ErrorOr<List<AppointmentResourceDto>>>;

internal sealed class GetAllResourcesQueryHandler(
    IAppointmentResourceRepository resources) : IRequestHandler<GetAllResourcesQuery, ErrorOr<List<AppointmentResourceDto>>>
{
    public async ValueTask<ErrorOr<List<AppointmentResourceDto>>> Handle(GetAllResourcesQuery query, CancellationToken cancellationToken)
    {
        // IncludeArchived defaults to false, so a bare query reads only the active set.
        List<AppointmentResource> entities = query.IncludeArchived
            ? await resources.GetAllAsync(cancellationToken)
            : await resources.GetAllActiveAsync(cancellationToken);
        // An empty repository result gives an empty list, which is still a success.
        return entities.Select(AppointmentMapper.ToResourceDto).ToList();
    }
}
