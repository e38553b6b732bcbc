/*
 * Adds a contact to an existing customer. The handler parses the incoming id as a ULID, loads the
 * customer through the repository, builds a Contact value object, asks the customer to accept it,
 * and then writes the customer back with UpdateAsync. Each step returns its errors at once, so
 * UpdateAsync runs only when every earlier step has succeeded.
 */
using ErrorOr;
using Lorrenix.Domain.Customers;
using Lorrenix.Domain.Customers.ValueObjects;
using Synaptrix;

namespace Lorrenix.Application.Customers.Commands;

public sealed record AddContactCommand(
    string CustomerId,
    ContactType ContactType,
    string Value,
    bool IsPrimary = false) : IRequest<ErrorOr<Success>>;

internal sealed class AddContactCommandHandler : IRequestHandler<AddContactCommand, ErrorOr<Success>>
{
    private readonly ICustomerRepository _repository;

    public AddContactCommandHandler(ICustomerRepository repository)
    {
        _repository = repository;
    }

    public async ValueTask<ErrorOr<Success>> Handle(AddContactCommand request, CancellationToken cancellationToken)
    {
        // A malformed id is returned as a validation error before any repository call, so text
        // such as "abc" never reaches GetByIdAsync.
        if (!Ulid.TryParse(request.CustomerId, out var ulid))
            return Error.Validation(
                code: "Customer.Id",
                description: "L'identificatore fornito non è un ULID valido.");

        ErrorOr<Customer> customerResult = await _repository.GetByIdAsync(new CustomerId(ulid), cancellationToken);
        if (customerResult.IsError)
            return customerResult.Errors;

        ErrorOr<Contact> contactResult = Contact.Create(request.ContactType, request.Value, request.IsPrimary);
        if (contactResult.IsError)
            return contactResult.Errors;

        // The customer decides whether it accepts the contact; if AddContact returns errors,
        // UpdateAsync is skipped.
        ErrorOr<Success> addResult = customerResult.Value.AddContact(contactResult.Value);
        if (addResult.IsError)
            return addResult.Errors;

        // Writes back the same loaded customer instance, which now holds the new contact.
        ErrorOr<Updated> updateResult = await _repository.UpdateAsync(customerResult.Value, cancellationToken);
        if (updateResult.IsError)
            return updateResult.Errors;

        return Result.Success;
    }
}
