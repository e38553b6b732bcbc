/*
 * Turns stored documents into plain text, one "label: value" line per field, to be turned into
 * each record's vector. Each Build method fills a StringBuilder through Add, which drops null or
 * blank values and trims the rest. PartyName and Amount supply derived values. Dates and amounts
 * use the invariant culture, so they read the same on any machine; the appointment start is the
 * exception, because it is converted to the machine's local time.
 */
using System.Globalization;
using System.Text;
using Lorrenix.Infrastructure.Persistence.Documents;

namespace Lorrenix.Infrastructure.Persistence.Embedding;

/// <summary>
/// Builds the text that is turned into a record's vector: one "label: value" line per field that
/// has a value, so empty fields add nothing to the text.
/// </summary>
public static class EntityTextBuilder
{
    public static string BuildCustomerText(CustomerDocument doc)
    {
        var sb = new StringBuilder();
        // A person name becomes "First Last"; a null PersonName gives null and no line, and two
        // empty names give " ", which Add also drops.
        Add(sb, "Cliente", doc.PersonName is { } pn ? $"{pn.FirstName} {pn.LastName}" : null);
        Add(sb, "Ragione sociale", doc.CompanyName);
        Add(sb, "Codice fiscale", doc.FiscalCode);
        Add(sb, "Partita IVA", doc.VatNumber);
        Add(sb, "Luogo di nascita", doc.BirthInfo?.PlaceOfBirth);
        // Each address gives one line, for example "Indirizzo: Via Roma 5, 00100 Roma (RM)".
        foreach (var a in doc.Addresses)
            Add(sb, "Indirizzo", $"{a.Street} {a.StreetNumber}, {a.PostalCode} {a.City} ({a.Province})");
        foreach (var c in doc.Contacts)
            Add(sb, c.Type ?? "Contatto", c.Value);
        // The supplier flag is written as a bare line without going through Add.
        if (doc.IsSupplier) sb.AppendLine("Fornitore");
        return sb.ToString();
    }

    public static string BuildInvoiceText(InvoiceDocument doc)
    {
        var sb = new StringBuilder();
        Add(sb, "Fattura", doc.Number);
        Add(sb, "Tipo", doc.Type);
        Add(sb, "Stato", doc.Status);
        // IssueDate cannot be null, so this line is always written, in yyyy-MM-dd whatever the
        // current culture.
        Add(sb, "Data", doc.IssueDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
        Add(sb, "Cliente", PartyName(doc.Customer));
        Add(sb, "Descrizione", doc.Description);
        foreach (var l in doc.Lines)
            Add(sb, "Riga", $"{l.Description} {Amount(l.Quantity * l.UnitPrice)} {doc.Currency}");
        return sb.ToString();
    }

    public static string BuildPurchaseInvoiceText(PurchaseInvoiceDocument doc)
    {
        var sb = new StringBuilder();
        Add(sb, "Fattura passiva", doc.SupplierDocumentNumber);
        Add(sb, "Stato", doc.Status);
        Add(sb, "Data", doc.IssueDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
        Add(sb, "Fornitore", PartyName(doc.Supplier));
        foreach (var l in doc.Lines)
            Add(sb, "Riga", $"{l.Description} {Amount(l.Quantity * l.UnitPrice)} {l.Currency}");
        return sb.ToString();
    }

    public static string BuildProductText(ProductDocument doc)
    {
        var sb = new StringBuilder();
        Add(sb, "Prodotto", doc.Name);
        Add(sb, "Descrizione", doc.Description);
        Add(sb, "Codice", doc.InternalCode);
        // This line is always written, even at a price of 0, because "0.00" plus the currency is
        // never blank.
        Add(sb, "Prezzo", $"{Amount(doc.DefaultUnitPrice)} {doc.Currency}");
        if (doc.DefaultDurationMinutes is { } minutes) Add(sb, "Durata", $"{minutes} minuti");
        return sb.ToString();
    }

    public static string BuildAppointmentResourceText(AppointmentResourceDocument doc)
    {
        var sb = new StringBuilder();
        Add(sb, "Risorsa", doc.Name);
        Add(sb, "Tipo", doc.Type);
        if (doc.DefaultDurationMinutes is { } minutes) Add(sb, "Durata", $"{minutes} minuti");
        return sb.ToString();
    }

    public static string BuildAppointmentText(AppointmentDocument doc, List<string>? resourceNames, string? productName)
    {
        var sb = new StringBuilder();
        Add(sb, "Appuntamento", doc.SubjectDisplayName);
        // StartTicks is read as UTC and shown in the time zone of the running process, so the same
        // appointment can give different text on machines in different zones.
        Add(sb, "Inizio", new DateTime(doc.StartTicks, DateTimeKind.Utc).ToLocalTime().ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture));
        Add(sb, "Prestazione", productName);
        // Names are joined with ", "; a null or empty list writes nothing.
        if (resourceNames is { Count: > 0 }) Add(sb, "Risorse", string.Join(", ", resourceNames));
        Add(sb, "Note", doc.Notes);
        Add(sb, "Esito", doc.Outcome);
        return sb.ToString();
    }

    /// <summary>
    /// A non-null CompanyName wins even when blank, in which case Add drops the line. Otherwise
    /// Trim removes the stray space when only one of the two names is present.
    /// </summary>
    private static string? PartyName(PartySnapshotDocument? p) =>
        p is null ? null : p.CompanyName ?? $"{p.FirstName} {p.LastName}".Trim();

    /// <summary>
    /// Two decimals with a dot separator, so 37.5 gives "37.50".
    /// </summary>
    private static string Amount(decimal value) => value.ToString("0.00", CultureInfo.InvariantCulture);

    private static void Add(StringBuilder sb, string label, string? value)
    {
        // Only the value is checked and trimmed; the label is written as given.
        if (!string.IsNullOrWhiteSpace(value))
            sb.Append(label).Append(": ").AppendLine(value.Trim());
    }
}
