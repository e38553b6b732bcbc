using ErrorOr;
using Lorrenix.Domain.Companies;
using Lorrenix.Domain.Customers;
using Lorrenix.Domain.PurchaseInvoices;
using Synaptrix;

namespace Lorrenix.Application.PurchaseInvoices.Commands;

/// <summary>
/// Checks both ids, starts the draft and stores it. Nothing is stored if any step fails.
/// </summary>
internal sealed class CreatePurchaseInvoiceCommandHandler
    : IRequestHandler<CreatePurchaseInvoiceCommand, ErrorOr<PurchaseInvoiceSummaryDto>>
{
    private readonly IPurchaseInvoiceRepository _repository;

    public CreatePurchaseInvoiceCommandHandler(IPurchaseInvoiceRepository repository)
    {
        _repository = repository;
    }

    public async ValueTask<ErrorOr<PurchaseInvoiceSummaryDto>> Handle(
        CreatePurchaseInvoiceCommand request,
        CancellationToken cancellationToken)
    {
        // The company id is checked first, so when both ids are invalid only the Company.Id error
        // comes back.
        if (!Ulid.TryParse(request.CompanyId, out var companyUlid))
            return Error.Validation("Company.Id", "L'identificatore azienda non è un ULID valido.");

        // The supplier is wrapped as a CustomerId, which is why its error code is Customer.Id.
        if (!Ulid.TryParse(request.SupplierId, out var supplierUlid))
            return Error.Validation("Customer.Id", "L'identificatore fornitore non è un ULID valido.");

        ErrorOr<PurchaseInvoice> created = PurchaseInvoice.Create(
            new CompanyId(companyUlid),
            new CustomerId(supplierUlid),
            request.SupplierDocumentNumber,
            request.IssueDate,
            request.Currency);

        if (created.IsError)
            return created.Errors;

        ErrorOr<PurchaseInvoice> added = await _repository.AddAsync(created.Value, cancellationToken);
        if (added.IsError)
            return added.Errors;

        // The summary is built from the invoice AddAsync returns, not from the one created above.
        return PurchaseInvoiceMapper.ToSummary(added.Value);
    }
}
