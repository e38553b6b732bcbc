/*
 * Adds one line to an existing invoice. The text id is parsed as a ULID, the invoice is loaded,
 * the unit price becomes Money in the invoice's currency, an InvoiceLine is built from the request
 * fields, then it is added to the invoice and the invoice is saved. Any failing step returns its
 * errors unchanged, and no later step runs.
 */
using ErrorOr;

using Lorrenix.Domain.Invoices.ValueObjects;

using Synaptrix;

namespace Lorrenix.Application.Invoices.Commands;

/// <summary>
/// VatNature, UnitOfMeasure and DiscountPercent default to null when a caller leaves them out, and
/// are passed to InvoiceLine.Create as they are.
/// </summary>
public sealed record AddInvoiceLineCommand(
    string InvoiceId,
    int LineNumber,
    string Description,
    decimal Quantity,
    decimal UnitPrice,
    decimal VatRate,
    string? VatNature = null,
    string? UnitOfMeasure = null,
    decimal? DiscountPercent = null) : IRequest<ErrorOr<Success>>;

internal sealed class AddInvoiceLineCommandHandler : IRequestHandler<AddInvoiceLineCommand, ErrorOr<Success>>
{
    private readonly Domain.Invoices.IInvoiceRepository _repository;

    public AddInvoiceLineCommandHandler(Domain.Invoices.IInvoiceRepository repository) => _repository = repository;

    public async ValueTask<ErrorOr<Success>> Handle(AddInvoiceLineCommand request, CancellationToken cancellationToken)
    {
        if (!Ulid.TryParse(request.InvoiceId, out Ulid id))
        {
            return Error.Validation("Invoice.Id", "L'identificatore fornito non è un ULID valido.");
        }

        var invoiceResult = await _repository.GetByIdAsync(new Domain.Invoices.InvoiceId(id), cancellationToken);
        if (invoiceResult.IsError)
        {
            return invoiceResult.Errors;
        }

        var invoice = invoiceResult.Value;

        // The currency comes from the loaded invoice rather than the request, which is why the
        // invoice must be loaded before the price can be built.
        var priceResult = Money.Create(request.UnitPrice, invoice.Currency);
        if (priceResult.IsError)
        {
            return priceResult.Errors;
        }

        var lineResult = InvoiceLine.Create(
            request.LineNumber,
            request.Description,
            request.Quantity,
            priceResult.Value,
            request.VatRate,
            request.VatNature,
            request.UnitOfMeasure,
            request.DiscountPercent);

        if (lineResult.IsError)
        {
            return lineResult.Errors;
        }

        // AddLine can still reject a valid line against the invoice's own state, and its errors
        // stop the save.
        var addLineResult = invoice.AddLine(lineResult.Value);
        if (addLineResult.IsError)
        {
            return addLineResult.Errors;
        }

        var updateResult = await _repository.UpdateAsync(invoice, cancellationToken);
        return updateResult.IsError
            ? updateResult.Errors
            : Result.Success;
    }
}
