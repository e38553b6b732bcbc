/*
 * Collects the list, search and appointment-creation message types as integer constants, so they
 * can serve as switch case labels. Each request is paired with its response, and every value is
 * cast straight from LiteMessageType. Changing the protocol enum therefore changes these constants
 * with it.
 */
namespace Lorrenix.Infrastructure.RemoteAccess.Proto;

/// <summary>
/// Short-named message types of the list, search and appointment-creation handlers. Values from the
/// <see cref="LiteMessageType"/> enum of remote.proto.
/// </summary>
internal static class MT
{
    /// <summary>
    /// Consent form and clinical episode lists.
    /// </summary>
    public const int ConsentFormsListReq = (int)LiteMessageType.ConsentFormsListReq;
    public const int ConsentFormsListResp = (int)LiteMessageType.ConsentFormsListResp;
    public const int ClinicalEpisodesListReq = (int)LiteMessageType.ClinicalEpisodesListReq;
    public const int ClinicalEpisodesListResp = (int)LiteMessageType.ClinicalEpisodesListResp;
    /// <summary>
    /// Customer lookups: a search, and a fetch of the whole customer list.
    /// </summary>
    public const int CustomerSearchReq = (int)LiteMessageType.CustomerSearchReq;
    public const int CustomerSearchResp = (int)LiteMessageType.CustomerSearchResp;
    public const int GetAllCustomersReq = (int)LiteMessageType.GetAllCustomersReq;
    public const int GetAllCustomersResp = (int)LiteMessageType.GetAllCustomersResp;
    /// <summary>
    /// Bulk fetches of body chart custom views and of resources.
    /// </summary>
    public const int GetAllBodyChartCustomViewsReq = (int)LiteMessageType.GetAllBodyChartCustomViewsReq;
    public const int GetAllBodyChartCustomViewsResp = (int)LiteMessageType.GetAllBodyChartCustomViewsResp;
    public const int GetAllResourcesReq = (int)LiteMessageType.GetAllResourcesReq;
    public const int GetAllResourcesResp = (int)LiteMessageType.GetAllResourcesResp;
    /// <summary>
    /// The only pair here that creates rather than reads.
    /// </summary>
    public const int CreateAppointmentReq = (int)LiteMessageType.CreateAppointmentReq;
    public const int CreateAppointmentResp = (int)LiteMessageType.CreateAppointmentResp;
}
