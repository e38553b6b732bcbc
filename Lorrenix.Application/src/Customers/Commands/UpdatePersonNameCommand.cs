/*
 * Renames a person customer. The handler parses the id as a ULID, loads the customer and builds a
 * PersonName value object from the first and last name. The aggregate then applies the name and
 * the result is saved through the repository. Each step returns its errors at the first failure,
 * and no UpdateAsync call is made in that case.
 */
using ErrorOr;

using Lorrenix.Domain.Customers;
using Lorrenix.Domain.Repositories;

using Synaptrix;

namespace Lorrenix.Application.Customers.Commands;

public sealed record UpdatePersonNameCommand(
    string CustomerId,
    string FirstName,
    string LastName) : IRequest<ErrorOr<Updated>>;

internal sealed class UpdatePersonNameCommandHandler : IRequestHandler<UpdatePersonNameCommand, ErrorOr<Updated>>
{
    private readonly ICustomerRepository _repository;

    public UpdatePersonNameCommandHandler(ICustomerRepository repository)
    {
        _repository = repository;
    }

    public async ValueTask<ErrorOr<Updated>> Handle(UpdatePersonNameCommand request, CancellationToken cancellationToken)
    {
        if (!Ulid.TryParse(request.CustomerId, out var ulid))
            return Error.Validation("Customer.Id", "L'identificatore fornito non è un ULID valido.");

        var customerId = new CustomerId(ulid);
        var existing = await _repository.GetByIdAsync(customerId, cancellationToken);

        if (existing.IsError)
            return existing.Errors;

        var nameResult = Lorrenix.Domain.Customers.ValueObjects.PersonName.Create(
            request.FirstName,
            request.LastName);

        if (nameResult.IsError)
            return nameResult.Errors;

        // UpdatePersonName returns an ErrorOr, so the aggregate itself can refuse the change, and
        // that refusal is returned before the save.
        var updateResult = existing.Value.UpdatePersonName(nameResult.Value);

        if (updateResult.IsError)
            return updateResult.Errors;

        return await _repository.UpdateAsync(existing.Value, cancellationToken);
    }
}
