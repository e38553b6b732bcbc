using ErrorOr;
using Lorrenix.Domain.Companies;
using Lorrenix.Domain.Customers;
using Lorrenix.Domain.Customers.ValueObjects;
using Lorrenix.Domain.Invoices.ValueObjects;
using Lorrenix.Domain.PurchaseInvoices;
using Synaptrix;

namespace Lorrenix.Application.PurchaseInvoices.Commands;

/// <summary>
/// Imports the received invoices still pending at the importer named by <paramref name="ImporterKey"/>;
/// the result is how many new purchase invoices were stored.
/// </summary>
public sealed record ImportPurchaseInvoicesCommand(string CompanyId, string ImporterKey)
    : IRequest<ErrorOr<int>>;

/// <summary>
/// Fetches the pending invoices from the chosen importer and stores each one not already held
/// (same supplier document number and issue date) as a draft. With
/// <see cref="PurchaseInvoiceImportOptions.AutoSaveSupplierAnagrafica"/> the supplier is linked to
/// the customer with its VAT number or fiscal code, or saved as a new supplier.
/// </summary>
internal sealed class ImportPurchaseInvoicesCommandHandler
    : IRequestHandler<ImportPurchaseInvoicesCommand, ErrorOr<int>>
{
    private readonly IEnumerable<IPurchaseInvoiceImporter> _importers;
    private readonly IPurchaseInvoiceRepository _repository;
    private readonly ICustomerRepository _customers;
    private readonly PurchaseInvoiceImportOptions _options;

    public ImportPurchaseInvoicesCommandHandler(
        IEnumerable<IPurchaseInvoiceImporter> importers,
        IPurchaseInvoiceRepository repository,
        ICustomerRepository customers,
        PurchaseInvoiceImportOptions options)
    {
        _importers = importers;
        _repository = repository;
        _customers = customers;
        _options = options;
    }

    public async ValueTask<ErrorOr<int>> Handle(
        ImportPurchaseInvoicesCommand request,
        CancellationToken cancellationToken)
    {
        if (!Ulid.TryParse(request.CompanyId, out var ulid))
            return Error.Validation("Company.Id", "L'identificatore azienda non è un ULID valido.");

        var importer = _importers.FirstOrDefault(i => i.ImporterKey == request.ImporterKey);
        if (importer is null)
            return Error.NotFound("PurchaseInvoice.Importer", $"Nessun importatore '{request.ImporterKey}' disponibile.");

        var companyId = new CompanyId(ulid);
        var pending = await importer.FetchPendingAsync(companyId, cancellationToken);
        if (pending.IsError)
            return pending.Errors;

        var imported = 0;
        foreach (var dto in pending.Value)
        {
            if (await _repository.ExistsBySupplierDocumentNumberAsync(
                    companyId, dto.SupplierDocumentNumber, dto.IssueDate, cancellationToken))
                continue;

            CustomerId? supplierId = null;
            if (_options.AutoSaveSupplierAnagrafica && dto.Supplier is not null)
            {
                var supplier = await SaveSupplierAsync(dto.Supplier, cancellationToken);
                if (supplier.IsError)
                    return supplier.Errors;
                supplierId = supplier.Value;
            }

            var lines = dto.Lines.Select(l => new PurchaseInvoiceLine(
                LineNumber: l.LineNumber,
                Description: l.Description,
                Quantity: l.Quantity,
                UnitOfMeasure: l.UnitOfMeasure,
                UnitPrice: Money.Of(l.UnitPrice, l.Currency),
                VatRate: l.VatRate,
                VatNature: l.VatNature,
                DiscountPercent: l.DiscountPercent));

            var invoice = PurchaseInvoice.Import(
                companyId,
                dto.Supplier,
                supplierId,
                dto.SupplierDocumentNumber,
                dto.IssueDate,
                dto.ReceiptDate,
                dto.Currency,
                dto.XmlContent,
                dto.ImportSource,
                lines);
            if (invoice.IsError)
                return invoice.Errors;

            var added = await _repository.AddAsync(invoice.Value, cancellationToken);
            if (added.IsError)
                return added.Errors;

            imported++;
        }

        return imported;
    }

    /// <summary>
    /// Finds the supplier by VAT number, then by fiscal code, and marks it as supplier; otherwise
    /// saves it as a new supplier. A supplier whose name cannot make a customer stays unlinked.
    /// </summary>
    private async Task<ErrorOr<CustomerId?>> SaveSupplierAsync(PartySnapshot party, CancellationToken ct)
    {
        // The importers give the VAT id with its country, e.g. "IT01234567890".
        var vat = party.VatId is { Length: > 2 } vatId ? VatNumber.Create(vatId[..2], vatId[2..]) : (ErrorOr<VatNumber>?)null;
        var fiscalCode = party.FiscalCode is { Length: > 0 } cf ? FiscalCode.Create(cf) : (ErrorOr<FiscalCode>?)null;

        ErrorOr<Customer>? found = null;
        if (vat is { IsError: false })
            found = await _customers.GetByVatNumberAsync(vat.Value.Value, ct);
        if (found is not { IsError: false } && fiscalCode is { IsError: false })
            found = await _customers.GetByFiscalCodeAsync(fiscalCode.Value.Value, ct);

        if (found is { IsError: false })
        {
            var existing = found.Value.Value;
            if (existing.IsSupplier)
                return existing.Id;
            existing.SetIsSupplier(true);
            var updated = await _customers.UpdateAsync(existing, ct);
            return updated.IsError ? updated.Errors : existing.Id;
        }

        var billing = BillingInfo.Create(
            fiscalCode is { IsError: false } ? fiscalCode.Value.Value : null,
            vat is { IsError: false } ? vat.Value.Value : null,
            party.SdiCode,
            party.PecAddress);

        ErrorOr<Customer> created;
        if (party.CompanyName is { Length: > 0 } companyName)
        {
            var name = CompanyName.Create(companyName);
            if (name.IsError) return (CustomerId?)null;
            created = Customer.CreateCompany(CustomerId.New(), name.Value, billing.IsError ? null : billing.Value);
        }
        else
        {
            var name = PersonName.Create(party.FirstName ?? string.Empty, party.LastName ?? string.Empty);
            if (name.IsError) return (CustomerId?)null;
            created = Customer.CreatePerson(CustomerId.New(), name.Value, billingInfo: billing.IsError ? null : billing.Value);
        }
        if (created.IsError)
            return (CustomerId?)null;

        created.Value.SetIsSupplier(true);
        var added = await _customers.AddAsync(created.Value, ct);
        return added.IsError ? added.Errors : created.Value.Id;
    }
}
