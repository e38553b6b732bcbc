/*
 * Request for a From/To time range whose handler answers with a read-only list of GCalEventDto or
 * errors.
 */
using ErrorOr;
using Lorrenix.Domain.Appointments.GoogleCalendar;
using Synaptrix;

namespace Lorrenix.Application.Appointments.Queries.GetExternalGoogleCalendarEvents;

public sealed record GetExternalGoogleCalendarEventsQuery(
    DateTimeOffset From,
    DateTimeOffset To) : IRequest<ErrorOr<IReadOnlyList<GCalEventDto>>>;
