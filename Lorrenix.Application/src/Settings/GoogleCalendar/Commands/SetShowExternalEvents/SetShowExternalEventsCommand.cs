/*
 * Carries the new on/off value for showing external events.
 */
using ErrorOr;

using Synaptrix;

namespace Lorrenix.Application.Settings.GoogleCalendar.Commands.SetShowExternalEvents;

public sealed record SetShowExternalEventsCommand(bool Enabled) : IRequest<ErrorOr<Success>>;
