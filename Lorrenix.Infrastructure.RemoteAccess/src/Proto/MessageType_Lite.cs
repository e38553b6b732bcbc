/*
 * Lists the read-only query message types as an enum, with each request followed by its response.
 * Members ending in Res take the value of the matching Resp member of LiteMessageType, so only the
 * names differ from the protocol. A cast to int gives the number on the wire. The queries cover
 * consent, patient files, the weekly planner, customers, signature requests, the company and
 * signature credits.
 */
namespace Lorrenix.Infrastructure.RemoteAccess.Proto;

/// <summary>
/// Message types of the read-only query handlers (requests and their results). Values from the
/// <see cref="LiteMessageType"/> enum of remote.proto.
/// </summary>
internal enum MessageType_Lite
{
    /// <summary>
    /// Consent history, patient file and weekly planner queries.
    /// </summary>
    GetConsentHistoryReq = (int)LiteMessageType.GetConsentHistoryReq,
    GetConsentHistoryRes = (int)LiteMessageType.GetConsentHistoryResp,
    GetPatientFileByIdReq = (int)LiteMessageType.GetPatientFileByIdReq,
    GetPatientFileByIdRes = (int)LiteMessageType.GetPatientFileByIdResp,
    GetWeeklyPlannerReq = (int)LiteMessageType.GetWeeklyPlannerReq,
    GetWeeklyPlannerRes = (int)LiteMessageType.GetWeeklyPlannerResp,
    /// <summary>
    /// Consent definition and customer-by-id queries.
    /// </summary>
    GetConsentDefinitionReq = (int)LiteMessageType.GetConsentDefinitionReq,
    GetConsentDefinitionRes = (int)LiteMessageType.GetConsentDefinitionResp,
    GetCustomerByIdReq = (int)LiteMessageType.GetCustomerByIdReq,
    GetCustomerByIdRes = (int)LiteMessageType.GetCustomerByIdResp,
    /// <summary>
    /// Signature request, company and signature credit queries.
    /// </summary>
    GetSignatureRequestsForCustomerReq = (int)LiteMessageType.GetSignatureRequestsForCustomerReq,
    GetSignatureRequestsForCustomerRes = (int)LiteMessageType.GetSignatureRequestsForCustomerResp,
    GetCompanyReq = (int)LiteMessageType.GetCompanyReq,
    GetCompanyRes = (int)LiteMessageType.GetCompanyResp,
    GetSignatureCreditsReq = (int)LiteMessageType.GetSignatureCreditsReq,
    GetSignatureCreditsRes = (int)LiteMessageType.GetSignatureCreditsResp,
}
