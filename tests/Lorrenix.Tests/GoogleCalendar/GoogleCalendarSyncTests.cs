/*
 * Tests Google Calendar sync against the OAuth and calendar endpoints of the StandInServer
 * fixture, over real on-disk persistence in a temp directory. InitializeAsync wires up
 * persistence, the Google Calendar port and its generated handlers. It then switches to a new
 * company, licenses the Appointments module and enables both Appointments and GoogleCalendarSync.
 * Each test first runs the device-flow connect. It then creates or deletes appointments through
 * ISender and polls the mapping repository, because the event push runs in the background. A
 * finished push is checked by reading the event back from the calendar endpoint with the stored
 * access token.
 */
using System.Net.Http.Headers;
using System.Text.Json.Nodes;
using Lorrenix.Application.Appointments;
using Lorrenix.Application.Appointments.Commands.CreateAppointment;
using Lorrenix.Application.Appointments.Commands.DeleteAppointment;
using Lorrenix.Application.Modules;
using Lorrenix.Application.Privacy;
using Lorrenix.Application.Settings.GoogleCalendar;
using Lorrenix.Application.Settings.GoogleCalendar.Commands.ConnectGoogleCalendar;
using Lorrenix.Application.Settings.GoogleCalendar.Commands.PollGoogleCalendarAuth;
using Lorrenix.Application.Settings.GoogleCalendar.Commands.SelectGoogleCalendar;
using Lorrenix.Application.Settings.GoogleCalendar.Queries.ListGoogleCalendars;
using Lorrenix.Domain.Appointments;
using Lorrenix.Domain.Appointments.GoogleCalendar;
using Lorrenix.Domain.Companies;
using Lorrenix.Domain.Modules;
using Lorrenix.Infrastructure.Persistence;
using Lorrenix.Infrastructure.Persistence.Companies;
using Lorrenix.Infrastructure.Persistence.Context;
using Lorrenix.Infrastructure.Port.GoogleCalendar;
using Lorrenix.Tests.StandIn;
using Microsoft.Extensions.DependencyInjection;
using Synaptrix;

namespace Lorrenix.Tests.GoogleCalendar;

[Collection(StandInCollection.Name)]
public class GoogleCalendarSyncTests(StandInServer standIn) : IAsyncLifetime
{
    /// <summary>
    /// A calendar id that the server knows and lists with the summary Studio. The failing-push test
    /// uses an id the server does not know.
    /// </summary>
    private const string Studio = "studio@group.calendar.google.com";
    private readonly string _dir = Directory.CreateTempSubdirectory("lorrenix-gcal-").FullName;
    private ServiceProvider _sp = null!;

    public async Task InitializeAsync()
    {
        var services = new ServiceCollection()
            .AddLogging()
            .AddSingleton<IAuditService, NullAuditService>()
            .AddSingleton<IConsentService, NullConsentService>()
            .AddTransient<IAppointmentDurationResolver, AppointmentDurationResolver>();
        services.AddLorrenixPersistence(Path.Combine(_dir, "master.blite"),
            id => new LorrenixDbContext(Path.Combine(_dir, id.Value + ".blite")));
        // Points both the OAuth base URL and the Calendar base URL at prefixes of the shared
        // server.
        services.AddGoogleCalendarPort(o =>
        {
            o.ClientId = "lorrenix-test";
            o.ClientSecret = "secret";
            o.OAuthBaseUrl = standIn.BaseUrl + "/google-oauth";
            o.CalendarBaseUrl = standIn.BaseUrl + "/google-calendar";
        });
        Lorrenix.Infrastructure.Port.GoogleCalendar.Generated.SynaptrixGeneratedRegistrations.AddSynaptrixHandlers(services);
        _sp = services.BuildServiceProvider();

        await _sp.GetRequiredService<ICompanyContextManager>().SwitchToAsync(CompanyId.New());
        var modules = _sp.GetRequiredService<IModuleRegistry>();
        // Appointments is licensed and enabled before GoogleCalendarSync is enabled, and setup
        // fails if either enable call returns an error.
        modules.SetLicensedModules([nameof(LorrenixModule.Appointments)]);
        Assert.False((await modules.SetEnabledAsync(LorrenixModule.Appointments, true)).IsError);
        Assert.False((await modules.SetEnabledAsync(LorrenixModule.GoogleCalendarSync, true)).IsError);
    }

    public async Task DisposeAsync()
    {
        await _sp.DisposeAsync();
        try { Directory.Delete(_dir, recursive: true); } catch (IOException) { }
    }

    private ISender Sender() => _sp.GetRequiredService<ISender>();

    /// <summary>The device flow as the connect dialog runs it: the stand-in approves on the second poll.</summary>
    private async Task ConnectAsync()
    {
        // Connect returns a device code. The server answers the first poll as pending and the
        // second as authorized, so the two asserts must stay in this order.
        var code = (await Sender().Send(new ConnectGoogleCalendarCommand())).Value;
        Assert.True((await Sender().Send(new PollGoogleCalendarAuthCommand(code.DeviceCode))).Value.IsPending);
        Assert.True((await Sender().Send(new PollGoogleCalendarAuthCommand(code.DeviceCode))).Value.IsAuthorized);
    }

    private async Task<Guid> CreateAppointmentAsync(string calendarId)
    {
        // The target calendar is selected before the appointment is created, so the push for the
        // new appointment goes to that calendar.
        Assert.False((await Sender().Send(new SelectGoogleCalendarCommand(calendarId, "Studio"))).IsError);
        // A one-hour slot starting at 9:00 at UTC+2. The returned value is the id of the new
        // appointment.
        var start = new DateTimeOffset(2025, 6, 3, 9, 0, 0, TimeSpan.FromHours(2));
        return (await Sender().Send(new CreateAppointmentCommand("Mario Rossi", null, null, null, null, start, start.AddHours(1),
            "Prima visita", null, []))).Value;
    }

    /// <summary>The mapping once the background push has finished with it (it leaves Pending or Synced).</summary>
    private async Task<GoogleCalendarEventMapping> MappingAsync(Guid appointmentId)
    {
        var repo = _sp.GetRequiredService<IGoogleCalendarEventMappingRepository>();
        // Polls every 100 ms for up to 300 tries, about 30 seconds, and returns the first mapping
        // found in any status. If no mapping appears, TimeoutException is thrown.
        for (var i = 0; i < 300; i++)
        {
            if (await repo.GetByAppointmentIdAsync(new AppointmentId(appointmentId)) is { } mapping) return mapping;
            await Task.Delay(100);
        }
        throw new TimeoutException("No mapping was written for the appointment.");
    }

    [Fact]
    public async Task Connecting_through_the_device_flow_stores_the_tokens_and_lists_the_calendars()
    {
        await ConnectAsync();

        var settings = await _sp.GetRequiredService<IGoogleCalendarSettingsStore>().GetAsync();
        // After authorization, the settings hold an access token and a non-empty refresh token.
        Assert.True(settings.IsConnected);
        Assert.StartsWith("ya29.", settings.AccessToken);
        Assert.False(string.IsNullOrEmpty(settings.RefreshToken));
        var calendars = (await Sender().Send(new ListGoogleCalendarsQuery())).Value;
        // The list must include a primary calendar and the Studio calendar with its summary.
        Assert.Contains(calendars, c => c.IsPrimary);
        Assert.Contains(calendars, c => c.Id == Studio && c.Summary == "Studio");
    }

    [Fact]
    public async Task Creating_an_appointment_pushes_an_event_the_calendar_then_holds()
    {
        await ConnectAsync();

        var id = await CreateAppointmentAsync(Studio);

        var mapping = await MappingAsync(id);
        // A successful push leaves the mapping Synced, with the event id that is used below.
        Assert.Equal(GCalSyncStatus.Synced, mapping.SyncStatus);
        using var http = new HttpClient();
        http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer",
            (await _sp.GetRequiredService<IGoogleCalendarSettingsStore>().GetAsync()).AccessToken);
        // Fetches the event straight from the calendar endpoint with the stored token. The
        // calendar id is URL-escaped because it contains an @ sign.
        var held = JsonNode.Parse(await http.GetStringAsync(
            $"{standIn.BaseUrl}/google-calendar/calendars/{Uri.EscapeDataString(Studio)}/events/{mapping.GCalEventId}"))!;
        Assert.Equal("Mario Rossi", (string?)held["summary"]);
        // The appointment id is written to the event's private extended property lorrenixId.
        Assert.Equal(id.ToString(), (string?)held["extendedProperties"]?["private"]?["lorrenixId"]);
    }

    [Fact]
    public async Task A_failed_push_leaves_the_mapping_pending_for_the_retry_host()
    {
        await ConnectAsync();

        // The server does not know this calendar id, so the push fails.
        var id = await CreateAppointmentAsync("sconosciuto@group.calendar.google.com");

        var mapping = await MappingAsync(id);
        // The failed push stays PendingSync with an empty event id and a message containing 404,
        // and GetPendingAsync returns it.
        Assert.Equal(GCalSyncStatus.PendingSync, mapping.SyncStatus);
        Assert.Equal(string.Empty, mapping.GCalEventId);
        Assert.Contains("404", mapping.ErrorMessage);
        var pending = await _sp.GetRequiredService<IGoogleCalendarEventMappingRepository>().GetPendingAsync();
        Assert.Contains(pending, m => m.AppointmentId.Value == id);
    }

    [Fact]
    public async Task Deleting_an_appointment_removes_its_event_from_the_calendar()
    {
        await ConnectAsync();
        var id = await CreateAppointmentAsync(Studio);
        var eventId = (await MappingAsync(id)).GCalEventId;

        Assert.False((await Sender().Send(new DeleteAppointmentCommand(id))).IsError);

        var repo = _sp.GetRequiredService<IGoogleCalendarEventMappingRepository>();
        // Waits up to 300 tries of 100 ms for the mapping to disappear. The loop ends quietly even
        // if the mapping never disappears, and the status check below decides the result.
        for (var i = 0; i < 300 && await repo.GetByAppointmentIdAsync(new AppointmentId(id)) is not null; i++)
            await Task.Delay(100);
        using var http = new HttpClient();
        http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer",
            (await _sp.GetRequiredService<IGoogleCalendarSettingsStore>().GetAsync()).AccessToken);
        var held = await http.GetAsync($"{standIn.BaseUrl}/google-calendar/calendars/{Uri.EscapeDataString(Studio)}/events/{eventId}");
        // For the deleted event the server answers 410 Gone, which is what shows the delete
        // reached the calendar.
        Assert.Equal(System.Net.HttpStatusCode.Gone, held.StatusCode);
    }
}
