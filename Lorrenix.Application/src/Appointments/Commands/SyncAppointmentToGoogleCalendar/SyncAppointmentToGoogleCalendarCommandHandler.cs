/*
 * Pushes one appointment to Google Calendar and records the outcome in a per-appointment event
 * mapping. The handler first checks the module switch and the stored connection settings, then
 * loads the appointment and its existing mapping and obtains valid tokens. It creates a remote
 * event when there is no mapping or the mapping's event id is empty, and otherwise updates the
 * known event. Token, create and update failures are not returned: each is written to the mapping
 * as pending with its error text, so every return of the handler is Success.
 */
using ErrorOr;

using Lorrenix.Application.Modules;
using Lorrenix.Application.Settings.GoogleCalendar;
using Lorrenix.Domain.Appointments;
using Lorrenix.Domain.Appointments.GoogleCalendar;
using Lorrenix.Domain.Modules;

using Synaptrix;

namespace Lorrenix.Application.Appointments.Commands.SyncAppointmentToGoogleCalendar;

internal sealed class SyncAppointmentToGoogleCalendarCommandHandler(
    IModuleRegistry modules,
    IGoogleCalendarSettingsStore settings,
    IAppointmentRepository appointments,
    IGoogleCalendarEventMappingRepository mappings,
    ITokenRefreshService tokens,
    IGoogleCalendarClient client)
    : IRequestHandler<SyncAppointmentToGoogleCalendarCommand, ErrorOr<Success>>
{
    public async ValueTask<ErrorOr<Success>> Handle(
        SyncAppointmentToGoogleCalendarCommand request, CancellationToken cancellationToken)
    {
        // A disabled module is not an error; the request is simply treated as done.
        if (!modules.IsEnabled(LorrenixModule.GoogleCalendarSync))
            return Result.Success;

        Lorrenix.Application.Settings.GoogleCalendar.DTOs.GoogleCalendarSettingsDto snapshot =
            await settings.GetAsync(cancellationToken);

        // With no connection or a blank calendar id there is nowhere to write, so nothing is
        // attempted and no mapping is touched.
        if (!snapshot.IsConnected || string.IsNullOrWhiteSpace(snapshot.CalendarId))
            return Result.Success;

        AppointmentId appointmentId = new(request.AppointmentId);
        Appointment? appointment = await appointments.FindByIdAsync(appointmentId, cancellationToken);
        // An unknown appointment id is skipped rather than reported.
        if (appointment is null) return Result.Success;

        // The mapping is loaded before the token check so that a token failure can reuse an
        // existing mapping instead of creating a second one.
        GoogleCalendarEventMapping? existing = await mappings.GetByAppointmentIdAsync(appointmentId, cancellationToken);

        ErrorOr<GoogleCalendarTokens> tokensResult = await tokens.GetValidTokensAsync(cancellationToken);
        if (tokensResult.IsError)
        {
            // When there is no mapping yet, a placeholder with an empty event id is created, and
            // that empty id sends a later run into the create branch below. MarkPending then
            // records the token error on either the new mapping or the existing one.
            GoogleCalendarEventMapping pending = existing ?? GoogleCalendarEventMapping.Create(
                appointmentId, gcalEventId: string.Empty, GCalSyncStatus.PendingSync, lastSyncedAt: null, errorMessage: tokensResult.FirstError.Description);
            pending.MarkPending(tokensResult.FirstError.Description);
            await mappings.UpsertAsync(pending, cancellationToken);
            return Result.Success;
        }

        GoogleCalendarTokens tokens_ = tokensResult.Value;
        string calendarId = snapshot.CalendarId;
        // The appointment's Guid, as a string, is given to the client as the external id for both
        // create and update.
        string externalId = appointment.Id.Value.ToString();

        // An existing mapping with an empty event id is left by an earlier failed attempt, so it
        // still needs a create rather than an update.
        if (existing is null || string.IsNullOrEmpty(existing.GCalEventId))
        {
            ErrorOr<string> createResult = await client.CreateEventAsync(
                tokens_, calendarId, appointment, externalId, cancellationToken);

            if (createResult.IsError)
            {
                // This follows the same pattern as the token failure: an empty-id mapping is kept
                // or created so that the next sync retries the create.
                GoogleCalendarEventMapping pending = existing ?? GoogleCalendarEventMapping.Create(
                    appointmentId, gcalEventId: string.Empty, GCalSyncStatus.PendingSync, lastSyncedAt: null, errorMessage: createResult.FirstError.Description);
                pending.MarkPending(createResult.FirstError.Description);
                await mappings.UpsertAsync(pending, cancellationToken);
                return Result.Success;
            }

            // A new mapping is built already Synced with the returned event id. MarkSynced is
            // still called so that an existing empty-id mapping also receives that id.
            GoogleCalendarEventMapping resolved = existing ?? GoogleCalendarEventMapping.Create(
                appointmentId, createResult.Value, GCalSyncStatus.Synced, DateTimeOffset.UtcNow, null);
            resolved.MarkSynced(createResult.Value);
            await mappings.UpsertAsync(resolved, cancellationToken);
            return Result.Success;
        }

        ErrorOr<Updated> updateResult = await client.UpdateEventAsync(
            tokens_, calendarId, existing.GCalEventId, appointment, externalId, cancellationToken);

        if (updateResult.IsError)
        {
            // The event id is kept, so a retry goes straight back to the update path.
            existing.MarkPending(updateResult.FirstError.Description);
            await mappings.UpsertAsync(existing, cancellationToken);
            return Result.Success;
        }

        // After a successful update the mapping is marked synced again with the same event id.
        existing.MarkSynced(existing.GCalEventId);
        await mappings.UpsertAsync(existing, cancellationToken);
        return Result.Success;
    }
}
