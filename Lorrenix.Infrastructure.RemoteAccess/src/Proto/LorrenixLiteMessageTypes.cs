namespace Lorrenix.Infrastructure.RemoteAccess.Proto;

/// <summary>
/// Message types of the outcome and consent recording handlers. Values from the
/// <see cref="LiteMessageType"/> enum of remote.proto.
/// </summary>
internal static class LorrenixLiteMessageTypes
{
    public const int RecordOutcomeReq = (int)LiteMessageType.RecordOutcomeReq;
    public const int RecordOutcomeResp = (int)LiteMessageType.RecordOutcomeResp;
    public const int RecordConsentReq = (int)LiteMessageType.RecordConsentReq;
    public const int RecordConsentResp = (int)LiteMessageType.RecordConsentResp;
    public const int RecordCustomerConsentReq = (int)LiteMessageType.RecordCustomerConsentReq;
    public const int RecordCustomerConsentResp = (int)LiteMessageType.RecordCustomerConsentResp;
}
