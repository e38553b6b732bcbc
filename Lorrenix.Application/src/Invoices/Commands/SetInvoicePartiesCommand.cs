/*
 * Defines a command that refreshes the supplier and customer snapshots stored on an invoice, and
 * its handler. The supplier snapshot is built from SupplierInfo on the Company returned by
 * GetAsync, not from the selected-company preference. The customer snapshot is rebuilt from the
 * catalog when the invoice links a CustomerId, or else the existing provisional snapshot is kept.
 * Both snapshots are then passed to SetParties and the invoice is saved. Each failure returns its
 * errors unchanged and stops before saving.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using ErrorOr;

using Lorrenix.Domain.Companies;
using Lorrenix.Domain.Companies.ValueObjects;
using Lorrenix.Domain.Customers;
using Lorrenix.Domain.Customers.ValueObjects;
using Lorrenix.Domain.Invoices;
using Lorrenix.Domain.Invoices.ValueObjects;

using Synaptrix;

namespace Lorrenix.Application.Invoices.Commands
{
  /// <summary>
  /// Carries only the invoice id. All party data is read from the repositories when the command is
  /// handled.
  /// </summary>
  public sealed record SetInvoicePartiesCommand(string InvoiceId) : IRequest<ErrorOr<Success>>;

  internal sealed class SetInvoicePartiesCommandHandler : IRequestHandler<SetInvoicePartiesCommand, ErrorOr<Success>>
  {
    private readonly IInvoiceRepository _invoiceRepository;
    private readonly ICompanyRepository _companyRepository;
    private readonly ICustomerRepository _customerRepository;

    public SetInvoicePartiesCommandHandler(
      IInvoiceRepository invoiceRepository,
      ICompanyRepository companyRepository,
      ICustomerRepository customerRepository)
    {
      _invoiceRepository = invoiceRepository;
      _companyRepository = companyRepository;
      _customerRepository = customerRepository;
    }

    public async ValueTask<ErrorOr<Success>> Handle(SetInvoicePartiesCommand request, CancellationToken cancellationToken)
    {
      if (!Ulid.TryParse(request.InvoiceId, out var ulid))
      {
        return Error.Validation("Invoice.Id", "L'identificatore fattura non è un ULID valido.");
      }

      var invoiceResult = await _invoiceRepository.GetByIdAsync(new InvoiceId(ulid), cancellationToken);
      if (invoiceResult.IsError)
      {
        return invoiceResult.Errors;
      }

      var invoice = invoiceResult.Value;

      // Build supplier snapshot from the singleton Company aggregate.
      var companyResult = await _companyRepository.GetAsync(cancellationToken);
      if (companyResult.IsError)
      {
        return companyResult.Errors;
      }
      // GetAsync can succeed with a null value, and that case is treated as not found.
      if (companyResult.Value is null)
      {
        return Error.NotFound("Company.NotFound", "Nessuna azienda configurata.");
      }

      var supplierInfo = companyResult.Value.SupplierInfo;
      // A company can exist without supplier data. The invoice cannot get parties until that data
      // is filled in.
      if (supplierInfo is null)
      {
        return Error.Validation("Company.SupplierInfo", "I dati del cedente/prestatore non sono ancora stati configurati.");
      }

      // No email, SDI code or PEC is passed for the supplier. SendInvoiceCommandHandler reads SDI
      // code and PEC from the customer snapshot only.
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

      // Resolve PartySnapshot for the customer: either from the catalog or from the provisional field.
      PartySnapshot customerSnapshot;
      // A linked catalog customer takes precedence, so its fresh data overwrites any provisional
      // snapshot already on the invoice.
      if (invoice.CustomerId is not null)
      {
        var customerResult = await _customerRepository.GetByIdAsync(invoice.CustomerId, cancellationToken);
        if (customerResult.IsError)
        {
          return customerResult.Errors;
        }

        var customer = customerResult.Value;
        // The registered office is preferred. Otherwise the first address of any type is used, so
        // a customer whose only address has another type still gets a snapshot.
        var address = customer.Addresses.FirstOrDefault(a => a.Type == AddressType.RegisteredOffice)
                      ?? customer.Addresses.FirstOrDefault();
        if (address is null)
        {
          return Error.Validation("Customer.Address", "Il cliente non ha un indirizzo configurato.");
        }

        var vatNumber = customer.BillingInfo?.VatNumber;
        // Without a VAT number the country code defaults to "IT" and vatId is null. The SDI code
        // and PEC copied here later decide the transmission format and destination when the
        // invoice is sent.
        var customerSnapshotResult = PartySnapshot.Create(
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
          email: null,
          sdiCode: customer.BillingInfo?.SdiCode,
          pecAddress: customer.BillingInfo?.PecAddress);
        if (customerSnapshotResult.IsError)
        {
          return customerSnapshotResult.Errors;
        }

        customerSnapshot = customerSnapshotResult.Value;
      }
      else if (invoice.Customer is not null)
      {
        // The provisional snapshot is reused as it is, without being rebuilt through
        // PartySnapshot.Create.
        customerSnapshot = invoice.Customer;
      }
      else
      {
        return Error.Validation("Invoice.Customer", "Nessun cliente associato. Selezionare un cliente dall'anagrafica oppure impostare un cliente temporaneo.");
      }

      // SetParties can still reject the pair, and in that case the invoice is not saved.
      var partiesResult = invoice.SetParties(supplierSnapshotResult.Value, customerSnapshot);
      if (partiesResult.IsError)
      {
        return partiesResult.Errors;
      }

      var updateResult = await _invoiceRepository.UpdateAsync(invoice, cancellationToken);
      if (updateResult.IsError)
      {
        return updateResult.Errors;
      }

      return Result.Success;
    }
  }
}
