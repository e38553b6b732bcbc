using ErrorOr;
using Lorrenix.Domain.PurchaseInvoices;
using Synaptrix;

namespace Lorrenix.Application.PurchaseInvoices.Commands;

/// <summary>Sets a draft purchase invoice aside without registering it.</summary>
public sealed record DiscardPurchaseInvoiceCommand(string PurchaseInvoiceId)
    : IRequest<ErrorOr<PurchaseInvoiceSummaryDto>>;

internal sealed class DiscardPurchaseInvoiceCommandHandler
    : IRequestHandler<DiscardPurchaseInvoiceCommand, ErrorOr<PurchaseInvoiceSummaryDto>>
{
    private readonly IPurchaseInvoiceRepository _repository;

    public DiscardPurchaseInvoiceCommandHandler(IPurchaseInvoiceRepository repository)
    {
        _repository = repository;
    }

    /// <summary>
    /// This handler supplies only the Discard step. Everything else, including how the string id is
    /// handled, is left to PurchaseInvoiceTransition.ApplyAsync.
    /// </summary>
    public ValueTask<ErrorOr<PurchaseInvoiceSummaryDto>> Handle(
        DiscardPurchaseInvoiceCommand request,
        CancellationToken cancellationToken) =>
        PurchaseInvoiceTransition.ApplyAsync(_repository, request.PurchaseInvoiceId, invoice => invoice.Discard(), cancellationToken);
}
