/*
 * Sets or clears the virtual stamp on an invoice. The handler validates the id as a ULID, loads
 * the invoice, turns the optional amount into Money in the invoice's own currency, passes it to
 * SetStamp and saves with UpdateAsync. Errors from any step are returned at once, so no update is
 * written after a failure.
 */
using ErrorOr;
using Lorrenix.Domain.Invoices;
using Lorrenix.Domain.Invoices.ValueObjects;
using Synaptrix;

namespace Lorrenix.Application.Invoices.Commands;

/// <summary>
/// Associa il bollo virtuale a una fattura; passa <c>Amount = null</c> per
/// rimuovere il bollo (scelta del dentista: "senza bollo").
/// </summary>
public sealed record SetInvoiceStampCommand(string InvoiceId, decimal? Amount) : IRequest<ErrorOr<Success>>;

internal sealed class SetInvoiceStampCommandHandler(IInvoiceRepository repository)
    : IRequestHandler<SetInvoiceStampCommand, ErrorOr<Success>>
{
    private readonly IInvoiceRepository _repository = repository;

    public async ValueTask<ErrorOr<Success>> Handle(
        SetInvoiceStampCommand request,
        CancellationToken cancellationToken)
    {
        if (!Ulid.TryParse(request.InvoiceId, out var invoiceUlid))
        {
            return Error.Validation(
                "Invoice.Id",
                "L'identificatore fornito non è un ULID valido.");
        }

        var invoiceResult = await _repository.GetByIdAsync(new InvoiceId(invoiceUlid), cancellationToken);
        if (invoiceResult.IsError)
        {
            return invoiceResult.Errors;
        }

        var invoice = invoiceResult.Value;

        // The value stays null when Amount is omitted, so SetStamp receives null and removes the
        // stamp. Any given amount, zero included, goes through Money.Create and its checks
        // instead.
        Money? stampAmount = null;
        if (request.Amount is { } raw)
        {
            // The request carries no currency, so the stamp always takes the currency of the
            // loaded invoice.
            var moneyResult = Money.Create(raw, invoice.Currency);
            if (moneyResult.IsError)
            {
                return moneyResult.Errors;
            }

            stampAmount = moneyResult.Value;
        }

        var setResult = invoice.SetStamp(stampAmount);
        if (setResult.IsError)
        {
            return setResult.Errors;
        }

        var updateResult = await _repository.UpdateAsync(invoice, cancellationToken);
        if (updateResult.IsError)
        {
            return updateResult.Errors;
        }

        return Result.Success;
    }
}
