/*
 * Wraps a Guid as the identifier. Parse reads back the text that ToString writes.
 */
namespace Lorrenix.Domain.RemoteAccess;

public sealed record RemoteClientId(Guid Value)
{
    public static RemoteClientId New() => new(Guid.NewGuid());
    public static RemoteClientId Parse(string value) => new(Guid.Parse(value));
    public override string ToString() => Value.ToString();
}
