/*
 * Removes one contact from an existing customer by loading it, building a Contact from the type
 * and value, applying RemoveContact and saving the changed customer. The identifier is parsed as a
 * ULID first, and every failing step returns its errors without reaching UpdateAsync.
 */
using ErrorOr;
using Synaptrix;
using Lorrenix.Domain.Customers;
using Lorrenix.Domain.Customers.ValueObjects;

namespace Lorrenix.Application.Customers.Commands;

public sealed record RemoveContactCommand(
    string CustomerId,
    ContactType ContactType,
    string Value
) : IRequest<ErrorOr<Deleted>>;

internal sealed class RemoveContactCommandHandler : IRequestHandler<RemoveContactCommand, ErrorOr<Deleted>>
{
    private readonly ICustomerRepository _repository;

    public RemoveContactCommandHandler(ICustomerRepository repository)
    {
        _repository = repository;
    }

    public async ValueTask<ErrorOr<Deleted>> Handle(RemoveContactCommand request,
        CancellationToken cancellationToken)
    {
        if (!Ulid.TryParse(request.CustomerId, out var ulid))
            return Error.Validation("Customer.Id", "L'identificatore fornito non è un ULID valido.");

        var customerId = new CustomerId(ulid);
        // The customer is loaded before the contact is validated, so a load error is returned
        // ahead of any contact validation error.
        var customerResult = await _repository.GetByIdAsync(customerId, cancellationToken);
        if (customerResult.IsError) return customerResult.Errors;

        var contactResult = Contact.Create(request.ContactType, request.Value);
        if (contactResult.IsError) return contactResult.Errors;

        var removeResult = customerResult.Value.RemoveContact(contactResult.Value);
        if (removeResult.IsError) return removeResult.Errors;

        var updateResult = await _repository.UpdateAsync(customerResult.Value, cancellationToken);
        if (updateResult.IsError) return updateResult.Errors;

        return Result.Deleted;
    }
}
