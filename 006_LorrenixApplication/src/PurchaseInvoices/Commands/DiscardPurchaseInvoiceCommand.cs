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

    public async ValueTask<ErrorOr<PurchaseInvoiceSummaryDto>> Handle(
        DiscardPurchaseInvoiceCommand request,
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

        ErrorOr<Updated> transition = invoice.Discard();
        if (transition.IsError)
            return transition.Errors;

        ErrorOr<Updated> updated = await _repository.UpdateAsync(invoice, cancellationToken);
        if (updated.IsError)
            return updated.Errors;

        return PurchaseInvoiceMapper.ToSummary(invoice);
    }
}
