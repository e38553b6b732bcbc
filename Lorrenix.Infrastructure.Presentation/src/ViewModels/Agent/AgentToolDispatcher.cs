/*
 * Turns tool calls from an LLM assistant into application queries and commands, and formats each
 * outcome as Italian text for the model. ExecuteAsync routes a tool name to one private handler.
 * Each handler reads string arguments, sends one or more requests through _sender, and returns the
 * first error description, a not-found message, or one line per item. Two public methods serve
 * appointment creation outside that routing: ResolveAppointmentAsync turns name queries into
 * customer, product and resource records, and CreateAppointmentFromPendingAsync saves a pending
 * appointment. The company id is read through a delegate at call time, not stored.
 */
using Lorrenix.Application.Catalog;
using Lorrenix.Application.Customers.DTOs;
using Lorrenix.Application.Invoices.DTOs;
using Lorrenix.Application.Invoices.Queries.SemanticSearchInvoices;
using Lorrenix.Application.Customers.Queries.SemanticSearchCustomers;
using Lorrenix.Application.Catalog.Products.Queries.SearchProducts;
using Lorrenix.Application.Appointments.Queries.GetWeeklyPlanner;
using Lorrenix.Application.Appointments.Queries.GetResourcesByType;
using Lorrenix.Application.Appointments.Commands.CreateAppointment;
using Lorrenix.Application.Appointments.DTOs;
using Lorrenix.Application.Invoices.Commands;
using Lorrenix.Domain.Appointments;
using Lorrenix.Domain.Invoices;
using Synaptrix;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.Agent;

public sealed class AgentToolDispatcher
{
    private readonly ISender _sender;
    /// <summary>
    /// Invoked on every invoice draft, so a change of the selected company takes effect without
    /// rebuilding the dispatcher.
    /// </summary>
    private readonly Func<string> _getCompanyId;

    public AgentToolDispatcher(ISender sender, Func<string> getCompanyId)
    {
        _sender = sender;
        _getCompanyId = getCompanyId;
    }

    // Returns the result string to send back to the LLM as a tool result.
    public Task<string> ExecuteAsync(
        string toolName,
        IReadOnlyDictionary<string, string> args,
        CancellationToken ct)
    {
        // Any other tool name gets a fixed not-available message rather than an exception, so the
        // model always receives a string; only the appointment search is handed the cancellation
        // token.
        return toolName switch
        {
            "search_invoices" => SearchInvoicesAsync(args),
            "search_customers" => SearchCustomersAsync(args),
            "search_products" => SearchProductsAsync(args),
            "search_appointments" => SearchAppointmentsAsync(args, ct),
            "create_invoice_draft" => CreateInvoiceDraftAsync(args),
            _ => Task.FromResult("Questa funzionalità non è ancora disponibile nell'assistente.")
        };
    }

    // ── READ tools ────────────────────────────────────────────────────────────

    private async Task<string> SearchInvoicesAsync(IReadOnlyDictionary<string, string> args)
    {
        // A missing query becomes an empty string and is still sent to the semantic search, not
        // rejected here.
        var query = args.GetValueOrDefault("query", "");

        var result = await _sender.Send(
            new SemanticSearchInvoicesQuery(query, K: 5));

        // Only the first error's description reaches the model, even when several errors came
        // back.
        if (result.IsError)
            return $"Errore nella ricerca: {result.Errors[0].Description}";

        if (result.Value.Count == 0)
            return $"Nessuna fattura trovata per '{query}'.";

        var lines = new System.Text.StringBuilder($"Trovate {result.Value.Count} fattura/e per '{query}':\n");

        foreach (var inv in result.Value)
        {
            // CustomerName returns null when there is no party or no usable name, which falls back
            // to a fixed label.
            var customer = CustomerName(inv.Customer) ?? "nessun cliente";
            lines.AppendLine(
                $"- [{inv.Id}] {inv.Number} del {inv.IssueDate:dd/MM/yyyy} — {customer} — {inv.Status} — {inv.GrossTotal.Amount:N2} {inv.GrossTotal.Currency}");
        }

        return lines.ToString();
    }

    private async Task<string> SearchCustomersAsync(IReadOnlyDictionary<string, string> args)
    {
        var query = args.GetValueOrDefault("query", "");

        var result = await _sender.Send(
            new SemanticSearchCustomersQuery(query, K: 5));

        if (result.IsError)
            return $"Errore nella ricerca: {result.Errors[0].Description}";

        if (result.Value.Count == 0)
            return $"Nessun cliente trovato per '{query}'.";

        var lines = new System.Text.StringBuilder($"Trovati {result.Value.Count} cliente/i per '{query}':\n");

        foreach (var c in result.Value)
            lines.AppendLine(
                $"- [ID: {c.Id}] {c.DisplayName} — CF: {c.BillingInfo?.FiscalCode ?? "—"} P.IVA: {c.BillingInfo?.VatNumber ?? "—"}");

        return lines.ToString();
    }

    private async Task<string> SearchProductsAsync(IReadOnlyDictionary<string, string> args)
    {
        var query = args.GetValueOrDefault("query", "");

        var result = await _sender.Send(
            new SearchProductsQuery(query));

        if (result.IsError)
            return $"Errore nella ricerca: {result.Errors[0].Description}";

        if (result.Value.Count == 0)
            return $"Nessun prodotto trovato per '{query}'.";

        // The header reports the full result count while only the first five are listed; with 12
        // matches it says 12 and shows five lines.
        var top = result.Value.Take(5);
        var lines = new System.Text.StringBuilder($"Trovati {result.Value.Count} prodotto/i:\n");

        // UnitOfMeasure defaults to "cad." when null, and VatRate is printed as a percentage, so
        // 0.22 shows as 22 % or 22% depending on the current culture.
        foreach (var p in top)
            lines.AppendLine(
                $"- [{p.Id}] {p.Name} — {p.DefaultUnitPrice:N2} {p.Currency}/{p.UnitOfMeasure ?? "cad."} — IVA {p.VatRate:P0}");

        return lines.ToString();
    }

    private async Task<string> SearchAppointmentsAsync(
        IReadOnlyDictionary<string, string> args, CancellationToken ct)
    {
        // A missing or unparseable date falls back to today, so the model can omit it to mean
        // today.
        var date = DateOnly.TryParse(args.GetValueOrDefault("date", ""), out var d)
            ? d : DateOnly.FromDateTime(DateTime.Today);

        var query = args.GetValueOrDefault("query", "");

        // Weekly planner filters by the Monday of that week
        var dayIndex = ((int)date.DayOfWeek + 6) % 7;
        // Sunday is 0 in DayOfWeek, so the shift makes Monday 0 and Sunday 6; for a Sunday the
        // index is (0+6)%7 = 6, giving the Monday six days earlier, and for a Wednesday (3+6)%7 =
        // 2.
        var monday = date.AddDays(-dayIndex);

        var result = await _sender.Send(
            new GetWeeklyPlannerQuery(monday), ct);

        if (result.IsError)
            return $"Errore nella ricerca: {result.Errors[0].Description}";

        // The planner returns the whole week across all lanes, so results are narrowed to the
        // requested day, compared in this machine's local time. An appointment sits in the lane of
        // each resource it uses, so it is taken once.
        var appointments = result.Value.Lanes
            .SelectMany(l => l.Appointments)
            .DistinctBy(a => a.Id)
            .Where(a => DateOnly.FromDateTime(a.Start.LocalDateTime) == date)
            .ToList();

        // A blank query keeps every appointment of the day; otherwise a case-insensitive match on
        // the subject name or on non-null notes is required.
        if (!string.IsNullOrWhiteSpace(query))
            appointments = appointments
                .Where(a => a.Subject.DisplayName.Contains(query, StringComparison.OrdinalIgnoreCase)
                         || (a.Notes?.Contains(query, StringComparison.OrdinalIgnoreCase) ?? false))
                .ToList();

        // The message names the query only when one was given.
        if (appointments.Count == 0)
            return $"Nessun appuntamento trovato per il {date:dd/MM/yyyy}" + (string.IsNullOrWhiteSpace(query) ? "." : $" con '{query}'.");

        var lines = new System.Text.StringBuilder($"Trovati {appointments.Count} appuntamento/i per il {date:dd/MM/yyyy}:\n");

        // Output is sorted by start time, and notes are appended only when they are not blank.
        foreach (var a in appointments.OrderBy(x => x.Start))
            lines.AppendLine(
                $"- {a.Start:HH:mm}–{a.End:HH:mm} {a.Subject.DisplayName}" +
                (string.IsNullOrWhiteSpace(a.Notes) ? "" : $" — {a.Notes}"));

        return lines.ToString();
    }

    // ── WRITE tools ───────────────────────────────────────────────────────────

    private async Task<string> CreateInvoiceDraftAsync(IReadOnlyDictionary<string, string> args)
    {
        // Checked before any argument is read, so a draft is never requested without a company.
        var companyId = _getCompanyId();
        if (string.IsNullOrEmpty(companyId))
            return "Errore: nessuna azienda selezionata.";

        // May be null when the model omits it; it is passed to the command unchanged. Type codes
        // other than the three mapped ones are passed through as given.
        var customerId = args.GetValueOrDefault("customer_id");
        // The tool offers FatturaPA codes; the command takes InvoiceType names.
        var type = args.GetValueOrDefault("type", "TD01") switch
        {
            "TD01" => nameof(InvoiceType.Invoice),
            "TD04" => nameof(InvoiceType.CreditNote),
            "TD07" => nameof(InvoiceType.SimplifiedInvoice),
            var other => other
        };
        // The default is today as yyyy-MM-dd, and the parse on the next line falls back to today
        // again when the model sends a date that cannot be parsed.
        var dateStr = args.GetValueOrDefault("date", DateOnly.FromDateTime(DateTime.Today).ToString("yyyy-MM-dd"));
        var issueDate = DateOnly.TryParse(dateStr, out var d) ? d : DateOnly.FromDateTime(DateTime.Today);

        // Number is left null and the currency is fixed to EUR; the number reported back is the
        // one in the command's result.
        var result = await _sender.Send(new CreateInvoiceCommand(
            CompanyId: companyId,
            CustomerId: customerId,
            Type: type,
            Number: null,
            IssueDate: issueDate,
            Currency: "EUR"));

        if (result.IsError)
            return $"Errore creazione fattura: {result.Errors[0].Description}";

        return $"Bozza fattura creata: {result.Value.Number} del {result.Value.IssueDate:dd/MM/yyyy} (ID: {result.Value.Id}).";
    }

    /// <summary>Resolves customer/product/resource IDs from name queries.</summary>
    public async Task<ResolvedAppointmentData> ResolveAppointmentAsync(
        IReadOnlyDictionary<string, string> args, CancellationToken ct)
    {
        var subject = args.GetValueOrDefault("subject", "");
        var startStr = args.GetValueOrDefault("start", "");
        var notes = args.GetValueOrDefault("notes");
        var customerQuery = args.GetValueOrDefault("customer_query");
        var productQuery = args.GetValueOrDefault("product_query");
        var resourceQuery = args.GetValueOrDefault("resource_query");

        // When parsing fails, start stays at default(DateTimeOffset); the failure is not reported
        // to the caller.
        DateTimeOffset.TryParse(startStr, out var start);

        // Resolve customer
        CustomerDto? customer = null;
        if (!string.IsNullOrWhiteSpace(customerQuery))
        {
            // Only the top semantic match is used; an error or an empty result leaves customer
            // null without any message.
            var r = await _sender.Send(
                new SemanticSearchCustomersQuery(customerQuery, 1), ct);
            if (!r.IsError && r.Value.Count > 0)
                customer = r.Value[0];
        }

        // Resolve product
        ProductDto? product = null;
        if (!string.IsNullOrWhiteSpace(productQuery))
        {
            // The first product of the full result list is taken; errors are treated like no
            // match.
            var r = await _sender.Send(
                new SearchProductsQuery(productQuery), ct);
            if (!r.IsError && r.Value.Count > 0)
                product = r.Value[0];
        }

        // Resolve first matching resource (any type)
        AppointmentResourceDto? resource = null;
        if (!string.IsNullOrWhiteSpace(resourceQuery))
        {
            // Resource types are queried one request at a time in enum declaration order, and the
            // loop stops at the first resource whose name contains the query case-insensitively,
            // so an earlier type wins over a later one with the same name.
            foreach (var type in Enum.GetValues<ResourceType>())
            {
                var r = await _sender.Send(
                    new GetResourcesByTypeQuery(type), ct);
                // A failing type is skipped so the remaining types are still searched.
                if (r.IsError) continue;

                var match = r.Value.FirstOrDefault(x =>
                    x.Name.Contains(resourceQuery, StringComparison.OrdinalIgnoreCase));
                if (match != null) { resource = match; break; }
            }
        }

        // Any of customer, product and resource may be null here when its query was blank or found
        // nothing.
        return new ResolvedAppointmentData(subject, start, notes, customer, product, resource);
    }

    /// <summary>Saves a confirmed pending appointment directly (no LLM round-trip needed).</summary>
    public async Task<string> CreateAppointmentFromPendingAsync(
        PendingAppointmentViewModel pending, CancellationToken ct)
    {
        var subject = pending.Subject;
        // ComputeStart runs before the subject check below, so it is evaluated even when the
        // request is then rejected.
        var start = pending.ComputeStart();
        var notes = string.IsNullOrWhiteSpace(pending.Notes) ? null : pending.Notes;
        var customerId = pending.LinkedCustomer?.Id;
        // The command gets either a single linked resource id or an empty list, never null.
        var resourceIds = pending.LinkedResource is not null
            ? [pending.LinkedResource.Id]
            : new List<Guid>();
        var productId = pending.LinkedProduct?.Id;

        // Blank subjects are rejected here, so the command is never sent without one.
        if (string.IsNullOrWhiteSpace(subject))
            return "Errore: il nome del paziente è obbligatorio.";

        // The unnamed nulls fill the command's second and third positional parameters, and End is
        // left null.
        var result = await _sender.Send(new CreateAppointmentCommand(
            subject, null, null,
            SubjectLinkedCustomerId: customerId,
            BillingCustomerId: null,
            Start: start,
            End: null,
            notes, ProductId: productId,
            ResourceIds: resourceIds), ct);

        if (result.IsError)
            return $"Errore creazione appuntamento: {result.Errors[0].Description}";

        // Date and time are printed from the same computed start that was sent.
        return $"Appuntamento creato per {subject} il {start:dd/MM/yyyy} alle {start:HH:mm}.";
    }

    /// <summary>
    /// A non-null CompanyName wins, even if empty; otherwise first and last name are joined and
    /// trimmed, so with both names null the result is " " trimmed to "" and then null.
    /// </summary>
    private static string? CustomerName(PartySnapshotDto? party) =>
        party is null
            ? null
            : party.CompanyName ?? $"{party.FirstName} {party.LastName}".Trim().NullIfEmpty();
}

/// <summary>
/// Carries the resolved values back to the caller; Start holds default(DateTimeOffset) when the
/// start text could not be parsed.
/// </summary>
public sealed record ResolvedAppointmentData(
    string Subject,
    DateTimeOffset Start,
    string? Notes,
    CustomerDto? Customer,
    ProductDto? Product,
    AppointmentResourceDto? Resource);

internal static class StringExtensions
{
    /// <summary>
    /// Whitespace-only strings count as empty too, so "  " becomes null.
    /// </summary>
    public static string? NullIfEmpty(this string? s) => string.IsNullOrWhiteSpace(s) ? null : s;
}
