/*
 * Moves a stored invoice to the ready-to-send state after attaching supplier and customer
 * snapshots built from current master data. The handler parses the id and loads the invoice. It
 * then loads the single company record, whose supplier data becomes one PartySnapshot, and takes
 * the customer either from the customer repository or from the snapshot already on the invoice.
 * Both snapshots go to SetParties, the state change is applied, and only then is the invoice
 * written back with UpdateAsync. Every step returns the first failing ErrorOr result unchanged, so
 * nothing is persisted unless all earlier steps succeed.
 */
using ErrorOr;
using Synaptrix;
using Lorrenix.Domain.Companies;
using Lorrenix.Domain.Invoices;
using Lorrenix.Domain.Invoices.ValueObjects;
using Lorrenix.Domain.Customers;
using Lorrenix.Domain.Customers.ValueObjects;

namespace Lorrenix.Application.Invoices.Commands;

internal sealed class MarkInvoiceReadyToSendCommandHandler(
    IInvoiceRepository invoiceRepository,
    ICompanyRepository companyRepository,
    ICustomerRepository customerRepository)
    : IRequestHandler<MarkInvoiceReadyToSendCommand, ErrorOr<Success>>
{
    public async ValueTask<ErrorOr<Success>> Handle(
        MarkInvoiceReadyToSendCommand request,
        CancellationToken cancellationToken)
    {
        // A malformed id is rejected before any repository call is made.
        if (!Ulid.TryParse(request.InvoiceId, out var ulid))
        {
            return Error.Validation(
                code: "Invoice.Id",
                description: "L'identificatore fornito non è un ULID valido.");
        }

        var getResult = await invoiceRepository.GetByIdAsync(new InvoiceId(ulid), cancellationToken);

        if (getResult.IsError)
        {
            return getResult.Errors;
        }

        var invoice = getResult.Value;

        // Carica Company singleton e deriva supplier snapshot
        var companyResult = await companyRepository.GetAsync(cancellationToken);

        if (companyResult.IsError)
        {
            return companyResult.Errors;
        }

        // GetAsync can succeed with a null value when no company exists; that case is reported as
        // NotFound rather than as a repository error.
        if (companyResult.Value is null)
        {
            return Error.NotFound(
                code: "Company.NotFound",
                description: "Nessuna azienda configurata. Configurare i dati aziendali prima di procedere.");
        }

        var supplierInfo = companyResult.Value.SupplierInfo;

        // A company record can exist without supplier data, and no supplier snapshot can be built
        // from it, so this is a validation error.
        if (supplierInfo is null)
        {
            return Error.Validation(
                code: "Company.SupplierInfo",
                description: "I dati del cedente/prestatore non sono ancora stati configurati nell'azienda.");
        }

        var supplierSnapshotResult = PartySnapshot.Create(
            countryCode: supplierInfo.CountryCode,
            vatId: supplierInfo.VatId,
            fiscalCode: supplierInfo.FiscalCode,
            companyName: supplierInfo.CompanyName,
            firstName: supplierInfo.FirstName,
            lastName: supplierInfo.LastName,
            taxRegime: supplierInfo.TaxRegime,
            street: supplierInfo.Street,
            streetNumber: supplierInfo.StreetNumber,
            postalCode: supplierInfo.PostalCode,
            city: supplierInfo.City,
            province: supplierInfo.Province,
            addressCountry: supplierInfo.Country);

        if (supplierSnapshotResult.IsError)
        {
            return supplierSnapshotResult.Errors;
        }

        // Deriva customer snapshot: se CustomerId è valorizzato carica dal repository,
        // altrimenti usa il Customer inline della fattura già popolato.
        PartySnapshot customerSnapshot;
        // A CustomerId takes precedence: when it is set, any inline customer snapshot on the
        // invoice is ignored and replaced by one rebuilt from the stored customer.
        if (invoice.CustomerId is not null)
        {
            var customerResult = await customerRepository.GetByIdAsync(invoice.CustomerId, cancellationToken);

            if (customerResult.IsError)
            {
                return customerResult.Errors;
            }

            var customer = customerResult.Value;

            // Takes the first billing address and falls back to the first address of any type. For
            // addresses [Shipping, Billing] the Billing one is used, for [Shipping] alone the
            // Shipping one, and an empty list fails just below.
            var address = customer.Addresses.FirstOrDefault(a => a.Type == AddressType.Billing)
                          ?? customer.Addresses.FirstOrDefault();

            if (address is null)
            {
                return Error.Validation(
                    code: "Customer.Address",
                    description: "Il cliente selezionato non ha un indirizzo configurato.");
            }

            var vatNumber = customer.BillingInfo?.VatNumber;

            // With no billing info or no VAT number, countryCode falls back to "IT" and vatId is
            // passed as null; taxRegime is always null for customers.
            var snapshotResult = PartySnapshot.Create(
                countryCode: vatNumber?.CountryCode ?? "IT",
                vatId: vatNumber?.Number,
                fiscalCode: customer.BillingInfo?.FiscalCode?.Value,
                companyName: customer.CompanyName?.Name,
                firstName: customer.PersonName?.FirstName,
                lastName: customer.PersonName?.LastName,
                taxRegime: null,
                street: address.Street,
                streetNumber: address.StreetNumber,
                postalCode: address.PostalCode,
                city: address.City,
                province: address.Province,
                addressCountry: address.Country,
                sdiCode: customer.BillingInfo?.SdiCode,
                pecAddress: customer.BillingInfo?.PecAddress);

            if (snapshotResult.IsError)
            {
                return snapshotResult.Errors;
            }

            customerSnapshot = snapshotResult.Value;
        }
        else if (invoice.Customer is not null)
        {
            // Cliente inline già valorizzato nell'invoice.
            customerSnapshot = invoice.Customer;
        }
        else
        {
            return Error.Validation(
                code: "Invoice.Customer",
                description: "Nessun cliente associato alla fattura. Selezionare un cliente dall'anagrafica oppure inserire i dati di un cliente occasionale.");
        }

        // Snapshots are attached before the status change, so MarkReadyToSend runs against the
        // invoice with both parties already set.
        var setPartiesResult = invoice.SetParties(supplierSnapshotResult.Value, customerSnapshot);

        if (setPartiesResult.IsError)
        {
            return setPartiesResult.Errors;
        }

        var transitionResult = invoice.MarkReadyToSend();

        if (transitionResult.IsError)
        {
            return transitionResult.Errors;
        }

        // SetParties and MarkReadyToSend changed the invoice in memory; this call stores those
        // changes, and it is skipped whenever an earlier step failed.
        var updateResult = await invoiceRepository.UpdateAsync(invoice, cancellationToken);

        if (updateResult.IsError)
        {
            return updateResult.Errors;
        }

        return Result.Success;
    }
}
