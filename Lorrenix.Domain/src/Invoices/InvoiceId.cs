namespace Lorrenix.Domain.Invoices;

/// <summary>
/// Identificatore vincolato della fattura. ULID (Universally Unique Lexicographically
/// Sortable Identifier) — vedi ADR-003.
/// </summary>
public sealed record InvoiceId(Ulid Value)
{
    public static InvoiceId New() => new(Ulid.NewUlid());

    /// <summary>
    /// Throws when the string is not a valid ULID; the output of ToString parses back.
    /// </summary>
    public static InvoiceId Parse(string value) => new(Ulid.Parse(value));

    public override string ToString() => Value.ToString();
}
