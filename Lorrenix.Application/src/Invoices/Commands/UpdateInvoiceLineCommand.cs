/*
 * Replaces one line of a stored invoice. The handler parses the id, loads the invoice, removes the
 * line with the given number, builds a new line under that same number from the request, adds it
 * back and saves the invoice. Each step returns an ErrorOr result, and the first error ends the
 * chain.
 */
using ErrorOr;
using Lorrenix.Domain.Invoices;
using Lorrenix.Domain.Invoices.ValueObjects;
using Lorrenix.Domain.Repositories;
using Synaptrix;

namespace Lorrenix.Application.Invoices.Commands;

public sealed record UpdateInvoiceLineCommand(
    string InvoiceId,
    int LineNumber,
    string Description,
    decimal Quantity,
    decimal UnitPrice,
    decimal VatRate,
    string? VatNature = null,
    string? UnitOfMeasure = null,
    decimal? DiscountPercent = null) : IRequest<ErrorOr<Success>>;

internal sealed class UpdateInvoiceLineCommandHandler(IInvoiceRepository repository)
    : IRequestHandler<UpdateInvoiceLineCommand, ErrorOr<Success>>
{
    public async ValueTask<ErrorOr<Success>> Handle(UpdateInvoiceLineCommand request, CancellationToken cancellationToken)
    {
        // An id that is not a valid ULID is rejected before any repository call.
        if (!Ulid.TryParse(request.InvoiceId, out var ulid))
            return Error.Validation("Invoice.Id", "L'identificatore fornito non è un ULID valido.");

        var invoiceResult = await repository.GetByIdAsync(new InvoiceId(ulid), cancellationToken);
        if (invoiceResult.IsError)
            return invoiceResult.Errors;

        var invoice = invoiceResult.Value;

        // A failing removal ends the update before any new line is built or saved.
        var removeResult = invoice.RemoveLine(request.LineNumber);
        if (removeResult.IsError)
            return removeResult.Errors;

        // The request carries no currency, so the unit price takes the invoice's own currency.
        var moneyResult = Money.Create(request.UnitPrice, invoice.Currency);
        if (moneyResult.IsError)
            return moneyResult.Errors;

        var lineResult = InvoiceLine.Create(
            lineNumber: request.LineNumber,
            description: request.Description,
            quantity: request.Quantity,
            unitPrice: moneyResult.Value,
            vatRate: request.VatRate,
            vatNature: request.VatNature,
            unitOfMeasure: request.UnitOfMeasure,
            discountPercent: request.DiscountPercent);

        if (lineResult.IsError)
            return lineResult.Errors;

        // If adding fails, the old line is already gone from the loaded invoice, but UpdateAsync
        // is never reached, so this handler saves nothing.
        var addResult = invoice.AddLine(lineResult.Value);
        if (addResult.IsError)
            return addResult.Errors;

        var updateResult = await repository.UpdateAsync(invoice, cancellationToken);
        if (updateResult.IsError)
            return updateResult.Errors;

        return Result.Success;
    }
}
