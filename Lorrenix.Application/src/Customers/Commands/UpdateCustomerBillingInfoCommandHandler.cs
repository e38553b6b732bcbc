/*
 * Updates one customer's billing info. The string id is parsed as a ULID and the customer is
 * loaded. The optional fiscal code and Italian VAT number are each validated into value objects,
 * then combined with the SDI code and PEC address by BillingInfo.Create. The aggregate applies the
 * result and the repository's UpdateAsync outcome becomes the handler's result. The first failing
 * step returns its errors, and UpdateAsync is not reached.
 */
using ErrorOr;

using Lorrenix.Domain.Customers;
using Lorrenix.Domain.Customers.ValueObjects;
using Lorrenix.Domain.Repositories;

using Synaptrix;

namespace Lorrenix.Application.Customers.Commands;

internal sealed class UpdateCustomerBillingInfoCommandHandler : IRequestHandler<UpdateCustomerBillingInfoCommand, ErrorOr<Updated>>
{
    private readonly ICustomerRepository _repository;

    public UpdateCustomerBillingInfoCommandHandler(ICustomerRepository repository)
    {
        _repository = repository;
    }

    public async ValueTask<ErrorOr<Updated>> Handle(UpdateCustomerBillingInfoCommand request, CancellationToken cancellationToken)
    {
        if (!Ulid.TryParse(request.CustomerId, out var ulid))
            return Error.Validation("Customer.Id", "L'identificatore fornito non è un ULID valido.");

        var customerId = new CustomerId(ulid);
        var existing = await _repository.GetByIdAsync(customerId, cancellationToken);

        if (existing.IsError)
            return existing.Errors;

        // A null fiscal code or VAT number is passed on as null rather than validated, leaving
        // BillingInfo.Create to accept or reject its absence.
        FiscalCode? fiscalCode = null;
        if (request.FiscalCode is not null)
        {
            var fc = FiscalCode.Create(request.FiscalCode);
            if (fc.IsError) return fc.Errors;
            fiscalCode = fc.Value;
        }

        VatNumber? vatNumber = null;
        if (request.VatNumber is not null)
        {
            var vat = VatNumber.CreateItalian(request.VatNumber);
            if (vat.IsError) return vat.Errors;
            vatNumber = vat.Value;
        }

        var billingInfoResult = BillingInfo.Create(
            fiscalCode,
            vatNumber,
            request.SdiCode,
            request.PecAddress);

        if (billingInfoResult.IsError)
            return billingInfoResult.Errors;

        var updateResult = existing.Value.UpdateBillingInfo(billingInfoResult.Value);

        if (updateResult.IsError)
            return updateResult.Errors;

        return await _repository.UpdateAsync(existing.Value, cancellationToken);
    }
}
