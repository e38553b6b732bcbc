/*
 * Serves a single customer's full detail to remote clients. HandleAsync rejects endpoints without
 * an operator-authenticated session, logging a warning. It then reads the customer id from the
 * protobuf payload, runs GetCustomerByIdQuery through the sender, and hands a successful result to
 * MapCustomer. MapCustomer flattens the customer DTO, its addresses and its contacts into
 * CustomerDetailProto. Query errors return only the first error's description.
 */
using EntglDb.Network;
using Google.Protobuf;
using Microsoft.Extensions.Logging;
using Lorrenix.Application.Customers.DTOs;
using Lorrenix.Application.Customers.Queries;
using Lorrenix.Infrastructure.RemoteAccess.Proto;
using Synaptrix;

namespace Lorrenix.Infrastructure.RemoteAccess;

/// <summary>
/// Handles <c>GetCustomerByIdRequest</c> messages from the <c>Lorrenix.RemoteAccess.Client</c>
/// and replies with the full customer detail.
/// </summary>
internal sealed class GetCustomerByIdMessageHandler : INetworkMessageHandler
{
    private readonly ISender _sender;
    private readonly LiteSessionStore _sessions;
    private readonly ILogger<GetCustomerByIdMessageHandler> _logger;

    public int MessageType => (int)MessageType_Lite.GetCustomerByIdReq;

    public GetCustomerByIdMessageHandler(ISender sender, LiteSessionStore sessions, ILogger<GetCustomerByIdMessageHandler> logger)
    {
        _sender = sender;
        _sessions = sessions;
        _logger = logger;
    }

    public async Task<(IMessage? Response, int ResponseMessageType)> HandleAsync(IMessageHandlerContext context)
    {
        // A null session and a session that is not authenticated get the same rejection, and the
        // payload is not parsed.
        if (_sessions.Get(context.RemoteEndPoint)?.IsOperatorAuthenticated != true)
        {
            _logger.LogWarning("GetCustomerByIdReq from {Remote}: not authenticated", context.RemoteEndPoint);
            return (new GetCustomerByIdResponse { Success = false, ErrorMessage = "Not authenticated" },
                (int)MessageType_Lite.GetCustomerByIdRes);
        }

        var req = GetCustomerByIdRequest.Parser.ParseFrom(context.Payload);
        var result = await _sender.Send(new GetCustomerByIdQuery(req.CustomerId), context.CancellationToken);

        if (result.IsError)
        {
            return (new GetCustomerByIdResponse { Success = false, ErrorMessage = result.FirstError.Description },
                (int)MessageType_Lite.GetCustomerByIdRes);
        }

        return (new GetCustomerByIdResponse
        {
            Success = true,
            Customer = MapCustomer(result.Value),
        }, (int)MessageType_Lite.GetCustomerByIdRes);
    }

    /// <summary>
    /// Builds the protobuf detail from a CustomerDto. PersonName and BillingInfo are read with ?.,
    /// so a customer without them still maps. Each optional string here falls back to string.Empty
    /// because protobuf string fields do not accept null, so the client sees "" for both missing
    /// and empty values. Type values travel as ToString text.
    /// </summary>
    private static CustomerDetailProto MapCustomer(CustomerDto c)
    {
        var proto = new CustomerDetailProto
        {
            Id = c.Id,
            Type = c.Type.ToString(),
            DisplayName = c.DisplayName ?? string.Empty,
            FirstName = c.PersonName?.FirstName ?? string.Empty,
            LastName = c.PersonName?.LastName ?? string.Empty,
            CompanyName = c.CompanyName ?? string.Empty,
            FiscalCode = c.BillingInfo?.FiscalCode ?? string.Empty,
            VatNumber = c.BillingInfo?.VatNumber ?? string.Empty,
            SdiCode = c.BillingInfo?.SdiCode ?? string.Empty,
            PecAddress = c.BillingInfo?.PecAddress ?? string.Empty,
            IsSupplier = c.IsSupplier,
        };

        // Addresses and contacts are appended in the order the DTO lists them; an empty collection
        // leaves the repeated field empty.
        foreach (var a in c.Addresses)
        {
            proto.Addresses.Add(new CustomerAddressProto
            {
                Type = a.Type.ToString(),
                Street = a.Street,
                StreetNumber = a.StreetNumber,
                City = a.City,
                Province = a.Province,
                PostalCode = a.PostalCode,
                Country = a.Country,
            });
        }

        foreach (var ct in c.Contacts)
        {
            // IsPrimary is copied per contact; this code does not enforce that only one contact is
            // primary.
            proto.Contacts.Add(new CustomerContactProto
            {
                Type = ct.Type.ToString(),
                Value = ct.Value,
                IsPrimary = ct.IsPrimary,
            });
        }

        return proto;
    }
}
