namespace Lorrenix.Infrastructure.RemoteAccess.Proto;

/// <summary>
/// Message types of the authentication and agenda handlers. Values from the
/// <see cref="RemoteMessageType"/> and <see cref="LiteMessageType"/> enums of remote.proto.
/// </summary>
internal static class MessageTypes
{
    public const int AuthRequest = (int)RemoteMessageType.AuthReq;
    public const int AuthResponse = (int)RemoteMessageType.AuthResp;
    public const int AppointmentsListReq = (int)LiteMessageType.AppointmentsListReq;
    public const int AppointmentsListResp = (int)LiteMessageType.AppointmentsListResp;
    public const int AppointmentDetailReq = (int)LiteMessageType.AppointmentDetailReq;
    public const int AppointmentDetailResp = (int)LiteMessageType.AppointmentDetailResp;
    public const int AddClinicalNoteReq = (int)LiteMessageType.AddClinicalNoteReq;
    public const int AddClinicalNoteResp = (int)LiteMessageType.AddClinicalNoteResp;
}
