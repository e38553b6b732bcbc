/*
 * Reports one customer's consent status to a remote operator: every active consent item in display
 * order, whether the customer currently grants it, and since when. The customer's collected
 * consent records are reduced to the latest decision per item, and only items whose latest
 * decision is a grant count as signed. Authentication, customer ID parsing and customer lookup are
 * checked in that order. Each failure is logged and answered with an empty response of the same
 * type.
 */
using EntglDb.Network;
using EntglDb.Network.Protocol;
using Google.Protobuf;
using Microsoft.Extensions.Logging;
using Lorrenix.Domain.Customers;
using Lorrenix.Domain.Privacy.Consents;
using Lorrenix.Infrastructure.RemoteAccess.Proto;

namespace Lorrenix.Infrastructure.RemoteAccess;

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
        // A missing session fails the same way as an unauthenticated one, since null is not equal
        // to true.
        if (_sessions.Get(context.RemoteEndPoint)?.IsOperatorAuthenticated != true)
        {
            _logger.LogWarning("ConsentFormsListReq from {Remote}: operator not authenticated", context.RemoteEndPoint);
            return (new ConsentFormsListResponse(), MT.ConsentFormsListResp);
        }

        // A malformed payload makes ParseFrom throw out of this method rather than returning an
        // empty response.
        var req = ConsentFormsListRequest.Parser.ParseFrom(context.Payload);

        if (!Ulid.TryParse(req.CustomerId, out var customerUlid))
        {
            _logger.LogWarning("ConsentFormsListReq from {Remote}: invalid customer_id '{Id}'", context.RemoteEndPoint, req.CustomerId);
            return (new ConsentFormsListResponse(), MT.ConsentFormsListResp);
        }

        var customerId = new CustomerId(customerUlid);

        // Any error result from this lookup is logged as not found and ends the request before any
        // consent data is read.
        var customerResult = await _customers.GetByIdAsync(customerId, context.CancellationToken);
        if (customerResult.IsError)
        {
            _logger.LogWarning("ConsentFormsListReq from {Remote}: customer {Id} not found", context.RemoteEndPoint, req.CustomerId);
            return (new ConsentFormsListResponse(), MT.ConsentFormsListResp);
        }

        var definition = await _definitions.GetOrCreateAsync(context.CancellationToken);
        var allRecords = await _records.GetByCustomerAsync(customerId, context.CancellationToken);

        // Item UUID → most recent decision (date and whether it granted)
        var latestDecisions = new Dictionary<Guid, (DateTimeOffset At, bool Granted)>(definition.Items.Count);
        // For each item, the decision with the latest CollectedAt wins. Grants collected
        // at T1 < T2 keep T2, whatever the record order.
        foreach (var record in allRecords)
        {
            foreach (var decision in record.Decisions)
            {
                // A refusal collected later than a grant withdraws it. An item granted in
                // one record and refused in a later one reports as unsigned.
                var itemGuid = decision.ItemId.Value;
                // The comparison is strict, so two records with the same CollectedAt keep
                // whichever was enumerated first. Example: a grant collected at 10:00 and a
                // refusal at 09:00, in either order, leave the 10:00 grant.
                if (!latestDecisions.TryGetValue(itemGuid, out var existing) || record.CollectedAt > existing.At)
                    latestDecisions[itemGuid] = (record.CollectedAt, decision.Granted);
            }
        }
        // Item UUID → most recent granted date
        var grantedDates = latestDecisions
            .Where(p => p.Value.Granted)
            .ToDictionary(p => p.Key, p => p.Value.At);

        // A customer without a display name is sent with an empty name, because generated protobuf
        // string properties reject null.
        var response = new ConsentFormsListResponse
        {
            CustomerName = customerResult.Value.DisplayName ?? string.Empty,
        };

        // Inactive items are left out even when granted, and every active item appears whether
        // signed or not.
        foreach (var item in definition.Items.Where(i => i.IsActive).OrderBy(i => i.DisplayOrder))
        {
            // When the item is not found, grantedAt keeps its default value, which is why SignedAt
            // is formatted only for signed items.
            var isSigned = grantedDates.TryGetValue(item.Id.Value, out var grantedAt);
            // SignedAt uses the round-trip "o" format, which keeps the offset of the collection
            // time; unsigned items send an empty string.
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
