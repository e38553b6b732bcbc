namespace Lorrenix.Infrastructure.RemoteAccess.Proto;

/// <summary>
/// Message types of the patient-file and clinical-episode handlers. Values from the
/// <see cref="LiteMessageType"/> enum of remote.proto.
/// </summary>
internal enum CrmSyncMessageType
{
    ListPatientFilesForCustomerReq = (int)LiteMessageType.ListPatientFilesForCustomerReq,
    ListPatientFilesForCustomerRes = (int)LiteMessageType.ListPatientFilesForCustomerResp,
    OpenPatientFileReq = (int)LiteMessageType.OpenPatientFileReq,
    OpenPatientFileRes = (int)LiteMessageType.OpenPatientFileResp,
    OpenClinicalEpisodeReq = (int)LiteMessageType.OpenClinicalEpisodeReq,
    OpenClinicalEpisodeRes = (int)LiteMessageType.OpenClinicalEpisodeResp,
    MarkConsentCollectedReq = (int)LiteMessageType.MarkConsentCollectedReq,
    MarkConsentCollectedRes = (int)LiteMessageType.MarkConsentCollectedResp,
}
