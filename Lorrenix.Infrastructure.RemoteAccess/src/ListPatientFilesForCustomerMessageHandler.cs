/*
 * Serves a remote request for the patient files of one customer. It checks that the calling
 * endpoint's session has an authenticated operator, decodes the protobuf request, sends the list
 * query through the ISender and maps each returned file into the response. An unauthenticated
 * caller or a query error comes back as a ListPatientFilesForCustomerRes with Success false and an
 * ErrorMessage.
 */
using EntglDb.Network;
using Google.Protobuf;
using Microsoft.Extensions.Logging;
using Lorrenix.Application.PatientFiles.Queries.ListPatientFilesForCustomer;
using Lorrenix.Infrastructure.RemoteAccess.Proto;
using Synaptrix;

namespace Lorrenix.Infrastructure.RemoteAccess;

internal sealed class ListPatientFilesForCustomerMessageHandler : INetworkMessageHandler
{
    private readonly ISender _sender;
    private readonly LiteSessionStore _sessions;
    private readonly ILogger<ListPatientFilesForCustomerMessageHandler> _logger;

    public int MessageType => (int)CrmSyncMessageType.ListPatientFilesForCustomerReq;

    public ListPatientFilesForCustomerMessageHandler(
        ISender sender,
        LiteSessionStore sessions,
        ILogger<ListPatientFilesForCustomerMessageHandler> logger)
    {
        _sender = sender;
        _sessions = sessions;
        _logger = logger;
    }

    public async Task<(IMessage Response, int MessageType)> HandleAsync(IMessageHandlerContext context)
    {
        // Sessions are keyed by the remote endpoint, so an operator login done by an earlier
        // message on the same connection carries over. A missing session counts as unauthenticated
        // because null is not equal to true.
        var session = _sessions.Get(context.RemoteEndPoint);
        if (session?.IsOperatorAuthenticated != true)
        {
            _logger.LogWarning("ListPatientFilesForCustomerReq from {Remote}: not authenticated", context.RemoteEndPoint);
            return (new ListPatientFilesForCustomerResponse { Success = false, ErrorMessage = "Not authenticated" },
                (int)CrmSyncMessageType.ListPatientFilesForCustomerRes);
        }

        // A malformed payload makes ParseFrom throw instead of producing a failure response.
        var req = ListPatientFilesForCustomerRequest.Parser.ParseFrom(context.Payload);

        var result = await _sender.Send(
            new ListPatientFilesForCustomerQuery(req.PatientCustomerId),
            context.CancellationToken);

        if (result.IsError)
        {
            // Only the first error's description reaches the client.
            return (new ListPatientFilesForCustomerResponse { Success = false, ErrorMessage = result.FirstError.Description },
                (int)CrmSyncMessageType.ListPatientFilesForCustomerRes);
        }

        var response = new ListPatientFilesForCustomerResponse { Success = true };
        foreach (var file in result.Value)
        {
            response.Files.Add(new PatientFileSummaryProto
            {
                Id = file.Id,
                PatientCustomerId = file.PatientCustomerId,
                PatientDisplayName = file.PatientDisplayName ?? string.Empty,
                OwnerOperatorId = file.OwnerOperatorId.ToString(),
                Profile = file.Profile.ToString(),
                Status = file.Status.ToString(),
                OpenedAt = file.OpenedAt.ToString("O"),
                LastUpdatedAt = file.LastUpdatedAt.ToString("O"),
                CompletedComponents = file.CompletedComponentsCount
            });
        }

        return (response, (int)CrmSyncMessageType.ListPatientFilesForCustomerRes);
    }
}
