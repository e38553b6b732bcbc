/*
 * A week of the planner: its date range, grouping mode and appointment lanes.
 */
using Lorrenix.Domain.Appointments;

namespace Lorrenix.Application.Appointments.DTOs;

public sealed record WeeklyPlannerDto(
    DateOnly WeekStart,
    DateOnly WeekEnd,
    PlannerGroupingMode GroupingMode,
    List<PlannerLaneDto> Lanes);
