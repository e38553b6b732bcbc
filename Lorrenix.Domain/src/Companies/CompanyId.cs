/*
 * Wraps a Ulid as the company identifier, creating, parsing and printing it.
 */
namespace Lorrenix.Domain.Companies;

public sealed record CompanyId(Ulid Value)
{
    public static CompanyId New() => new(Ulid.NewUlid());
    public static CompanyId Parse(string value) => new(Ulid.Parse(value));
    public override string ToString() => Value.ToString();
}
