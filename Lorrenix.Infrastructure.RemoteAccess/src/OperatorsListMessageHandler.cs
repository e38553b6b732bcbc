/*
 * Answers operator list requests with the repository's active operators, each mapped to an id
 * string, a display name and a palette colour. The caller needs a session for its endpoint, but
 * which operator is set on it doesn't matter. With no session or a repository error, the reply is
 * an empty OperatorsListResponse under type 65, which looks the same on the wire as an empty list.
 */
using EntglDb.Network;
using Google.Protobuf;
using Microsoft.Extensions.Logging;
using Lorrenix.Domain.Operators;
using Lorrenix.Domain.Repositories;
using Lorrenix.Infrastructure.RemoteAccess.Proto;

namespace Lorrenix.Infrastructure.RemoteAccess;

internal sealed class OperatorsListMessageHandler : INetworkMessageHandler
{
    private const int OperatorsListRes = 65;

    /// <summary>
    /// There are eight colours, and the index is the absolute Guid hash modulo 8, so a hash of -13
    /// gives 13 % 8 = 5 and picks "#0097A7".
    /// </summary>
    private static readonly string[] _colorPalette =
        ["#1976D2", "#388E3C", "#F57C00", "#7B1FA2", "#D32F2F", "#0097A7", "#5D4037", "#AFB42B"];

    private readonly IOperatorRepository _repository;
    private readonly LiteSessionStore _sessions;
    private readonly ILogger<OperatorsListMessageHandler> _logger;

    public int MessageType => 64;

    public OperatorsListMessageHandler(
        IOperatorRepository repository,
        LiteSessionStore sessions,
        ILogger<OperatorsListMessageHandler> logger)
    {
        _repository = repository;
        _sessions   = sessions;
        _logger     = logger;
    }

    public async Task<(IMessage? Response, int ResponseType)> HandleAsync(IMessageHandlerContext context)
    {
        if (_sessions.Get(context.RemoteEndPoint) is null)
        {
            _logger.LogWarning("OperatorsListReq from {Remote}: no authenticated session",
                context.RemoteEndPoint);
            return (new OperatorsListResponse(), OperatorsListRes);
        }

        var result = await _repository.GetAllActiveAsync(context.CancellationToken);

        if (result.IsError)
        {
            _logger.LogWarning("OperatorsListReq: repository error — {Error}", result.FirstError.Description);
            return (new OperatorsListResponse(), OperatorsListRes);
        }

        // Operators are added in the order the repository returns them.
        var response = new OperatorsListResponse();
        foreach (var op in result.Value)
        {
            response.Operators.Add(new OperatorItem
            {
                Id          = op.Id.Value.ToString(),
                DisplayName = op.Name,
                Color       = ColorFor(op.Id.Value),
            });
        }

        return (response, OperatorsListRes);
    }

    // Deterministic colour from the operator's id — stable across calls without persisting a colour field.
    private static string ColorFor(Guid id) =>
        _colorPalette[Math.Abs(id.GetHashCode()) % _colorPalette.Length];
}
