/*
 * Searches customers by name for an authenticated remote operator and returns their IDs and
 * display names. Unauthenticated callers, queries that are too short, and repository errors all
 * receive the same empty result.
 */
using EntglDb.Network;
using EntglDb.Network.Protocol;
using Google.Protobuf;
using Microsoft.Extensions.Logging;
using Lorrenix.Domain.Customers;
using Lorrenix.Infrastructure.RemoteAccess.Proto;

namespace Lorrenix.Infrastructure.RemoteAccess;

internal sealed class CustomerSearchMessageHandler : INetworkMessageHandler
{
    private readonly ICustomerRepository _customers;
    private readonly LiteSessionStore _sessions;
    private readonly ILogger<CustomerSearchMessageHandler> _logger;

    public int MessageType => MT.CustomerSearchReq;

    public CustomerSearchMessageHandler(
        ICustomerRepository customers,
        LiteSessionStore sessions,
        ILogger<CustomerSearchMessageHandler> logger)
    {
        _customers = customers;
        _sessions  = sessions;
        _logger    = logger;
    }

    public async Task<(IMessage Response, int MessageType)> HandleAsync(IMessageHandlerContext context)
    {
        // Only the unauthenticated case is logged; the other empty replies below are silent.
        if (_sessions.Get(context.RemoteEndPoint)?.IsOperatorAuthenticated != true)
        {
            _logger.LogWarning("CustomerSearchReq from {Remote}: operator not authenticated", context.RemoteEndPoint);
            return (new CustomerSearchResponse(), MT.CustomerSearchResp);
        }

        var req = CustomerSearchRequest.Parser.ParseFrom(context.Payload);

        // The length check runs on the untrimmed query, so " a" passes with length 2 and searches
        // for "a", while "a" alone is rejected.
        if (string.IsNullOrWhiteSpace(req.Query) || req.Query.Length < 2)
            return (new CustomerSearchResponse(), MT.CustomerSearchResp);

        var result = await _customers.SearchByNameAsync(req.Query.Trim(), context.CancellationToken);
        if (result.IsError)
            return (new CustomerSearchResponse(), MT.CustomerSearchResp);

        var resp = new CustomerSearchResponse();
        // Results keep the repository's order. A null display name becomes an empty string because
        // protobuf string properties reject null.
        foreach (var c in result.Value)
            resp.Customers.Add(new CustomerSearchItem { Id = c.Id.Value.ToString(), Name = c.DisplayName ?? string.Empty });

        return (resp, MT.CustomerSearchResp);
    }
}
