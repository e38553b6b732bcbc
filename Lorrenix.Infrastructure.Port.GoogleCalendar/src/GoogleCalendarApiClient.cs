/*
 * Wraps the Google Calendar REST API: it lists the user's calendars, creates, updates and deletes
 * events built from an appointment, and lists the external events in a time range. Every call goes
 * through the private SendAsync, which attaches the bearer access token, sends an optional JSON
 * body and returns a status-coded Failure or exception message instead of throwing. Responses are
 * read as JsonObject nodes through the Str and When helpers, so missing fields become empty values
 * or skipped items rather than errors. The appointment id written into each pushed event is what
 * lets ListEventsAsync tell Lorrenix events from the user's own.
 */
using System.Globalization;
using System.Net;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text.Json.Nodes;
using ErrorOr;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Lorrenix.Domain.Appointments;
using Lorrenix.Domain.Appointments.GoogleCalendar;

namespace Lorrenix.Infrastructure.Port.GoogleCalendar;

/// <summary>
/// Google Calendar API v3 over REST. Each event pushed from Lorrenix keeps the appointment id in
/// extendedProperties.private, under LorrenixIdProperty.
/// </summary>
public sealed class GoogleCalendarApiClient : IGoogleCalendarClient
{
    private const string DefaultBaseUrl = "https://www.googleapis.com/calendar/v3";
    private const string LorrenixIdProperty = "lorrenixId";

    private readonly HttpClient _http;
    private readonly IOptions<GoogleOAuthOptions> _opts;
    private readonly ILogger<GoogleCalendarApiClient> _logger;

    public GoogleCalendarApiClient(
        HttpClient http,
        IOptions<GoogleOAuthOptions> opts,
        ILogger<GoogleCalendarApiClient> logger)
    {
        _http   = http;
        _opts   = opts;
        _logger = logger;
    }

    /// <summary>
    /// A non-blank CalendarBaseUrl from the options replaces the default; the trailing slash is
    /// trimmed so appending "/calendars/..." never yields a double slash. The option is read on
    /// every call, not cached.
    /// </summary>
    private string BaseUrl =>
        (string.IsNullOrWhiteSpace(_opts.Value.CalendarBaseUrl) ? DefaultBaseUrl : _opts.Value.CalendarBaseUrl).TrimEnd('/');

    /// <summary>
    /// The calendar id is escaped because it can hold characters such as '@' or '#', which would
    /// otherwise break the path (an '@' becomes %40).
    /// </summary>
    private string EventsUrl(string calendarId) =>
        $"{BaseUrl}/calendars/{Uri.EscapeDataString(calendarId)}/events";

    public async Task<ErrorOr<IReadOnlyList<GCalCalendarInfo>>> ListCalendarsAsync(
        GoogleCalendarTokens tokens,
        CancellationToken cancellationToken = default)
    {
        var result = await SendAsync(tokens, HttpMethod.Get, $"{BaseUrl}/users/me/calendarList", null, cancellationToken);
        if (result.IsError) return result.Errors;

        var calendars = new List<GCalCalendarInfo>();
        // A missing or non-array "items" gives an empty list, not an error; entries that are not
        // objects are skipped.
        if (result.Value?["items"] is JsonArray items)
        {
            foreach (var item in items.OfType<JsonObject>())
            {
                // summaryOverride is used when present, then summary; a missing id or name becomes
                // an empty string and a missing "primary" counts as false.
                calendars.Add(new GCalCalendarInfo(
                    Str(item, "id") ?? string.Empty,
                    Str(item, "summaryOverride") ?? Str(item, "summary") ?? string.Empty,
                    item["primary"]?.GetValue<bool>() ?? false));
            }
        }
        return calendars;
    }

    public async Task<ErrorOr<string>> CreateEventAsync(
        GoogleCalendarTokens tokens,
        string calendarId,
        Appointment appointment,
        string lorrenixId,
        CancellationToken cancellationToken = default)
    {
        var result = await SendAsync(tokens, HttpMethod.Post, EventsUrl(calendarId),
            EventBody(appointment, lorrenixId), cancellationToken);
        if (result.IsError) return result.Errors;

        // An empty response body (null value) and an answer without an id both end up as a
        // Failure, so callers never receive an empty event id.
        var id = result.Value is null ? null : Str(result.Value, "id");
        return string.IsNullOrEmpty(id)
            ? Error.Failure("gcal.invalid_response", "Google Calendar non ha restituito l'id dell'evento.")
            : id;
    }

    public async Task<ErrorOr<Updated>> UpdateEventAsync(
        GoogleCalendarTokens tokens,
        string calendarId,
        string eventId,
        Appointment appointment,
        string lorrenixId,
        CancellationToken cancellationToken = default)
    {
        // The update sends the same body as creation, so the summary, description, times and
        // Lorrenix id are rewritten together.
        var result = await SendAsync(tokens, HttpMethod.Put, $"{EventsUrl(calendarId)}/{Uri.EscapeDataString(eventId)}",
            EventBody(appointment, lorrenixId), cancellationToken);
        if (result.IsError) return result.Errors;
        return Result.Updated;
    }

    public async Task<ErrorOr<Deleted>> DeleteEventAsync(
        GoogleCalendarTokens tokens,
        string calendarId,
        string eventId,
        CancellationToken cancellationToken = default)
    {
        // Deleting an event that Google no longer has still returns Deleted, so a repeated delete
        // does not become an error.
        var result = await SendAsync(tokens, HttpMethod.Delete, $"{EventsUrl(calendarId)}/{Uri.EscapeDataString(eventId)}",
            null, cancellationToken, alreadyGoneIsSuccess: true);
        if (result.IsError) return result.Errors;
        return Result.Deleted;
    }

    /// <summary>
    /// Events pushed from Lorrenix (those carrying the appointment id) are left out, so only
    /// external events are returned.
    /// </summary>
    public async Task<ErrorOr<IReadOnlyList<GCalEventDto>>> ListEventsAsync(
        GoogleCalendarTokens tokens,
        string calendarId,
        DateTimeOffset from,
        DateTimeOffset to,
        CancellationToken cancellationToken = default)
    {
        // Only one request is sent, with at most 2500 items. Both bounds are escaped because the
        // offset written by Rfc3339 contains '+' and ':', and a bare '+' in a query string reads
        // as a space; "+01:00" is sent as "%2B01%3A00".
        var url = $"{EventsUrl(calendarId)}?singleEvents=true&orderBy=startTime&maxResults=2500" +
                  $"&timeMin={Uri.EscapeDataString(Rfc3339(from))}&timeMax={Uri.EscapeDataString(Rfc3339(to))}";
        var result = await SendAsync(tokens, HttpMethod.Get, url, null, cancellationToken);
        if (result.IsError) return result.Errors;

        var events = new List<GCalEventDto>();
        if (result.Value?["items"] is JsonArray items)
        {
            foreach (var item in items.OfType<JsonObject>())
            {
                if (Str(item, "status") == "cancelled") continue;
                // Events without the private property give an empty id; because the next line
                // drops every non-empty id, each returned item carries an empty LorrenixId.
                var lorrenixId = item["extendedProperties"]?["private"]?[LorrenixIdProperty]?.GetValue<string>() ?? string.Empty;
                if (!string.IsNullOrEmpty(lorrenixId)) continue;
                // An event whose start or end cannot be read by When is dropped rather than
                // returned with a made-up time.
                if (When(item["start"]) is not { } start || When(item["end"]) is not { } end) continue;
                events.Add(new GCalEventDto(
                    Str(item, "id") ?? string.Empty,
                    Str(item, "summary") ?? string.Empty,
                    Str(item, "description") ?? string.Empty,
                    start,
                    end,
                    lorrenixId));
            }
        }
        return events;
    }

    /// <summary>
    /// Shared by create and update. The id goes under extendedProperties.private so ListEventsAsync
    /// can recognise and skip the event later; null Notes become an empty description.
    /// </summary>
    private static JsonObject EventBody(Appointment appointment, string lorrenixId) => new()
    {
        ["summary"] = appointment.Subject.DisplayName,
        ["description"] = appointment.Notes ?? string.Empty,
        ["start"] = new JsonObject { ["dateTime"] = Rfc3339(appointment.Start) },
        ["end"] = new JsonObject { ["dateTime"] = Rfc3339(appointment.End) },
        ["extendedProperties"] = new JsonObject
        {
            ["private"] = new JsonObject { [LorrenixIdProperty] = lorrenixId },
        },
    };

    /// <summary>
    /// One authorized call; any non-2xx answer becomes a Failure carrying the status code. With
    /// alreadyGoneIsSuccess, 404 and 410 count as done (the event is no longer there).
    /// </summary>
    private async Task<ErrorOr<JsonObject?>> SendAsync(
        GoogleCalendarTokens tokens,
        HttpMethod method,
        string url,
        JsonObject? body,
        CancellationToken cancellationToken,
        bool alreadyGoneIsSuccess = false)
    {
        try
        {
            using var request = new HttpRequestMessage(method, url);
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", tokens.AccessToken);
            if (body is not null)
                request.Content = JsonContent.Create(body);

            using var resp = await _http.SendAsync(request, cancellationToken);
            // The body is read before the status checks so that a rejected call can log what
            // Google answered.
            var text = await resp.Content.ReadAsStringAsync(cancellationToken);
            // This check comes before IsSuccessStatusCode, so with the flag set a 404 or 410
            // returns a null value instead of a Failure.
            if (alreadyGoneIsSuccess && resp.StatusCode is HttpStatusCode.NotFound or HttpStatusCode.Gone)
                return (JsonObject?)null;
            if (!resp.IsSuccessStatusCode)
            {
                _logger.LogWarning("Google Calendar {Method} {Url} fallita: {Status} {Body}", method, url, resp.StatusCode, text);
                return Error.Failure("gcal.request_failed",
                    $"Google Calendar ha rifiutato la richiesta ({(int)resp.StatusCode}).");
            }
            // An empty body, such as a 204 answer to a delete, gives null; JSON that is not an
            // object, such as an array, also gives null.
            return string.IsNullOrWhiteSpace(text) ? null : JsonNode.Parse(text) as JsonObject;
        }
        catch (Exception ex)
        {
            // Network errors, cancellation and unparsable JSON all land here and become the same
            // error code as a rejected request, carrying the exception message.
            _logger.LogError(ex, "Errore chiamata Google Calendar {Method} {Url}.", method, url);
            return Error.Failure("gcal.request_failed", ex.Message);
        }
    }

    /// <summary>
    /// Only string values are returned; a missing field, null, number or boolean gives null.
    /// </summary>
    private static string? Str(JsonObject o, string name) =>
        o[name] is JsonValue v && v.TryGetValue<string>(out var s) ? s : null;

    /// <summary>
    /// The "zzz" pattern writes the value's own offset, for example "+02:00", so the time is sent
    /// as given rather than converted to UTC.
    /// </summary>
    private static string Rfc3339(DateTimeOffset value) =>
        value.ToString("yyyy-MM-dd'T'HH:mm:sszzz", CultureInfo.InvariantCulture);

    /// <summary>
    /// Reads start/end: dateTime for timed events, date (a whole day, taken as UTC midnight) for
    /// all-day ones.
    /// </summary>
    private static DateTimeOffset? When(JsonNode? node)
    {
        if (node is not JsonObject o) return null;
        // AssumeUniversal only matters when the text has no offset; such a time is read as UTC.
        if (Str(o, "dateTime") is { } dt
            && DateTimeOffset.TryParse(dt, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out var t))
            return t;
        if (Str(o, "date") is { } d
            && DateTime.TryParseExact(d, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var day))
            return new DateTimeOffset(day, TimeSpan.Zero);
        return null;
    }
}
