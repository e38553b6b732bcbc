/*
 * Returns the appointment planner for one week as JSON. After the operator-authentication check on
 * the endpoint's session, it parses WeekStart from the payload as an exact yyyy-MM-dd date. The
 * resulting DateOnly goes to GetWeeklyPlannerQuery, and the result is serialized into PlannerJson.
 */
using System.Text.Json;
using EntglDb.Network;
using Google.Protobuf;
using Lorrenix.Application.Appointments.Queries.GetWeeklyPlanner;
using Lorrenix.Infrastructure.RemoteAccess.Proto;
using Synaptrix;

namespace Lorrenix.Infrastructure.RemoteAccess;

/// <summary>
/// Handles <c>GetWeeklyPlannerRequest</c> messages from the
/// <c>Lorrenix.RemoteAccess.Client</c> and replies with the weekly
/// appointment planner serialized as JSON.
/// </summary>
internal sealed class GetWeeklyPlannerMessageHandler : INetworkMessageHandler
{
    private readonly ISender _sender;
    private readonly LiteSessionStore _sessions;

    public int MessageType => (int)MessageType_Lite.GetWeeklyPlannerReq;

    public GetWeeklyPlannerMessageHandler(ISender sender, LiteSessionStore sessions)
    {
        _sender = sender;
        _sessions = sessions;
    }

    public async Task<(IMessage? Response, int ResponseMessageType)> HandleAsync(IMessageHandlerContext context)
    {
        if (_sessions.Get(context.RemoteEndPoint)?.IsOperatorAuthenticated != true)
        {
            return (Fail("Operatore non autenticato."), (int)MessageType_Lite.GetWeeklyPlannerRes);
        }

        var req = GetWeeklyPlannerRequest.Parser.ParseFrom(context.Payload);

        // Any other layout fails here with "Data non valida." before the query runs, as does an
        // empty string, which is what an unset proto3 string field reads as. The date is not
        // checked to fall on any particular weekday.
        if (!DateOnly.TryParseExact(req.WeekStart, "yyyy-MM-dd", out var weekStart))
        {
            return (Fail("Data non valida."), (int)MessageType_Lite.GetWeeklyPlannerRes);
        }

        var result = await _sender.Send(new GetWeeklyPlannerQuery(weekStart), context.CancellationToken);

        if (result.IsError)
        {
            // Query errors reuse Fail, so the client sees the same response shape carrying the
            // first error's description.
            return (Fail(result.FirstError.Description), (int)MessageType_Lite.GetWeeklyPlannerRes);
        }

        return (new GetWeeklyPlannerResponse
        {
            Success = true,
            PlannerJson = JsonSerializer.Serialize(result.Value),
        }, (int)MessageType_Lite.GetWeeklyPlannerRes);
    }

    private static GetWeeklyPlannerResponse Fail(string msg) =>
        new() { Success = false, ErrorMessage = msg };
}
