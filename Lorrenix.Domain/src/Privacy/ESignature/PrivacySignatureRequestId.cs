/*
 * Wraps a Guid as a typed signature request id; New creates a random one and Parse throws on
 * non-Guid text.
 */
namespace Lorrenix.Domain.Privacy.ESignature;

public sealed record PrivacySignatureRequestId(Guid Value)
{
    public static PrivacySignatureRequestId New() => new(Guid.NewGuid());

    public static PrivacySignatureRequestId Parse(string value) => new(Guid.Parse(value));

    public override string ToString() => Value.ToString();
}
