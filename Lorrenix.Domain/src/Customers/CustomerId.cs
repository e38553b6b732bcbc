/*
 * Wraps a Ulid as the customer identifier; New generates a fresh one and ToString returns the
 * Ulid's text form.
 */
namespace Lorrenix.Domain.Customers;

public sealed record CustomerId(Ulid Value)
{
    public static CustomerId New() => new(Ulid.NewUlid());
    public static CustomerId Parse(string value) => new(Ulid.Parse(value));
    public override string ToString() => Value.ToString();
}
