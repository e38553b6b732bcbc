using ErrorOr;

using Synaptrix;

namespace Lorrenix.Application.Settings.GoogleCalendar.Commands.DisconnectGoogleCalendar;

/// <summary>
/// Resets the stored Google Calendar connection state.
/// </summary>
public sealed record DisconnectGoogleCalendarCommand() : IRequest<ErrorOr<Success>>;
