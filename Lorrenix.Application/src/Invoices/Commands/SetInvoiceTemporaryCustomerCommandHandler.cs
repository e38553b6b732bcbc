/*
 * Replaces the customer on an existing invoice with a party snapshot built directly from the
 * request fields, rather than a link to a stored customer. The handler parses the ULID, loads the
 * invoice, builds the snapshot, applies it through the aggregate and then persists. Each step
 * returns its errors at once, so nothing is saved unless every step succeeds.
 */
using ErrorOr;
using Lorrenix.Domain.Invoices;
using Lorrenix.Domain.Invoices.ValueObjects;
using Synaptrix;
using Ulid = System.Ulid;

namespace Lorrenix.Application.Invoices.Commands;

internal sealed class SetInvoiceTemporaryCustomerCommandHandler(IInvoiceRepository repository)
    : IRequestHandler<SetInvoiceTemporaryCustomerCommand, ErrorOr<Success>>
{
    public async ValueTask<ErrorOr<Success>> Handle(SetInvoiceTemporaryCustomerCommand request, CancellationToken cancellationToken)
    {
        // A malformed id fails validation before any repository call is made.
        if (!Ulid.TryParse(request.InvoiceId, out var ulid))
            return Error.Validation("Invoice.Id", "L'identificatore fattura non è un ULID valido.");

        var invoiceResult = await repository.GetByIdAsync(new InvoiceId(ulid), cancellationToken);
        if (invoiceResult.IsError)
            return invoiceResult.Errors;

        // Inline PartySnapshot:
        var partyResult = PartySnapshot.Create(
            countryCode: request.CountryCode,
            vatId: request.VatId,
            fiscalCode: request.FiscalCode,
            companyName: request.CompanyName,
            firstName: request.FirstName,
            lastName: request.LastName,
            taxRegime: null,
            street: request.Street,
            streetNumber: request.StreetNumber,
            postalCode: request.PostalCode,
            city: request.City,
            province: request.Province,
            addressCountry: request.AddressCountry,
            email: request.Email,
            sdiCode: request.SdiCode,
            pecAddress: request.PecAddress);

        // Snapshot errors are returned before the invoice is touched. The tax regime is always
        // passed as null, so this command cannot set one.
        if (partyResult.IsError)
            return partyResult.Errors;

        var invoiceUpdate = invoiceResult.Value.SetCustomerSnapshot(partyResult.Value);
        if (invoiceUpdate.IsError)
            return invoiceUpdate.Errors;

        // SetCustomerSnapshot has already changed the loaded invoice in memory; this call stores
        // it, and a failure returns the repository's errors.
        var updateResult = await repository.UpdateAsync(invoiceResult.Value, cancellationToken);
        if (updateResult.IsError)
            return updateResult.Errors;

        return Result.Success;
    }
}
