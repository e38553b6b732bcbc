/*
 * Returns all customers to an authenticated remote operator as flat protobuf items. The mediator
 * supplies customer DTOs, and MapCustomer flattens each one. It replaces absent optional parts
 * with empty strings and picks one phone and one email from the contact list. Failures are
 * reported with Success false and the first error's description.
 */
using EntglDb.Network;
using EntglDb.Network.Protocol;
using Google.Protobuf;
using Microsoft.Extensions.Logging;
using Lorrenix.Application.Customers.DTOs;
using Lorrenix.Application.Customers.Queries;
using Lorrenix.Domain.Customers.ValueObjects;
using Lorrenix.Infrastructure.RemoteAccess.Proto;
using Synaptrix;

namespace Lorrenix.Infrastructure.RemoteAccess;

internal sealed class GetAllCustomersMessageHandler : INetworkMessageHandler
{
    private readonly ISender _sender;
    private readonly LiteSessionStore _sessions;
    private readonly ILogger<GetAllCustomersMessageHandler> _logger;

    public int MessageType => MT.GetAllCustomersReq;

    public GetAllCustomersMessageHandler(
        ISender sender,
        LiteSessionStore sessions,
        ILogger<GetAllCustomersMessageHandler> logger)
    {
        _sender   = sender;
        _sessions = sessions;
        _logger   = logger;
    }

    public async Task<(IMessage Response, int MessageType)> HandleAsync(IMessageHandlerContext context)
    {
        // A missing session is treated the same as an unauthenticated one.
        if (_sessions.Get(context.RemoteEndPoint)?.IsOperatorAuthenticated != true)
        {
            _logger.LogWarning("GetAllCustomersReq from {Remote}: not authenticated", context.RemoteEndPoint);
            return (new GetAllCustomersResponse { Success = false, ErrorMessage = "Not authenticated" },
                MT.GetAllCustomersResp);
        }

        var result = await _sender.Send(new GetAllCustomersQuery(), context.CancellationToken);

        if (result.IsError)
        {
            return (new GetAllCustomersResponse { Success = false, ErrorMessage = result.FirstError.Description },
                MT.GetAllCustomersResp);
        }

        var response = new GetAllCustomersResponse { Success = true };
        foreach (var c in result.Value)
            response.Customers.Add(MapCustomer(c));

        return (response, MT.GetAllCustomersResp);
    }

    /// <summary>
    /// Nested name and billing info may be null here, but Contacts is read without a null check and
    /// must be present.
    /// </summary>
    private static CustomerItemProto MapCustomer(CustomerDto c)
    {
        // Type is sent as the enum member's name. Customers with no person name or no billing info
        // get empty name or fiscal code fields.
        var item = new CustomerItemProto
        {
            Id           = c.Id,
            Type         = c.Type.ToString(),
            DisplayName  = c.DisplayName ?? string.Empty,
            FirstName    = c.PersonName?.FirstName ?? string.Empty,
            LastName     = c.PersonName?.LastName  ?? string.Empty,
            FiscalCode   = c.BillingInfo?.FiscalCode ?? string.Empty,
        };

        // The first contact that is Mobile or Phone wins by list position, not by kind: contacts
        // [Phone "111", Mobile "222"] yield "111".
        var firstPhone = c.Contacts.FirstOrDefault(
            x => x.Type is ContactType.Mobile or ContactType.Phone)?.Value ?? string.Empty;

        // Only the first email contact is sent; customers with none get an empty string.
        var firstEmail = c.Contacts.FirstOrDefault(
            x => x.Type == ContactType.Email)?.Value ?? string.Empty;

        item.Phone = firstPhone;
        item.Email = firstEmail;

        return item;
    }
}
