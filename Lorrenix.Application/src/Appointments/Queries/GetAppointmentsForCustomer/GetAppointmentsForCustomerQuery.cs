/*
 * Fetches the appointments linked to a customer id and maps each one with the same active-resource
 * list.
 */
using System;
using ErrorOr;
using Lorrenix.Application.Appointments.DTOs;
using Lorrenix.Domain.Appointments;
using Synaptrix;

namespace Lorrenix.Application.Appointments.Queries.GetAppointmentsForCustomer;

/// <summary>
/// Every appointment linked to one CRM customer, mapped together with the
/// active resources.
/// </summary>
public sealed record GetAppointmentsForCustomerQuery(string LinkedCustomerId) : IRequest<ErrorOr<List<AppointmentDto>>>;

internal sealed class GetAppointmentsForCustomerQueryHandler(
    IAppointmentRepository appointments,
    IAppointmentResourceRepository resources) : IRequestHandler<GetAppointmentsForCustomerQuery, ErrorOr<List<AppointmentDto>>>
{
    public async ValueTask<ErrorOr<List<AppointmentDto>>> Handle(GetAppointmentsForCustomerQuery query, CancellationToken cancellationToken)
    {
        var items = await appointments.GetByCustomerAsync(query.LinkedCustomerId, cancellationToken);
        // Active resources are read once and shared by every mapping call rather than queried per
        // appointment.
        var allResources = await resources.GetAllActiveAsync(cancellationToken);
        // No matches give an empty list, which is still a success; an unknown customer id does not
        // become a not-found error.
        return items.Select(a => AppointmentMapper.ToDto(a, allResources)).ToList();
    }
}
