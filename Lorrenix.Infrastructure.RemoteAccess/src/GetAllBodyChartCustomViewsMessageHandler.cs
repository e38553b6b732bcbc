/*
 * Returns every custom body-chart view to an authenticated remote operator. It sends a query
 * through the mediator and copies each result into a protobuf item. Unlike the handlers that
 * answer with an empty list, failures here are explicit: Success is false and ErrorMessage says
 * why.
 */
using EntglDb.Network;
using EntglDb.Network.Protocol;
using Google.Protobuf;
using Microsoft.Extensions.Logging;
using Lorrenix.Infrastructure.RemoteAccess.Proto;
using Synaptrix;

namespace Lorrenix.Infrastructure.RemoteAccess;

internal sealed class GetAllBodyChartCustomViewsMessageHandler : INetworkMessageHandler
{
    private readonly ISender _sender;
    private readonly LiteSessionStore _sessions;
    private readonly ILogger<GetAllBodyChartCustomViewsMessageHandler> _logger;

    public int MessageType => MT.GetAllBodyChartCustomViewsReq;

    public GetAllBodyChartCustomViewsMessageHandler(
        ISender sender,
        LiteSessionStore sessions,
        ILogger<GetAllBodyChartCustomViewsMessageHandler> logger)
    {
        _sender   = sender;
        _sessions = sessions;
        _logger   = logger;
    }

    public async Task<(IMessage Response, int MessageType)> HandleAsync(IMessageHandlerContext context)
    {
        // A missing session is treated the same as one that is not operator-authenticated.
        if (_sessions.Get(context.RemoteEndPoint)?.IsOperatorAuthenticated != true)
        {
            _logger.LogWarning("GetAllBodyChartCustomViewsReq from {Remote}: not authenticated", context.RemoteEndPoint);
            return (new GetAllBodyChartCustomViewsResponse { Success = false, ErrorMessage = "Not authenticated" },
                MT.GetAllBodyChartCustomViewsResp);
        }

        // The query is sent without parameters; this handler applies no filter of its own.
        var result = await _sender.Send(
            new Lorrenix.Application.PatientFiles.Queries.GetAllBodyChartCustomViews.GetAllBodyChartCustomViewsQuery(),
            context.CancellationToken);

        if (result.IsError)
        {
            // Only the first error's description is returned to the client.
            return (new GetAllBodyChartCustomViewsResponse { Success = false, ErrorMessage = result.FirstError.Description },
                MT.GetAllBodyChartCustomViewsResp);
        }

        var response = new GetAllBodyChartCustomViewsResponse { Success = true };
        // Id, Name and ImageFileName are copied unchanged with no empty-string fallback, so each
        // DTO must supply them.
        foreach (var dto in result.Value)
            response.Views.Add(new BodyChartCustomViewProto
            {
                Id            = dto.Id,
                Name          = dto.Name,
                ImageFileName = dto.ImageFileName,
            });

        return (response, MT.GetAllBodyChartCustomViewsResp);
    }
}
