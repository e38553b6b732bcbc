using ErrorOr;
using Lorrenix.Domain.PurchaseInvoices;
using Synaptrix;

namespace Lorrenix.Application.PurchaseInvoices.Commands;

/// <summary>Takes a paid purchase invoice back to registered (still to be paid).</summary>
public sealed record MarkPurchaseInvoiceAsDueCommand(string PurchaseInvoiceId)
    : IRequest<ErrorOr<PurchaseInvoiceSummaryDto>>;

/// <summary>
/// Shares PurchaseInvoiceTransition with the register and paid handlers, so id parsing, loading and
/// saving behave alike. Only the rule in MarkAsDue differs.
/// </summary>
internal sealed class MarkPurchaseInvoiceAsDueCommandHandler
    : IRequestHandler<MarkPurchaseInvoiceAsDueCommand, ErrorOr<PurchaseInvoiceSummaryDto>>
{
    private readonly IPurchaseInvoiceRepository _repository;

    public MarkPurchaseInvoiceAsDueCommandHandler(IPurchaseInvoiceRepository repository)
    {
        _repository = repository;
    }

    public ValueTask<ErrorOr<PurchaseInvoiceSummaryDto>> Handle(
        MarkPurchaseInvoiceAsDueCommand request,
        CancellationToken cancellationToken) =>
        PurchaseInvoiceTransition.ApplyAsync(_repository, request.PurchaseInvoiceId, invoice => invoice.MarkAsDue(), cancellationToken);
}
