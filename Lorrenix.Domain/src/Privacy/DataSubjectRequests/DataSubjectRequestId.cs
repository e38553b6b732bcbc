/*
 * Wraps a Guid as a typed request id with record value equality; Parse throws on non-Guid text.
 */
namespace Lorrenix.Domain.Privacy.DataSubjectRequests;

public sealed record DataSubjectRequestId(Guid Value)
{
    public static DataSubjectRequestId New() => new(Guid.NewGuid());

    public static DataSubjectRequestId Parse(string value) => new(Guid.Parse(value));

    public override string ToString() => Value.ToString();
}
