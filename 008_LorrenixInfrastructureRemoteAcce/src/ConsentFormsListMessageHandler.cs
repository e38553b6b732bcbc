using EntglDb.Network;
using EntglDb.Network.Protocol;
using Google.Protobuf;
using Microsoft.Extensions.Logging;
using Lorrenix.Domain.Customers;
using Lorrenix.Domain.Privacy.Consents;
using Lorrenix.Infrastructure.RemoteAccess.Proto;

namespace Lorrenix.Infrastructure.RemoteAccess;

/// <summary>
/// Lists the active consent items of the definition, with whether and when this customer last
/// granted each one.
/// </summary>
internal sealed class ConsentFormsListMessageHandler : INetworkMessageHandler
{
    private readonly IConsentDefinitionRepository _definitions;
    private readonly IConsentRecordRepository _records;
    private readonly ICustomerRepository _customers;
    private readonly LiteSessionStore _sessions;
    private readonly ILogger<ConsentFormsListMessageHandler> _logger;

    public int MessageType => MT.ConsentFormsListReq;

    public ConsentFormsListMessageHandler(
        IConsentDefinitionRepository definitions,
        IConsentRecordRepository records,
        ICustomerRepository customers,
        LiteSessionStore sessions,
        ILogger<ConsentFormsListMessageHandler> logger)
    {
        _definitions = definitions;
        _records = records;
        _customers = customers;
        _sessions = sessions;
        _logger = logger;
    }

    public async Task<(IMessage Response, int MessageType)> HandleAsync(IMessageHandlerContext context)
    {
        if (_sessions.Get(context.RemoteEndPoint)?.IsOperatorAuthenticated != true)
        {
            _logger.LogWarning("ConsentFormsListReq from {Remote}: operator not authenticated", context.RemoteEndPoint);
            return (new ConsentFormsListResponse(), MT.ConsentFormsListResp);
        }

        var req = ConsentFormsListRequest.Parser.ParseFrom(context.Payload);

        if (!Ulid.TryParse(req.CustomerId, out var customerUlid))
        {
            _logger.LogWarning("ConsentFormsListReq from {Remote}: invalid customer_id '{Id}'", context.RemoteEndPoint, req.CustomerId);
            return (new ConsentFormsListResponse(), MT.ConsentFormsListResp);
        }

        var customerId = new CustomerId(customerUlid);

        var customerResult = await _customers.GetByIdAsync(customerId, context.CancellationToken);
        // A customer that cannot be found gets the same empty reply as an unauthenticated request.
        if (customerResult.IsError)
        {
            _logger.LogWarning("ConsentFormsListReq from {Remote}: customer {Id} not found", context.RemoteEndPoint, req.CustomerId);
            return (new ConsentFormsListResponse(), MT.ConsentFormsListResp);
        }

        var definition = await _definitions.GetOrCreateAsync(context.CancellationToken);
        var allRecords = await _records.GetByCustomerAsync(customerId, context.CancellationToken);

        // Item UUID → most recent granted date
        var grantedDates = new Dictionary<Guid, DateTimeOffset>(definition.Items.Count);
        // For each item, the latest CollectedAt among records that grant it wins. Grants collected
        // at T1 < T2 keep T2, whatever the record order.
        foreach (var record in allRecords)
        {
            foreach (var decision in record.Decisions)
            {
                // Denials are only skipped and never remove an earlier grant. An item granted in
                // one record and refused in a later one still reports as signed.
                if (!decision.Granted)
                    continue;
                var itemGuid = decision.ItemId.Value;
                if (!grantedDates.TryGetValue(itemGuid, out var existing) || record.CollectedAt > existing)
                    grantedDates[itemGuid] = record.CollectedAt;
            }
        }

        var response = new ConsentFormsListResponse
        {
            CustomerName = customerResult.Value.DisplayName ?? string.Empty,
        };

        // Inactive items are left out even if granted, and the rest follow DisplayOrder.
        foreach (var item in definition.Items.Where(i => i.IsActive).OrderBy(i => i.DisplayOrder))
        {
            // SignedAt uses the round-trip "o" format, which keeps the offset. Unsigned items get
            // an empty string, since protobuf string fields cannot hold null.
            var isSigned = grantedDates.TryGetValue(item.Id.Value, out var grantedAt);
            response.Forms.Add(new ConsentFormItem
            {
                Id = item.Id.Value.ToString(),
                Title = item.Title,
                Description = item.Description,
                IsSigned = isSigned,
                SignedAt = isSigned ? grantedAt.ToString("o") : string.Empty,
            });
        }

        return (response, MT.ConsentFormsListResp);
    }
}
