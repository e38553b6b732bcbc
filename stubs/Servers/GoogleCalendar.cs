// Stands in for the Google Calendar API v3 (https://www.googleapis.com/calendar/v3) for one Google
// account: calendar list and event create / read / update / patch / delete / list, kept in memory.
// Events are stored as sent (extendedProperties included, e.g. private.lorrenixId); list filters
// by timeMin/timeMax, privateExtendedProperty and q. Needs an access token from the GoogleOAuth
// stand-in. Prefix /google-calendar (= .../calendar/v3).
using System.Globalization;
using System.Security.Cryptography;
using System.Text.Json.Nodes;

namespace Lorrenix.Stubs.Servers;

/// <summary>
/// All events live in static memory that every valid access token shares, with one fixed pair of
/// calendars, so nothing is kept per account and nothing survives a restart; the real API keeps
/// calendars and events per account.
/// </summary>
internal static class GoogleCalendar
{
    private const string PrimaryId = "utente@example.com";
    private static readonly object Gate = new();
    private static readonly (string Id, string Summary, bool Primary)[] Calendars =
    [
        (PrimaryId, PrimaryId, true),
        ("studio@group.calendar.google.com", "Studio", false)
    ];
    private static readonly Dictionary<string, Dictionary<string, JsonObject>> Events =
        Calendars.ToDictionary(c => c.Id, _ => new Dictionary<string, JsonObject>());
    private static readonly HashSet<string> Deleted = [];

    public static void MapGoogleCalendar(this WebApplication app)
    {
        var g = app.MapGroup("/google-calendar");
        g.AddEndpointFilter(async (ctx, next) =>
            GoogleOAuth.IsValid(Shared.Bearer(ctx.HttpContext.Request))
                ? await next(ctx)
                : Error(401, "authError", "Request had invalid authentication credentials."));

        g.MapGet("/users/me/calendarList", () => Results.Json(new
        {
            kind = "calendar#calendarList",
            items = Calendars.Select(c => c.Primary
                ? (object)new { kind = "calendar#calendarListEntry", id = c.Id, summary = c.Summary, timeZone = "Europe/Rome", accessRole = "owner", primary = true }
                : new { kind = "calendar#calendarListEntry", id = c.Id, summary = c.Summary, timeZone = "Europe/Rome", accessRole = "owner" })
        }));

        // All matching events come back in one response sorted by start, while the real API pages
        // its results and, without orderBy, uses an unspecified order. Only one
        // privateExtendedProperty constraint is read, whereas the real API takes the parameter
        // repeatedly and requires all of them to match.
        g.MapGet("/calendars/{calendarId}/events", (string calendarId, string? timeMin, string? timeMax,
            string? privateExtendedProperty, string? q) =>
        {
            if (Calendar(calendarId) is not { } events) return Error(404, "notFound", "Not Found");
            // Any string DateTimeOffset can parse is accepted, and one without an offset is taken
            // as UTC; the real API requires an RFC 3339 timestamp with an offset.
            DateTimeOffset? min = timeMin is null ? null : ParseTime(timeMin);
            DateTimeOffset? max = timeMax is null ? null : ParseTime(timeMax);
            if ((timeMin is not null && min is null) || (timeMax is not null && max is null))
                return Error(400, "badRequest", "Bad Request");
            string[]? prop = privateExtendedProperty?.Split('=', 2);
            lock (Gate)
            {
                // q is matched as one case-insensitive substring of summary, description and
                // location joined by spaces, while the real service also searches attendee and
                // organizer fields.
                var items = events.Values
                    .Where(e => min is null || End(e) > min)
                    .Where(e => max is null || Start(e) < max)
                    .Where(e => prop is not { Length: 2 }
                                || e["extendedProperties"]?["private"]?[prop[0]]?.GetValue<string>() == prop[1])
                    .Where(e => q is null
                                || ($"{e["summary"]} {e["description"]} {e["location"]}").Contains(q, StringComparison.OrdinalIgnoreCase))
                    .OrderBy(Start)
                    .Select(e => e.DeepClone())
                    .ToList();
                return Results.Json(new JsonObject
                {
                    ["kind"] = "calendar#events",
                    ["summary"] = Calendars.First(c => c.Id == Resolve(calendarId)).Summary,
                    ["timeZone"] = "Europe/Rome",
                    ["items"] = new JsonArray(items.ToArray())
                });
            }
        });

        g.MapPost("/calendars/{calendarId}/events", (string calendarId, JsonObject body) =>
        {
            if (Calendar(calendarId) is not { } events) return Error(404, "notFound", "Not Found");
            if (Invalid(body) is { } bad) return bad;
            var id = Convert.ToHexString(RandomNumberGenerator.GetBytes(13)).ToLowerInvariant();
            var now = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ", CultureInfo.InvariantCulture);
            body["kind"] = "calendar#event";
            body["id"] = id;
            body["status"] = "confirmed";
            body["created"] = now;
            body["updated"] = now;
            body["etag"] = $"\"{DateTime.UtcNow.Ticks}\"";
            body["htmlLink"] = $"https://calendar.example/event?eid={id}";
            lock (Gate) events[id] = body;
            return Results.Json(body);
        });

        g.MapGet("/calendars/{calendarId}/events/{eventId}", (string calendarId, string eventId) =>
        {
            lock (Gate)
                return Calendar(calendarId) is { } events && events.TryGetValue(eventId, out var e)
                    ? Results.Json(e)
                    : Missing(eventId);
        });

        g.MapPut("/calendars/{calendarId}/events/{eventId}", (string calendarId, string eventId, JsonObject body) =>
            Change(calendarId, eventId, body, replace: true));
        g.MapPatch("/calendars/{calendarId}/events/{eventId}", (string calendarId, string eventId, JsonObject body) =>
            Change(calendarId, eventId, body, replace: false));

        g.MapDelete("/calendars/{calendarId}/events/{eventId}", (string calendarId, string eventId) =>
        {
            lock (Gate)
            {
                if (Calendar(calendarId) is not { } events || !events.Remove(eventId)) return Missing(eventId);
                Deleted.Add(eventId);
                return Results.NoContent();
            }
        });
    }

    private static IResult Change(string calendarId, string eventId, JsonObject body, bool replace)
    {
        lock (Gate)
        {
            if (Calendar(calendarId) is not { } events || !events.TryGetValue(eventId, out var old)) return Missing(eventId);
            var updated = replace ? body : (JsonObject)old.DeepClone();
            if (!replace)
                foreach (var (key, value) in body.ToList())
                    updated[key] = value?.DeepClone();
            if (Invalid(updated) is { } bad) return bad;
            foreach (var key in new[] { "kind", "id", "status", "created", "htmlLink" })
                updated[key] = old[key]?.DeepClone();
            updated["updated"] = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ", CultureInfo.InvariantCulture);
            updated["etag"] = $"\"{DateTime.UtcNow.Ticks}\"";
            events[eventId] = updated;
            return Results.Json(updated);
        }
    }

    private static string Resolve(string calendarId) => calendarId == "primary" ? PrimaryId : calendarId;

    private static Dictionary<string, JsonObject>? Calendar(string calendarId) =>
        Events.GetValueOrDefault(Resolve(calendarId));

    private static IResult Missing(string eventId) =>
        Deleted.Contains(eventId) ? Error(410, "deleted", "Resource has been deleted") : Error(404, "notFound", "Not Found");

    /// <summary>Start and end must each hold dateTime or date, and the end may not precede the start.</summary>
    private static IResult? Invalid(JsonObject e)
    {
        if (When(e["start"]) is not { } start || When(e["end"]) is not { } end)
            return Error(400, "required", "Missing start or end time.");
        return end < start ? Error(400, "timeRangeEmpty", "The specified time range is empty.") : null;
    }

    private static DateTimeOffset Start(JsonObject e) => When(e["start"]) ?? DateTimeOffset.MinValue;
    private static DateTimeOffset End(JsonObject e) => When(e["end"]) ?? DateTimeOffset.MinValue;

    private static DateTimeOffset? When(JsonNode? node)
    {
        if (node is not JsonObject o) return null;
        if (o["dateTime"]?.GetValue<string>() is { } dt) return ParseTime(dt);
        return o["date"]?.GetValue<string>() is { } d
               && DateTime.TryParseExact(d, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var day)
            ? new DateTimeOffset(day, TimeSpan.Zero)
            : null;
    }

    private static DateTimeOffset? ParseTime(string s) =>
        DateTimeOffset.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out var t) ? t : null;

    private static IResult Error(int code, string reason, string message) => Results.Json(new
    {
        error = new { code, message, errors = new[] { new { domain = "global", reason, message } } }
    }, statusCode: code);
}
