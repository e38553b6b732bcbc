// Stands in for the vendor server's support desk (same base address as the vendor server,
// LORRENIX_LICENSE_SERVER_URL): tickets, messages and notifications of the signed-in user, kept in
// memory. Paths are this stand-in's design (the client, SupportServerClient, is to be written to them).
using System.Text.Json;

namespace Lorrenix.Stubs.Servers;

internal static class VendorSupport
{
    private const int PageSize = 25;
    private static readonly string[] Categories = ["Bug", "FeatureRequest", "Support", "PublicInquiry"];
    private static readonly string[] Statuses = ["Open", "InProgress", "WaitingForCustomer", "Resolved", "Closed"];
    private static readonly object Gate = new();
    private static readonly List<Ticket> Tickets = [];
    private static readonly List<Notification> Notifications = [];

    private sealed class Ticket
    {
        public Guid Id = Guid.NewGuid();
        public string Owner = "", Subject = "", Category = "", Status = "Open";
        public DateTimeOffset CreatedAt = DateTimeOffset.UtcNow, UpdatedAt = DateTimeOffset.UtcNow;
        public List<object> Messages = [];
    }

    private sealed class Notification
    {
        public Guid Id = Guid.NewGuid();
        public Guid TicketId;
        public string Owner = "", Title = "", Body = "";
        public bool IsRead;
        public DateTimeOffset CreatedAt = DateTimeOffset.UtcNow;
    }

    public static void MapVendorSupport(this WebApplication app)
    {
        var api = VendorServer.ApiGroup(app).MapGroup("/support");

        api.MapPost("/tickets", (HttpContext ctx, JsonElement body) =>
        {
            var subject = body.Str("subject")?.Trim();
            var category = body.Str("category");
            var message = body.Str("message")?.Trim();
            if (string.IsNullOrEmpty(subject) || string.IsNullOrEmpty(message))
                return Results.BadRequest(new { error = "Oggetto e messaggio sono obbligatori." });
            if (!Categories.Contains(category))
                return Results.BadRequest(new { error = "Categoria non valida." });
            var t = new Ticket { Owner = VendorServer.User(ctx), Subject = subject, Category = category! };
            t.Messages.Add(Message(message, "Customer", t.Owner));
            lock (Gate) Tickets.Add(t);
            return Results.Json(new { id = t.Id, subject = t.Subject, status = t.Status, createdAt = t.CreatedAt },
                statusCode: StatusCodes.Status201Created);
        });

        api.MapGet("/tickets", (HttpContext ctx, int? page) =>
        {
            var p = Math.Max(1, page ?? 1);
            lock (Gate)
            {
                var mine = Tickets.Where(t => t.Owner == VendorServer.User(ctx)).OrderByDescending(t => t.UpdatedAt).ToList();
                return Results.Json(new
                {
                    items = mine.Skip((p - 1) * PageSize).Take(PageSize).Select(Summary).ToList(),
                    total = mine.Count, page = p, pageSize = PageSize
                });
            }
        });

        api.MapGet("/tickets/{id:guid}", (HttpContext ctx, Guid id) =>
        {
            lock (Gate)
            {
                if (Own(ctx, id) is not { } t) return Results.NotFound(new { error = "Ticket non trovato." });
                return Results.Json(new
                {
                    id = t.Id, subject = t.Subject, category = t.Category, status = t.Status,
                    createdAt = t.CreatedAt, updatedAt = t.UpdatedAt, messages = t.Messages
                });
            }
        });

        api.MapPost("/tickets/{id:guid}/messages", (HttpContext ctx, Guid id, JsonElement body) =>
        {
            var text = body.Str("body")?.Trim();
            if (string.IsNullOrEmpty(text)) return Results.BadRequest(new { error = "Il messaggio è vuoto." });
            lock (Gate)
            {
                if (Own(ctx, id) is not { } t) return Results.NotFound(new { error = "Ticket non trovato." });
                if (t.Status == "Closed") return Results.BadRequest(new { error = "Il ticket è chiuso." });
                t.Messages.Add(Message(text, "Customer", t.Owner));
                if (t.Status is "WaitingForCustomer" or "Resolved") t.Status = "Open";
                t.UpdatedAt = DateTimeOffset.UtcNow;
                return Results.NoContent();
            }
        });

        // Stand-in control: the support staff answers (body {body, status?}); the user gets a notification.
        api.MapPost("/tickets/{id:guid}/staff-reply", (HttpContext ctx, Guid id, JsonElement body) =>
        {
            var text = body.Str("body")?.Trim();
            var status = body.Str("status") ?? "WaitingForCustomer";
            if (string.IsNullOrEmpty(text) || !Statuses.Contains(status))
                return Results.BadRequest(new { error = "Messaggio o stato non valido." });
            lock (Gate)
            {
                if (Own(ctx, id) is not { } t) return Results.NotFound(new { error = "Ticket non trovato." });
                t.Messages.Add(Message(text, "Staff", "Supporto"));
                t.Status = status;
                t.UpdatedAt = DateTimeOffset.UtcNow;
                Notifications.Add(new Notification
                {
                    Owner = t.Owner, TicketId = t.Id, Title = $"Risposta al ticket: {t.Subject}", Body = text
                });
                return Results.NoContent();
            }
        });

        api.MapGet("/notifications", (HttpContext ctx, bool? onlyUnread) =>
        {
            lock (Gate)
                return Results.Json(Notifications
                    .Where(n => n.Owner == VendorServer.User(ctx) && (onlyUnread == false || !n.IsRead))
                    .OrderByDescending(n => n.CreatedAt)
                    .Select(n => new { id = n.Id, ticketId = n.TicketId, title = n.Title, body = n.Body, isRead = n.IsRead, createdAt = n.CreatedAt })
                    .ToList());
        });

        api.MapPost("/notifications/{id:guid}/read", (HttpContext ctx, Guid id) =>
        {
            lock (Gate)
            {
                var n = Notifications.FirstOrDefault(n => n.Id == id && n.Owner == VendorServer.User(ctx));
                if (n is null) return Results.NotFound(new { error = "Notifica non trovata." });
                n.IsRead = true;
                return Results.NoContent();
            }
        });

        api.MapPost("/notifications/read-all", (HttpContext ctx) =>
        {
            lock (Gate)
                foreach (var n in Notifications.Where(n => n.Owner == VendorServer.User(ctx))) n.IsRead = true;
            return Results.NoContent();
        });
    }

    private static Ticket? Own(HttpContext ctx, Guid id) =>
        Tickets.FirstOrDefault(t => t.Id == id && t.Owner == VendorServer.User(ctx));

    private static object Summary(Ticket t) => new
    {
        id = t.Id, subject = t.Subject, category = t.Category, status = t.Status,
        createdAt = t.CreatedAt, updatedAt = t.UpdatedAt, messageCount = t.Messages.Count
    };

    private static object Message(string body, string authorType, string authorName) => new
    {
        id = Guid.NewGuid(), body, authorType, authorName, createdAt = DateTimeOffset.UtcNow,
        attachments = Array.Empty<object>()
    };
}
