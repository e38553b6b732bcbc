/*
 * Marks a purchase invoice as paid by handing the repository, the string id and the MarkAsPaid
 * transition to PurchaseInvoiceTransition.ApplyAsync, whose result is returned unchanged.
 */
using ErrorOr;
using Lorrenix.Domain.PurchaseInvoices;
using Synaptrix;

namespace Lorrenix.Application.PurchaseInvoices.Commands;

internal sealed class MarkPurchaseInvoiceAsPaidCommandHandler
    : IRequestHandler<MarkPurchaseInvoiceAsPaidCommand, ErrorOr<PurchaseInvoiceSummaryDto>>
{
    private readonly IPurchaseInvoiceRepository _repository;

    public MarkPurchaseInvoiceAsPaidCommandHandler(IPurchaseInvoiceRepository repository)
    {
        _repository = repository;
    }

    /// <summary>
    /// The handler adds no checks of its own, since everything beyond choosing the transition is
    /// delegated.
    /// </summary>
    public ValueTask<ErrorOr<PurchaseInvoiceSummaryDto>> Handle(
        MarkPurchaseInvoiceAsPaidCommand request,
        CancellationToken cancellationToken) =>
        PurchaseInvoiceTransition.ApplyAsync(_repository, request.PurchaseInvoiceId, invoice => invoice.MarkAsPaid(), cancellationToken);
}
