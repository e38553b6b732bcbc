/*
 * Immutable snapshot of a bookable resource, with its type, archive state and optional linked
 * operator.
 */
using System;
using System.Collections.Generic;
using Lorrenix.Domain.Appointments;

namespace Lorrenix.Application.Appointments.DTOs;

/// <summary>
/// Availability defaults to null when the caller does not pass it.
/// </summary>
public sealed record AppointmentResourceDto(
    Guid Id,
    string Name,
    ResourceType Type,
    int? DefaultDurationMinutes,
    bool IsArchived,
    Guid? LinkedOperatorId,
    string? LinkedOperatorName,
    IReadOnlyList<ResourceAvailabilitySlotDto>? Availability = null);
