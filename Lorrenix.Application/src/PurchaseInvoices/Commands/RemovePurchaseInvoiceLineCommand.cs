/*
 * Removes a line from a purchase invoice and returns the updated detail view. The handler parses
 * the string id as a ULID, loads the invoice, applies RemoveLine on the domain object, saves it
 * with UpdateAsync and maps it to a detail DTO. The first error at any step is returned and the
 * later steps are skipped.
 */
using ErrorOr;
using Lorrenix.Domain.PurchaseInvoices;
using Synaptrix;

namespace Lorrenix.Application.PurchaseInvoices.Commands;

public sealed record RemovePurchaseInvoiceLineCommand(
    string PurchaseInvoiceId,
    int LineNumber) : IRequest<ErrorOr<PurchaseInvoiceDetailDto>>;

internal sealed class RemovePurchaseInvoiceLineCommandHandler
    : IRequestHandler<RemovePurchaseInvoiceLineCommand, ErrorOr<PurchaseInvoiceDetailDto>>
{
    private readonly IPurchaseInvoiceRepository _repository;

    public RemovePurchaseInvoiceLineCommandHandler(IPurchaseInvoiceRepository repository)
    {
        _repository = repository;
    }

    public async ValueTask<ErrorOr<PurchaseInvoiceDetailDto>> Handle(
        RemovePurchaseInvoiceLineCommand request,
        CancellationToken cancellationToken)
    {
        // A malformed id fails validation before any repository call.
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

        // Checking LineNumber is left to the domain method, and on error nothing is saved.
        ErrorOr<Updated> removed = invoice.RemoveLine(request.LineNumber);
        if (removed.IsError)
            return removed.Errors;

        ErrorOr<Updated> updated = await _repository.UpdateAsync(invoice, cancellationToken);
        if (updated.IsError)
            return updated.Errors;

        return PurchaseInvoiceMapper.ToDetail(invoice);
    }
}
