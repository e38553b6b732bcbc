/*
 * Builds the planner view for the seven dates starting at WeekStart. It reads the grouping mode
 * from module settings, loads that week's appointments and the active resources, and maps every
 * appointment to a DTO. It then splits those DTOs into lanes according to the mode.
 */
using ErrorOr;
using Lorrenix.Application.Appointments.DTOs;
using Synaptrix;

namespace Lorrenix.Application.Appointments.Queries.GetWeeklyPlanner;

public sealed record GetWeeklyPlannerQuery(DateOnly WeekStart) : IRequest<ErrorOr<WeeklyPlannerDto>>;

internal sealed class GetWeeklyPlannerQueryHandler : IRequestHandler<GetWeeklyPlannerQuery, ErrorOr<WeeklyPlannerDto>>
{
    private readonly Lorrenix.Domain.Appointments.IAppointmentRepository _appointments;
    private readonly Lorrenix.Domain.Appointments.IAppointmentResourceRepository _resources;
    private readonly IAppointmentsModuleSettingsStore _settings;

    public GetWeeklyPlannerQueryHandler(
        Lorrenix.Domain.Appointments.IAppointmentRepository appointments,
        Lorrenix.Domain.Appointments.IAppointmentResourceRepository resources,
        IAppointmentsModuleSettingsStore settings)
    {
        _appointments = appointments;
        _resources = resources;
        _settings = settings;
    }

    public async ValueTask<ErrorOr<WeeklyPlannerDto>> Handle(GetWeeklyPlannerQuery query, CancellationToken cancellationToken)
    {
        // weekEnd is six days after WeekStart, which gives seven dates when both ends are counted.
        var weekEnd = query.WeekStart.AddDays(6);

        var settings = await _settings.GetAsync(cancellationToken);
        var groupingMode = settings.DefaultPlannerGroupingMode;

        var appointments = await _appointments.GetForWeekAsync(query.WeekStart, weekEnd, cancellationToken);
        var allResources = await _resources.GetAllActiveAsync(cancellationToken);

        var allDtos = appointments.Select(a => AppointmentMapper.ToDto(a, allResources)).ToList();

        // Equipment, Space and ServiceProvider each get one lane per active resource of that type.
        // Any other mode gives a single lane with null name, id and type that holds every
        // appointment.
        List<PlannerLaneDto> lanes = groupingMode switch
        {
            Lorrenix.Domain.Appointments.PlannerGroupingMode.Equipment =>
                BuildResourceLanes(allDtos,
                    allResources.Where(r => r.Type == Lorrenix.Domain.Appointments.ResourceType.Equipment).ToList()),
            Lorrenix.Domain.Appointments.PlannerGroupingMode.Space =>
                BuildResourceLanes(allDtos,
                    allResources.Where(r => r.Type == Lorrenix.Domain.Appointments.ResourceType.Space).ToList()),
            Lorrenix.Domain.Appointments.PlannerGroupingMode.ServiceProvider =>
                BuildResourceLanes(allDtos,
                    allResources.Where(r => r.Type == Lorrenix.Domain.Appointments.ResourceType.ServiceProvider).ToList()),
            _ => new() { new PlannerLaneDto(null, null, null, allDtos) }
        };

        return new WeeklyPlannerDto(query.WeekStart, weekEnd, groupingMode, lanes);
    }

    private static List<PlannerLaneDto> BuildResourceLanes(
        List<AppointmentDto> allAppointments,
        List<Lorrenix.Domain.Appointments.AppointmentResource> resources)
    {
        var lanes = new List<PlannerLaneDto>();

        foreach (var resource in resources)
        {
            // An appointment booked on several resources of the chosen type appears in each of
            // their lanes. A resource with no appointments still gets an empty lane.
            var matches = allAppointments
                .Where(a => a.Resources.Any(r => r.Id == resource.Id.Value))
                .ToList();
            lanes.Add(new PlannerLaneDto(resource.Name, resource.Id.Value, resource.Type, matches));
        }

        // Appointments whose resources all fall outside the lane set go to the catch-all lane.
        // This covers appointments with no resources, appointments with only other resource types,
        // and the placeholders that ToDto makes for unknown ids.
        var assignedIds = resources.Select(r => r.Id.Value).ToHashSet();
        var unassigned = allAppointments
            .Where(a => !a.Resources.Any(r => assignedIds.Contains(r.Id)))
            .ToList();
        // The "Senza risorsa" lane is added only when at least one appointment is left over, and
        // always as the last lane.
        if (unassigned.Count > 0)
            lanes.Add(new PlannerLaneDto("Senza risorsa", null, null, unassigned));

        return lanes;
    }
}
