/*
 * Module settings: the appointment label, default duration in minutes, and default planner
 * grouping.
 */
using Lorrenix.Domain.Appointments;

namespace Lorrenix.Application.Appointments.DTOs;

public sealed record AppointmentsModuleSettingsDto(
    string AppointmentLabel,
    int DefaultDurationMinutes,
    PlannerGroupingMode DefaultPlannerGroupingMode);
