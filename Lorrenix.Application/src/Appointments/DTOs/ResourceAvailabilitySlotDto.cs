/*
 * One weekly availability window: a weekday, with its start and end held as strings.
 */
using System;
using Lorrenix.Domain.Appointments;

namespace Lorrenix.Application.Appointments.DTOs;

public sealed record ResourceAvailabilitySlotDto(DayOfWeek Day, string From, string To);
