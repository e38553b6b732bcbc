/*
 * Sets or clears a customer's supplier flag. The string id is parsed as a ULID, the customer is
 * loaded, SetIsSupplier is applied and the customer is saved, returning either the first error met
 * or the repository's update result.
 */
using ErrorOr;
using Lorrenix.Domain.Customers;
using Synaptrix;

namespace Lorrenix.Application.PurchaseInvoices.Commands;

public sealed record SetCustomerIsSupplierCommand(
    string CustomerId,
    bool IsSupplier) : IRequest<ErrorOr<Updated>>;

internal sealed class SetCustomerIsSupplierCommandHandler
    : IRequestHandler<SetCustomerIsSupplierCommand, ErrorOr<Updated>>
{
    private readonly ICustomerRepository _repository;

    public SetCustomerIsSupplierCommandHandler(ICustomerRepository repository)
    {
        _repository = repository;
    }

    public async ValueTask<ErrorOr<Updated>> Handle(
        SetCustomerIsSupplierCommand request,
        CancellationToken cancellationToken)
    {
        if (!Ulid.TryParse(request.CustomerId, out var ulid))
            return Error.Validation("Customer.Id", "L'identificatore cliente non è un ULID valido.");

        ErrorOr<Customer> fetched = await _repository.GetByIdAsync(new CustomerId(ulid), cancellationToken);
        if (fetched.IsError)
            return fetched.Errors;

        Customer customer = fetched.Value;

        // A domain rejection returns before UpdateAsync, so the stored customer is left unchanged.
        ErrorOr<Updated> setResult = customer.SetIsSupplier(request.IsSupplier);
        if (setResult.IsError)
            return setResult.Errors;

        // The repository result is returned directly, so save errors reach the caller.
        return await _repository.UpdateAsync(customer, cancellationToken);
    }
}
