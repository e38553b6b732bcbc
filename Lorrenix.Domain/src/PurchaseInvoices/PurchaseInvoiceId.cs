/*
 * Wraps a Ulid as the identifier: New draws a fresh one, and Parse and ToString convert it to and
 * from text.
 */
namespace Lorrenix.Domain.PurchaseInvoices;

public sealed record PurchaseInvoiceId(Ulid Value)
{
    public static PurchaseInvoiceId New() => new(Ulid.NewUlid());
    public static PurchaseInvoiceId Parse(string value) => new(Ulid.Parse(value));
    public override string ToString() => Value.ToString();
}
