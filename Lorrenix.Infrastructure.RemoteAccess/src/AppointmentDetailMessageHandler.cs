/*
 * Answers a remote request for the details of one appointment, and holds the mapping helpers it
 * shares with the appointments list handler. HandleAsync checks for an operator-authenticated
 * session and parses the appointment Id as a Guid. It loads the appointment, the index of active
 * resources and, when a product is set, the product name, then builds one AppointmentItem plus the
 * linked customer Id. Any rejection (no session, bad Id, unknown appointment) returns an empty
 * AppointmentDetailResponse with no error text, so the client only sees default field values.
 * AppointmentItemMapper turns the domain outcome into a status string and finds the operator
 * behind the appointment's resources.
 */
using EntglDb.Network;
using Google.Protobuf;
using Microsoft.Extensions.Logging;
using Lorrenix.Domain.Appointments;
using Lorrenix.Domain.Catalog;
using Lorrenix.Infrastructure.RemoteAccess.Proto;
using Ulid = System.Ulid;

namespace Lorrenix.Infrastructure.RemoteAccess;

internal sealed class AppointmentDetailMessageHandler : INetworkMessageHandler
{
    private readonly IAppointmentRepository _appointments;
    private readonly IAppointmentResourceRepository _resources;
    private readonly IProductRepository _products;
    private readonly LiteSessionStore _sessions;
    private readonly ILogger<AppointmentDetailMessageHandler> _logger;

    public int MessageType => MessageTypes.AppointmentDetailReq;

    public AppointmentDetailMessageHandler(
        IAppointmentRepository appointments,
        IAppointmentResourceRepository resources,
        IProductRepository products,
        LiteSessionStore sessions,
        ILogger<AppointmentDetailMessageHandler> logger)
    {
        _appointments = appointments;
        _resources = resources;
        _products = products;
        _sessions = sessions;
        _logger = logger;
    }

    public async Task<(IMessage, int)> HandleAsync(IMessageHandlerContext context)
    {
        var session = _sessions.Get(context.RemoteEndPoint);
        if (session?.IsOperatorAuthenticated is not true)
        {
            _logger.LogWarning("AppointmentDetailReq from {Remote}: operator not authenticated", context.RemoteEndPoint);
            return (new AppointmentDetailResponse(), MessageTypes.AppointmentDetailResp);
        }

        var request = AppointmentDetailRequest.Parser.ParseFrom(context.Payload);

        if (!Guid.TryParse(request.AppointmentId, out var apptGuid))
        {
            _logger.LogWarning("AppointmentDetailReq from {Remote}: invalid appointment ID",
                context.RemoteEndPoint);
            return (new AppointmentDetailResponse(), MessageTypes.AppointmentDetailResp);
        }

        var appt = await _appointments.FindByIdAsync(new AppointmentId(apptGuid), context.CancellationToken);
        if (appt is null)
        {
            _logger.LogWarning("AppointmentDetailReq from {Remote}: appointment {Id} not found",
                context.RemoteEndPoint, apptGuid);
            return (new AppointmentDetailResponse(), MessageTypes.AppointmentDetailResp);
        }

        var allResources = await _resources.GetAllActiveAsync(context.CancellationToken);
        // The dictionary is keyed by the resource Guid so ResolveOperatorId can look up each of
        // the appointment's ResourceIds. ToDictionary throws if two active resources share an Id.
        // Resources that are not returned as active are simply absent from the index.
        var resourceIndex = allResources.ToDictionary(r => r.Id.Value);

        string productName = string.Empty;
        if (appt.ProductId.HasValue)
        {
            var product = await _products.FindByIdAsync(
                new ProductId(appt.ProductId.Value),
                context.CancellationToken);
            // A ProductId that no longer resolves to a product leaves the service name empty
            // instead of failing the request.
            productName = product?.Name ?? string.Empty;
        }

        var item = new AppointmentItem
        {
            Id = appt.Id.Value.ToString(),
            StartTime = appt.Start.ToLocalTime().ToString("HH:mm"),
            EndTime = appt.End.ToLocalTime().ToString("HH:mm"),
            CustomerName = appt.Subject.DisplayName,
            ServiceName = productName,
            Status = AppointmentItemMapper.MapStatus(appt.Outcome),
            OperatorId = AppointmentItemMapper.ResolveOperatorId(appt, resourceIndex),
            Notes = appt.Notes ?? string.Empty
        };

        return (new AppointmentDetailResponse
        {
            Appointment = item,
            CustomerId = appt.Subject.LinkedCustomerId ?? string.Empty,
            HasPatientFile = appt.Subject.LinkedCustomerId is not null
        }, MessageTypes.AppointmentDetailResp);
    }
}

internal static class AppointmentItemMapper
{
    /// <summary>
    /// A null outcome, or any value not listed, falls to "Scheduled". Attended and LateArrival both
    /// map to "Completed", and Rescheduled is reported as "Cancelled".
    /// </summary>
    internal static string MapStatus(AppointmentOutcome? outcome) => outcome switch
    {
        AppointmentOutcome.Attended => "Completed",
        AppointmentOutcome.LateArrival => "Completed",
        AppointmentOutcome.NoShow => "NoShow",
        AppointmentOutcome.Rescheduled => "Cancelled",
        _ => "Scheduled"
    };

    /// <summary>
    /// Walks the appointment's ResourceIds in order and returns the linked operator of the first
    /// resource that is in the index, is a ServiceProvider and has a LinkedOperatorId. For example,
    /// with a room listed before a provider linked to an operator, the provider's operator Id is
    /// returned. Returns an empty string when no resource qualifies.
    /// </summary>
    internal static string ResolveOperatorId(
        Appointment appt,
        Dictionary<Guid, AppointmentResource> resourceIndex)
    {
        foreach (var resourceId in appt.ResourceIds)
        {
            if (resourceIndex.TryGetValue(resourceId, out var resource)
                && resource.Type == ResourceType.ServiceProvider
                && resource.LinkedOperatorId.HasValue)
                return resource.LinkedOperatorId.Value.ToString();
        }

        return string.Empty;
    }
}
