/*
 * Adds an address to an existing customer by parsing the customer ULID, loading the customer from
 * the repository, building an Address value, attaching it to the customer and saving the customer.
 * Each step returns its errors at once, so later steps run only when earlier ones succeed.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using ErrorOr;
using Lorrenix.Domain.Customers;
using Lorrenix.Domain.Customers.ValueObjects;
using Synaptrix;

namespace Lorrenix.Application.Customers.Commands;

/// <summary>Handler for the add address command.</summary>
internal sealed class AddAddressCommandHandler(ICustomerRepository repository)
    : IRequestHandler<AddAddressCommand, ErrorOr<Success>>
{
    private readonly ICustomerRepository _repository = repository;

    /// <inheritdoc />
    public async ValueTask<ErrorOr<Success>> Handle(
        AddAddressCommand request,
        CancellationToken cancellationToken)
    {
        // An unparsable id becomes a validation error before the repository is called.
        if (!Ulid.TryParse(request.CustomerId, out Ulid customerUlid))
        {
            return Error.Validation(
                "Customer.Id",
                "L'identificatore fornito non è un ULID valido.");
        }

        ErrorOr<Customer> customerResult = await _repository
            .GetByIdAsync(new CustomerId(customerUlid), cancellationToken);

        if (customerResult.IsError)
        {
            return customerResult.Errors;
        }

        ErrorOr<Address> addressResult = Address.Create(
            request.AddressType,
            request.Street,
            request.StreetNumber,
            request.City,
            request.Province,
            request.PostalCode,
            request.Country);

        if (addressResult.IsError)
        {
            return addressResult.Errors;
        }

        // The customer may refuse the address, and then nothing is saved.
        ErrorOr<Success> addressResultInner = customerResult.Value.AddAddress(addressResult.Value);
        if (addressResultInner.IsError)
        {
            return addressResultInner.Errors;
        }

        // The added address exists only in memory until this call stores the updated customer.
        ErrorOr<Updated> updateResult =
            await _repository.UpdateAsync(customerResult.Value, cancellationToken);

        if (updateResult.IsError)
        {
            return updateResult.Errors;
        }

        return Result.Success;
    }
}
