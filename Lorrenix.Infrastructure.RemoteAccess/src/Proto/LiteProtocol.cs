namespace Lorrenix.Infrastructure.RemoteAccess.Proto;

/// <summary>
/// Message types of the patient-data update handlers, in protocol-constant spelling. Values from the
/// <see cref="LiteMessageType"/> enum of remote.proto.
/// </summary>
internal static class LiteProtocol
{
    public const int MSG_UPDATE_PATIENT_FIELD_REQ = (int)LiteMessageType.UpdatePatientFieldReq;
    public const int MSG_UPDATE_PATIENT_FIELD_RESP = (int)LiteMessageType.UpdatePatientFieldResp;
    public const int MSG_UPDATE_PATIENT_FILE_REQ = (int)LiteMessageType.UpdatePatientFileReq;
    public const int MSG_UPDATE_PATIENT_FILE_RESP = (int)LiteMessageType.UpdatePatientFileResp;
    public const int MSG_UPDATE_PERSON_NAME_REQ = (int)LiteMessageType.UpdatePersonNameReq;
    public const int MSG_UPDATE_PERSON_NAME_RESP = (int)LiteMessageType.UpdatePersonNameResp;
}
