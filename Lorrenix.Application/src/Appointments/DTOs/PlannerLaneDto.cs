/*
 * One planner row holding its appointments, optionally tied to a resource.
 */
using Lorrenix.Domain.Appointments;

namespace Lorrenix.Application.Appointments.DTOs;

public sealed record PlannerLaneDto(
    string LaneLabel,
    Guid? ResourceId,
    ResourceType? ResourceType,
    List<AppointmentDto> Appointments);
