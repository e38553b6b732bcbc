/*
 * Records one granted consent for a customer on behalf of an authenticated remote operator. The
 * session for the caller's endpoint is checked first, and only then is the protobuf payload parsed
 * and its two ids validated. Next the customer is loaded and the requested item is looked up among
 * the active items of the consent definition. The item is then wrapped in a single granted
 * decision inside a new consent record and saved. Every exit, whether success or any failure,
 * answers with the RecordConsentResp message type, and failures carry a message built by Fail.
 */
using EntglDb.Network;
using Google.Protobuf;
using Lorrenix.Infrastructure.RemoteAccess.Proto;
using Microsoft.Extensions.Logging;
using Lorrenix.Domain.Appointments;
using Lorrenix.Domain.Customers;
using Lorrenix.Domain.Privacy.Consents;

namespace Lorrenix.Infrastructure.RemoteAccess;

internal sealed class RecordConsentMessageHandler : INetworkMessageHandler
{
    private readonly IConsentDefinitionRepository _definitions;
    private readonly IConsentRecordRepository _records;
    private readonly ICustomerRepository _customers;
    private readonly LiteSessionStore _sessions;
    private readonly ILogger<RecordConsentMessageHandler> _logger;

    public int MessageType => LorrenixLiteMessageTypes.RecordConsentReq;

    public RecordConsentMessageHandler(
        IConsentDefinitionRepository definitions,
        IConsentRecordRepository records,
        ICustomerRepository customers,
        LiteSessionStore sessions,
        ILogger<RecordConsentMessageHandler> logger)
    {
        _definitions = definitions;
        _records = records;
        _customers = customers;
        _sessions = sessions;
        _logger = logger;
    }

    public async Task<(IMessage Response, int ResponseType)> HandleAsync(
        IMessageHandlerContext context)
    {
        var sess = _sessions.Get(context.RemoteEndPoint);
        // A missing session (null) or an unauthenticated one both fail here, because null != true
        // is true.
        if (sess?.IsOperatorAuthenticated != true)
        {
            _logger.LogWarning(
                "RecordConsentReq from {Remote}: operator not authenticated",
                context.RemoteEndPoint);
            return (Fail("Operatore non autenticato."), LorrenixLiteMessageTypes.RecordConsentResp);
        }

        // ParseFrom throws on a malformed payload instead of returning a Fail response.
        var request = RecordConsentRequest.Parser.ParseFrom(context.Payload);

        if (!Ulid.TryParse(request.CustomerId, out var customerUlid))
            return (Fail("CustomerId non valido."), LorrenixLiteMessageTypes.RecordConsentResp);

        if (!Guid.TryParse(request.ConsentFormId, out var itemGuid))
            return (Fail("ConsentFormId non valido."), LorrenixLiteMessageTypes.RecordConsentResp);

        var customerId = new CustomerId(customerUlid);

        var customer = await _customers.GetByIdAsync(customerId, context.CancellationToken);
        if (customer.IsError)
            return (Fail("Cliente non trovato."), LorrenixLiteMessageTypes.RecordConsentResp);

        var definition = await _definitions.GetOrCreateAsync(context.CancellationToken);
        // The id must match and the item must be active; an inactive item with a matching id gets
        // the same not-found reply.
        var item = definition.Items.FirstOrDefault(i => i.Id.Value == itemGuid && i.IsActive);
        if (item is null)
            return (Fail("Modulo di consenso non trovato o disattivato."), LorrenixLiteMessageTypes.RecordConsentResp);

        // The request carries no decision flag, so every consent recorded through this path is a
        // grant.
        var decisionResult = ConsentDecision.Create(item.Id, item.Category, item.Title, granted: true);
        if (decisionResult.IsError)
            return (Fail(decisionResult.FirstError.Description), LorrenixLiteMessageTypes.RecordConsentResp);

        // The earlier check guarantees sess is non-null here; an OperatorId that is not a GUID
        // leaves the record without an operator id instead of failing.
        Guid? operatorId = Guid.TryParse(sess.OperatorId, out var opgId) ? opgId : null;

        // Each request produces exactly one record holding one decision, tagged with context type
        // "Lite".
        var recordResult = ConsentRecord.Create(
            ConsentRecordId.New(),
            customerId,
            contextType: "Lite",
            new[] { decisionResult.Value },
            collectedByOperatorId: operatorId,
            collectedByOperatorName: null,
            notes: null,
            contextReference: null);

        if (recordResult.IsError)
            return (Fail(recordResult.FirstError.Description), LorrenixLiteMessageTypes.RecordConsentResp);

        var saved = await _records.AddAsync(recordResult.Value, context.CancellationToken);
        if (saved.IsError)
            return (Fail(saved.FirstError.Description), LorrenixLiteMessageTypes.RecordConsentResp);

        // Logs the raw CustomerId string from the request, not the parsed value.
        _logger.LogInformation(
            "RecordConsentReq from {Remote}: consent '{Item}' recorded for customer {Customer}",
            context.RemoteEndPoint, item.Title, request.CustomerId);

        return (new RecordConsentResponse { Success = true }, LorrenixLiteMessageTypes.RecordConsentResp);
    }

    private static RecordConsentResponse Fail(string message) => new()
    {
        Success = false,
        ErrorMessage = message,
    };
}
