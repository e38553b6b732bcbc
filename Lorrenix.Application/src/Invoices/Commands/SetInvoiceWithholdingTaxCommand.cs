/*
 * Sets or removes the withholding tax on a stored invoice. A null Type takes the removal branch,
 * which passes null to the aggregate and ignores Rate, TaxableAmount and PaymentReason. Any other
 * Type needs a Rate, a parseable type name and a valid amount, from which a WithholdingTax value
 * is built and applied. Both branches persist through UpdateAsync only after the aggregate accepts
 * the change, and every failure is returned as errors.
 */
using ErrorOr;
using Lorrenix.Domain.Invoices;
using Lorrenix.Domain.Invoices.ValueObjects;
using Synaptrix;
using Ulid = System.Ulid;

namespace Lorrenix.Application.Invoices.Commands;

/// <summary>
/// Imposta o rimuove la ritenuta d'acconto su una fattura.
/// Passare <see langword="null"/> per <see cref="Type"/> per rimuoverla.
/// <see cref="TaxableAmount"/> è opzionale: se assente usa l'imponibile della fattura.
/// </summary>
public sealed record SetInvoiceWithholdingTaxCommand(
    string InvoiceId,
    string? Type,
    decimal? TaxableAmount,
    decimal? Rate,
    string? PaymentReason = null) : IRequest<ErrorOr<Success>>;

internal sealed class SetInvoiceWithholdingTaxCommandHandler(IInvoiceRepository repository)
    : IRequestHandler<SetInvoiceWithholdingTaxCommand, ErrorOr<Success>>
{
    public async ValueTask<ErrorOr<Success>> Handle(SetInvoiceWithholdingTaxCommand request, CancellationToken cancellationToken)
    {
        if (!Ulid.TryParse(request.InvoiceId, out var ulid))
            return Error.Validation("Invoice.Id", "L'identificatore fornito non è un ULID valido.");

        var invoiceResult = await repository.GetByIdAsync(new InvoiceId(ulid), cancellationToken);
        if (invoiceResult.IsError)
            return invoiceResult.Errors;

        var invoice = invoiceResult.Value;

        // Rimozione ritenuta
        if (request.Type is null)
        {
            var removeResult = invoice.SetWithholdingTax(null);
            if (removeResult.IsError)
                return removeResult.Errors;

            var removePersistResult = await repository.UpdateAsync(invoice, cancellationToken);
            if (removePersistResult.IsError)
                return removePersistResult.Errors;

            return Result.Success;
        }

        // Impostazione ritenuta
        if (!request.Rate.HasValue)
            return Error.Validation("WithholdingTax.Rate", "L'aliquota della ritenuta è obbligatoria.");

        // The Rate check runs first, so a request that lacks a rate and also has an invalid type
        // reports only the missing rate. Type names match regardless of case.
        if (!Enum.TryParse<WithholdingTaxType>(request.Type, ignoreCase: true, out var taxType))
            return Error.Validation("WithholdingTax.Type", $"Tipo ritenuta non valido: '{request.Type}'.");

        // Se TaxableAmount non fornito, usa l'imponibile corrente della fattura
        var taxableAmountVal = request.TaxableAmount ?? invoice.WithholdingTaxBase.Amount;

        // The amount always takes the invoice's currency. For example, a null TaxableAmount on an
        // invoice whose WithholdingTaxBase is 1000.00 gives a base of 1000.00, while an explicit
        // 400 overrides it.
        var moneyResult = Money.Create(taxableAmountVal, invoice.Currency);
        if (moneyResult.IsError)
            return moneyResult.Errors;

        var taxResult = WithholdingTax.Create(
            type: taxType,
            taxableAmount: moneyResult.Value,
            rate: request.Rate.Value,
            paymentReason: request.PaymentReason);

        if (taxResult.IsError)
            return taxResult.Errors;

        // WithholdingTax.Create has already checked the type, rate and reason. The aggregate may
        // still reject the value, and in that case nothing is persisted.
        var setResult = invoice.SetWithholdingTax(taxResult.Value);
        if (setResult.IsError)
            return setResult.Errors;

        var persistResult = await repository.UpdateAsync(invoice, cancellationToken);
        if (persistResult.IsError)
            return persistResult.Errors;

        return Result.Success;
    }
}
