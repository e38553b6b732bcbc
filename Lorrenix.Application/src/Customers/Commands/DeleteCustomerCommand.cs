/*
 * Deletes a customer by its string identifier: the handler parses the text as a ULID, wraps it in
 * a CustomerId and returns the repository's DeleteAsync result unchanged.
 */
using ErrorOr;
using Synaptrix;
using Lorrenix.Domain.Customers;

namespace Lorrenix.Application.Customers.Commands;

public sealed record DeleteCustomerCommand(string CustomerId) : IRequest<ErrorOr<Deleted>>;

internal sealed class DeleteCustomerCommandHandler : IRequestHandler<DeleteCustomerCommand, ErrorOr<Deleted>>
{
    private readonly ICustomerRepository _repository;

    public DeleteCustomerCommandHandler(ICustomerRepository repository)
    {
        _repository = repository;
    }

    public async ValueTask<ErrorOr<Deleted>> Handle(DeleteCustomerCommand request, CancellationToken cancellationToken)
    {
        // Text that does not parse as a ULID returns a validation error keyed Customer.Id before
        // the repository is called.
        if (!Ulid.TryParse(request.CustomerId, out var ulid))
            return Error.Validation("Customer.Id", "L'identificatore fornito non è un ULID valido.");

        var customerId = new CustomerId(ulid);
        return await _repository.DeleteAsync(customerId, cancellationToken);
    }
}
