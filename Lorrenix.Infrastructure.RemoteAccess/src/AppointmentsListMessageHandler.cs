/*
 * Answers a remote request for all appointments on one calendar date, sorted by start time. After
 * checking for an operator-authenticated session, HandleAsync parses the date strictly and loads
 * that day's appointments together with all active resources. It resolves each distinct product
 * name once, then maps every appointment to an AppointmentItem through AppointmentItemMapper. A
 * bad session or a bad date returns an empty AppointmentsListResponse, which also leaves Date
 * unset.
 */
using System.Globalization;
using EntglDb.Network;
using Google.Protobuf;
using Microsoft.Extensions.Logging;
using Lorrenix.Domain.Appointments;
using Lorrenix.Domain.Catalog;
using Lorrenix.Infrastructure.RemoteAccess.Proto;

namespace Lorrenix.Infrastructure.RemoteAccess;

internal sealed class AppointmentsListMessageHandler : INetworkMessageHandler
{
    private readonly IAppointmentRepository    _appointments;
    private readonly IAppointmentResourceRepository _resources;
    private readonly IProductRepository        _products;
    private readonly LiteSessionStore          _sessions;
    private readonly ILogger<AppointmentsListMessageHandler> _logger;

    public int MessageType => MessageTypes.AppointmentsListReq;

    public AppointmentsListMessageHandler(
        IAppointmentRepository appointments,
        IAppointmentResourceRepository resources,
        IProductRepository products,
        LiteSessionStore sessions,
        ILogger<AppointmentsListMessageHandler> logger)
    {
        _appointments = appointments;
        _resources    = resources;
        _products     = products;
        _sessions     = sessions;
        _logger       = logger;
    }

    public async Task<(IMessage, int)> HandleAsync(IMessageHandlerContext context)
    {
        var session = _sessions.Get(context.RemoteEndPoint);
        if (session?.IsOperatorAuthenticated is not true)
        {
            _logger.LogWarning("AppointmentsListReq from {Remote}: operator not authenticated", context.RemoteEndPoint);
            return (new AppointmentsListResponse(), MessageTypes.AppointmentsListResp);
        }

        var request = AppointmentsListRequest.Parser.ParseFrom(context.Payload);

        // With the invariant culture and an exact format, only a four-digit year, two-digit month
        // and two-digit day joined by hyphens is accepted. An empty or differently formatted
        // string is rejected.
        if (!DateOnly.TryParseExact(request.Date, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var date))
        {
            _logger.LogWarning("AppointmentsListReq from {Remote}: invalid date '{Date}'",
                context.RemoteEndPoint, request.Date);
            return (new AppointmentsListResponse(), MessageTypes.AppointmentsListResp);
        }

        // Load day appointments + full resource index in two queries (no N+1 on resources).
        var appts = await _appointments.GetForWeekAsync(date, date, context.CancellationToken);
        var allResources = await _resources.GetAllActiveAsync(context.CancellationToken);

        // Batch-resolve product names (one lookup per distinct ProductId).
        var productIds = appts
            .Where(a => a.ProductId.HasValue)
            .Select(a => a.ProductId!.Value)
            .Distinct()
            .ToList();

        // Products that FindByIdAsync cannot find get no entry, and the lookup below falls back to
        // an empty service name for them. With three appointments spread over two distinct
        // products, the loop makes two lookups.
        var productNames = new Dictionary<Guid, string>(productIds.Count);
        foreach (var pid in productIds)
        {
            var product = await _products.FindByIdAsync(new ProductId(pid), context.CancellationToken);
            if (product is not null)
                productNames[pid] = product.Name;
        }

        var resourceIndex = allResources.ToDictionary(r => r.Id.Value);

        // The request's date string is copied back exactly as given, after it has passed
        // validation.
        var response = new AppointmentsListResponse { Date = request.Date };
        // Sorting by Start happens here, so the response order does not depend on the order in
        // which the repository returns appointments.
        foreach (var appt in appts.OrderBy(a => a.Start))
        {
            // The && short-circuit skips the dictionary when ProductId is null. A null product and
            // an unresolved product both yield an empty name.
            var serviceName = appt.ProductId.HasValue && productNames.TryGetValue(appt.ProductId.Value, out var name)
                ? name
                : string.Empty;

            response.Appointments.Add(new AppointmentItem
            {
                Id           = appt.Id.Value.ToString(),
                StartTime    = appt.Start.ToLocalTime().ToString("HH:mm"),
                EndTime      = appt.End.ToLocalTime().ToString("HH:mm"),
                CustomerName = appt.Subject.DisplayName,
                ServiceName  = serviceName,
                Status       = AppointmentItemMapper.MapStatus(appt.Outcome),
                OperatorId   = AppointmentItemMapper.ResolveOperatorId(appt, resourceIndex),
                Notes        = appt.Notes ?? string.Empty
            });
        }

        return (response, MessageTypes.AppointmentsListResp);
    }
}
