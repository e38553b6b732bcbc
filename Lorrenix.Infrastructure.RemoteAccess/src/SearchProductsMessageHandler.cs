/*
 * Answers product and package name searches from a remote peer. It checks that the peer's session
 * has an authenticated operator, decodes the protobuf request, sends a SearchProductsQuery through
 * the sender, and returns the matches as a JSON string inside a protobuf response. Every outcome,
 * failure included, is reported with response type 115.
 */
using System.Text.Json;
using EntglDb.Network;
using Google.Protobuf;
using Lorrenix.Application.Catalog;
using Lorrenix.Application.Catalog.Products.Queries.SearchProducts;
using Lorrenix.Infrastructure.RemoteAccess.Proto;
using Synaptrix;

namespace Lorrenix.Infrastructure.RemoteAccess;

/// <summary>Risposta al tipo 114 — ricerca prodotti/pacchetti per nome (autocomplete frontdesk).</summary>
internal sealed class SearchProductsMessageHandler : INetworkMessageHandler
{
    private const int RequestType  = 114;
    private const int ResponseType = 115;

    private readonly ISender _sender;
    private readonly LiteSessionStore _sessions;

    public int MessageType => RequestType;

    public SearchProductsMessageHandler(ISender sender, LiteSessionStore sessions)
    {
        _sender   = sender;
        _sessions = sessions;
    }

    public async Task<(IMessage, int)> HandleAsync(IMessageHandlerContext context)
    {
        // A missing session and an unauthenticated one both fail here, because null != true, so
        // the payload is never parsed for such peers.
        if (_sessions.Get(context.RemoteEndPoint)?.IsOperatorAuthenticated != true)
            return (Fail("Operatore non autenticato."), ResponseType);

        var req = SearchProductsRequest.Parser.ParseFrom(context.Payload);

        var result = await _sender.Send(
            new SearchProductsQuery(req.Query), context.CancellationToken);

        if (result.IsError)
            return (Fail(result.FirstError.Description), ResponseType);

        // The matches travel as JSON text in ProductsJson rather than as typed protobuf fields.
        return (new SearchProductsResponse
        {
            Success      = true,
            ProductsJson = JsonSerializer.Serialize(result.Value)
        }, ResponseType);
    }

    private static SearchProductsResponse Fail(string msg) => new()
    {
        Success      = false,
        ErrorMessage = msg
    };
}
