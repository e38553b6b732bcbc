using ErrorOr;
using Lorrenix.Domain.PurchaseInvoices;
using Synaptrix;

namespace Lorrenix.Application.PurchaseInvoices.Commands;

/// <summary>
/// Loads a purchase invoice, applies the paid transition and saves it. Every failure comes back as
/// ErrorOr errors, not as an exception from this handler.
/// </summary>
internal sealed class MarkPurchaseInvoiceAsPaidCommandHandler
    : IRequestHandler<MarkPurchaseInvoiceAsPaidCommand, ErrorOr<PurchaseInvoiceSummaryDto>>
{
    private readonly IPurchaseInvoiceRepository _repository;

    public MarkPurchaseInvoiceAsPaidCommandHandler(IPurchaseInvoiceRepository repository)
    {
        _repository = repository;
    }

    public async ValueTask<ErrorOr<PurchaseInvoiceSummaryDto>> Handle(
        MarkPurchaseInvoiceAsPaidCommand request,
        CancellationToken cancellationToken)
    {
        if (!Ulid.TryParse(request.PurchaseInvoiceId, out var ulid))
            return Error.Validation(
                "PurchaseInvoice.Id",
                "L'identificatore fattura non è un ULID valido.");

        ErrorOr<PurchaseInvoice> fetched = await _repository.GetByIdAsync(
            new PurchaseInvoiceId(ulid),
            cancellationToken);

        if (fetched.IsError)
            return fetched.Errors;

        PurchaseInvoice invoice = fetched.Value;

        // The domain rule runs before UpdateAsync, so a rejected transition leaves storage
        // unchanged.
        ErrorOr<Updated> transition = invoice.MarkAsPaid();
        if (transition.IsError)
            return transition.Errors;

        ErrorOr<Updated> updated = await _repository.UpdateAsync(invoice, cancellationToken);
        if (updated.IsError)
            return updated.Errors;

        // The summary is built from the in-memory invoice, not from a fresh read.
        return PurchaseInvoiceMapper.ToSummary(invoice);
    }
}
