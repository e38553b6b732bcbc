namespace Lorrenix.Infrastructure.RemoteAccess.Proto;

/// <summary>
/// Message types of the appointment and customer update handlers. Values from the
/// <see cref="LiteMessageType"/> enum of remote.proto.
/// </summary>
internal enum ProtoMessageType
{
    UpdateAppointmentReq = (int)LiteMessageType.UpdateAppointmentReq,
    UpdateAppointmentResp = (int)LiteMessageType.UpdateAppointmentResp,
    UpdateCompanyNameReq = (int)LiteMessageType.UpdateCompanyNameReq,
    UpdateCompanyNameResp = (int)LiteMessageType.UpdateCompanyNameResp,
    UpdateCustomerBillingInfoReq = (int)LiteMessageType.UpdateCustomerBillingInfoReq,
    UpdateCustomerBillingInfoResp = (int)LiteMessageType.UpdateCustomerBillingInfoResp,
}
