/*
 * Removes one address from an existing customer. The handler parses the identifier as a ULID,
 * loads the customer, builds an Address from the request fields, asks the customer to remove it,
 * then saves the customer through UpdateAsync. Each step returns its errors at once, so nothing is
 * saved when an earlier step fails.
 */
using ErrorOr;
using Synaptrix;
using Lorrenix.Domain.Customers;
using Lorrenix.Domain.Customers.ValueObjects;

namespace Lorrenix.Application.Customers.Commands;

/// <summary>
/// Country defaults to "IT" when the caller leaves it out.
/// </summary>
public sealed record RemoveAddressCommand(
    string CustomerId,
    AddressType AddressType,
    string Street,
    string StreetNumber,
    string City,
    string Province,
    string PostalCode,
    string Country = "IT"
) : IRequest<ErrorOr<Deleted>>;

internal sealed class RemoveAddressCommandHandler : IRequestHandler<RemoveAddressCommand, ErrorOr<Deleted>>
{
    private readonly ICustomerRepository _repository;

    public RemoveAddressCommandHandler(ICustomerRepository repository)
    {
        _repository = repository;
    }

    public async ValueTask<ErrorOr<Deleted>> Handle(RemoveAddressCommand request,
        CancellationToken cancellationToken)
    {
        if (!Ulid.TryParse(request.CustomerId, out var ulid))
            return Error.Validation("Customer.Id", "L'identificatore fornito non è un ULID valido.");

        var customerId = new CustomerId(ulid);
        var customerResult = await _repository.GetByIdAsync(customerId, cancellationToken);
        if (customerResult.IsError) return customerResult.Errors;

        // The address is rebuilt from the request's fields rather than looked up, so which stored
        // address it matches is decided inside RemoveAddress.
        var addressResult = Address.Create(request.AddressType, request.Street, request.StreetNumber, request.City, request.Province, request.PostalCode, request.Country);
        if (addressResult.IsError) return addressResult.Errors;

        var removeResult = customerResult.Value.RemoveAddress(addressResult.Value);
        if (removeResult.IsError) return removeResult.Errors;

        var updateResult = await _repository.UpdateAsync(customerResult.Value, cancellationToken);
        if (updateResult.IsError) return updateResult.Errors;

        return Result.Deleted;
    }
}
