/*
 * Renames an existing customer: the identifier is parsed as a ULID, the customer is loaded, the
 * new name is validated by CompanyName.Create and applied through UpdateCompanyName, and the
 * customer is then saved.
 */
using ErrorOr;
using Synaptrix;
using Lorrenix.Domain.Customers;
using Lorrenix.Domain.Customers.ValueObjects;

namespace Lorrenix.Application.Customers.Commands;

public sealed record UpdateCompanyNameCommand(
    string CustomerId,
    string CompanyName
) : IRequest<ErrorOr<Updated>>;

internal sealed class UpdateCompanyNameCommandHandler : IRequestHandler<UpdateCompanyNameCommand, ErrorOr<Updated>>
{
    private readonly ICustomerRepository _repository;

    public UpdateCompanyNameCommandHandler(ICustomerRepository repository)
    {
        _repository = repository;
    }

    public async ValueTask<ErrorOr<Updated>> Handle(UpdateCompanyNameCommand request,
        CancellationToken cancellationToken)
    {
        if (!Ulid.TryParse(request.CustomerId, out var ulid))
            return Error.Validation("Customer.Id", "L'identificatore fornito non è un ULID valido.");

        var customerId = new CustomerId(ulid);
        var customerResult = await _repository.GetByIdAsync(customerId, cancellationToken);
        if (customerResult.IsError) return customerResult.Errors;

        // An invalid name returns its validation errors after the load but before the customer is
        // changed.
        var companyNameResult = CompanyName.Create(request.CompanyName);
        if (companyNameResult.IsError) return companyNameResult.Errors;

        var updateResult = customerResult.Value.UpdateCompanyName(companyNameResult.Value);
        if (updateResult.IsError) return updateResult.Errors;

        // The repository's result is returned as is, so a save error or its Updated value reaches
        // the caller directly.
        return await _repository.UpdateAsync(customerResult.Value, cancellationToken);
    }
}
