using ErrorOr;
using Lorrenix.Domain.PurchaseInvoices;
using Synaptrix;

namespace Lorrenix.Application.PurchaseInvoices.Commands;

/// <summary>Takes a paid purchase invoice back to registered (still to be paid).</summary>
public sealed record MarkPurchaseInvoiceAsDueCommand(string PurchaseInvoiceId)
    : IRequest<ErrorOr<PurchaseInvoiceSummaryDto>>;

internal sealed class MarkPurchaseInvoiceAsDueCommandHandler
    : IRequestHandler<MarkPurchaseInvoiceAsDueCommand, ErrorOr<PurchaseInvoiceSummaryDto>>
{
    private readonly IPurchaseInvoiceRepository _repository;

    public MarkPurchaseInvoiceAsDueCommandHandler(IPurchaseInvoiceRepository repository)
    {
        _repository = repository;
    }

    public async ValueTask<ErrorOr<PurchaseInvoiceSummaryDto>> Handle(
        MarkPurchaseInvoiceAsDueCommand request,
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

        ErrorOr<Updated> transition = invoice.MarkAsDue();
        if (transition.IsError)
            return transition.Errors;

        ErrorOr<Updated> updated = await _repository.UpdateAsync(invoice, cancellationToken);
        if (updated.IsError)
            return updated.Errors;

        return PurchaseInvoiceMapper.ToSummary(invoice);
    }
}
