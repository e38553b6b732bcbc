/*
 * Appends one line to an existing purchase invoice: the id string is parsed as a ULID, the invoice
 * is loaded through the repository, a PurchaseInvoiceLine is built from the request with its unit
 * price as Money, the invoice accepts or rejects it, and the result is saved and mapped to a
 * detail DTO. Each step returns the errors of the step that failed. UpdateAsync therefore runs
 * only after the load and AddLine both succeed.
 */
using ErrorOr;
using Lorrenix.Domain.Invoices.ValueObjects;
using Lorrenix.Domain.PurchaseInvoices;
using Synaptrix;

namespace Lorrenix.Application.PurchaseInvoices.Commands;

/// <summary>Aggiunge una nuova riga alla fattura fornitore.</summary>
public sealed record AddPurchaseInvoiceLineCommand(
    string PurchaseInvoiceId,
    int LineNumber,
    string Description,
    decimal Quantity,
    decimal UnitPrice,
    string Currency,
    decimal VatRate,
    string VatNature,
    decimal DiscountPercent,
    string UnitOfMeasure)
    : IRequest<ErrorOr<PurchaseInvoiceDetailDto>>;

/// <summary>Aggiunge una riga alla fattura e salva la fattura aggiornata.</summary>
internal sealed class AddPurchaseInvoiceLineCommandHandler(IPurchaseInvoiceRepository repository)
    : IRequestHandler<AddPurchaseInvoiceLineCommand, ErrorOr<PurchaseInvoiceDetailDto>>
{
    public async ValueTask<ErrorOr<PurchaseInvoiceDetailDto>> Handle(
        AddPurchaseInvoiceLineCommand request, CancellationToken cancellationToken)
    {
        // A malformed id is rejected here as a validation error, before any repository call.
        if (!Ulid.TryParse(request.PurchaseInvoiceId, out var ulid))
        {
            return Error.Validation(
                "PurchaseInvoice.Id",
                "L'identificatore fattura non è un ULID valido.");
        }

        var result = await repository.GetByIdAsync(new PurchaseInvoiceId(ulid), cancellationToken);
        // Repository errors, whatever their kind, are returned to the caller unchanged.
        if (result.IsError)
        {
            return result.Errors;
        }

        var invoice = result.Value;
        var line = new PurchaseInvoiceLine(
            LineNumber: request.LineNumber,
            Description: request.Description,
            Quantity: request.Quantity,
            UnitOfMeasure: request.UnitOfMeasure,
            UnitPrice: Money.Of(request.UnitPrice, request.Currency),
            VatRate: request.VatRate,
            VatNature: request.VatNature,
            DiscountPercent: request.DiscountPercent);

        // The invoice decides whether the line is acceptable. If it refuses, the method returns
        // before UpdateAsync, so nothing is persisted.
        var addResult = invoice.AddLine(line);
        if (addResult.IsError)
        {
            return addResult.Errors;
        }

        var updateResult = await repository.UpdateAsync(invoice, cancellationToken);
        if (updateResult.IsError)
        {
            return updateResult.Errors;
        }

        // The DTO is mapped from the in-memory invoice that was just saved, without reloading it.
        return PurchaseInvoiceMapper.ToDetail(invoice);
    }
}
