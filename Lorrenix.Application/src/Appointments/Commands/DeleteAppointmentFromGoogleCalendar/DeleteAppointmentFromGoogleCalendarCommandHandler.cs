/*
 * Removes the calendar event linked to an appointment and clears the local event mapping. Every
 * path returns Success, so callers never see a failure from this step. Nothing happens when the
 * sync module is disabled, the calendar is not connected, or no calendar id is set. A missing
 * mapping, or one without an event id, is simply deleted. If getting tokens or deleting the remote
 * event fails, the mapping is kept and marked pending with the error description.
 */
using Lorrenix.Application.Modules;
using Lorrenix.Application.Settings.GoogleCalendar;
using Lorrenix.Domain.Appointments;
using Lorrenix.Domain.Appointments.GoogleCalendar;
using Lorrenix.Domain.Modules;
using ErrorOr;
using Synaptrix;

namespace Lorrenix.Application.Appointments.Commands.DeleteAppointmentFromGoogleCalendar;

internal sealed class DeleteAppointmentFromGoogleCalendarCommandHandler
    : IRequestHandler<DeleteAppointmentFromGoogleCalendarCommand, ErrorOr<Success>>
{
    private readonly IModuleRegistry _modules;
    private readonly IGoogleCalendarSettingsStore _settings;
    private readonly IGoogleCalendarEventMappingRepository _mappings;
    private readonly ITokenRefreshService _tokens;
    private readonly IGoogleCalendarClient _client;

    public DeleteAppointmentFromGoogleCalendarCommandHandler(
        IModuleRegistry modules,
        IGoogleCalendarSettingsStore settings,
        IGoogleCalendarEventMappingRepository mappings,
        ITokenRefreshService tokens,
        IGoogleCalendarClient client)
    {
        _modules = modules;
        _settings = settings;
        _mappings = mappings;
        _tokens = tokens;
        _client = client;
    }

    public async ValueTask<ErrorOr<Success>> Handle(
        DeleteAppointmentFromGoogleCalendarCommand request,
        CancellationToken cancellationToken)
    {
        if (!_modules.IsEnabled(LorrenixModule.GoogleCalendarSync))
            return Result.Success;

        var settings = await _settings.GetAsync(cancellationToken);
        if (!settings.IsConnected || string.IsNullOrWhiteSpace(settings.CalendarId))
            return Result.Success;

        var appointmentId = new AppointmentId(request.AppointmentId);
        var mapping = await _mappings.GetByAppointmentIdAsync(appointmentId, cancellationToken);
        // With no remote event id there is nothing to delete remotely, so only the local mapping
        // row is removed.
        if (mapping is null || string.IsNullOrEmpty(mapping.GCalEventId))
        {
            await _mappings.DeleteByAppointmentIdAsync(appointmentId, cancellationToken);
            return Result.Success;
        }

        var tokens = await _tokens.GetValidTokensAsync(cancellationToken);
        if (tokens.IsError)
        {
            // The failure is stored on the mapping rather than returned, so the request still ends
            // in Success.
            mapping.MarkPending(tokens.FirstError.Description);
            await _mappings.UpsertAsync(mapping, cancellationToken);
            return Result.Success;
        }

        var deleted = await _client.DeleteEventAsync(tokens.Value, settings.CalendarId, mapping.GCalEventId, cancellationToken);
        if (deleted.IsError)
        {
            mapping.MarkPending(deleted.FirstError.Description);
            await _mappings.UpsertAsync(mapping, cancellationToken);
            return Result.Success;
        }

        // The mapping is removed only after the remote delete succeeds, so any failure earlier
        // leaves a record of the event id.
        await _mappings.DeleteByAppointmentIdAsync(appointmentId, cancellationToken);
        return Result.Success;
    }
}
