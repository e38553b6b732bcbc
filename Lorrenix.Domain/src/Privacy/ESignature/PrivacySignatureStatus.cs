/*
 * Four signature states; Pending is zero and therefore the default value.
 */
namespace Lorrenix.Domain.Privacy.ESignature;

public enum PrivacySignatureStatus
{
    Pending,
    Completed,
    Expired,
    Cancelled
}
