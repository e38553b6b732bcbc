/*
 * Immutable record of one appointment time change: previous and new start and end, operator name,
 * optional reason.
 */
using System;

namespace Lorrenix.Application.Appointments.DTOs;

public sealed record AppointmentHistoryEntryDto(
    DateTimeOffset ChangedAt,
    DateTimeOffset PreviousStart,
    DateTimeOffset PreviousEnd,
    DateTimeOffset NewStart,
    DateTimeOffset NewEnd,
    string ChangedByOperatorName,
    string? Reason);
