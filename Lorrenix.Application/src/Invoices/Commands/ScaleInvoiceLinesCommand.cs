using ErrorOr;
using Lorrenix.Application.Invoices.DTOs;
using Lorrenix.Domain.Invoices;
using Lorrenix.Domain.Invoices.ValueObjects;
using Synaptrix;

namespace Lorrenix.Application.Invoices.Commands;

/// <summary>
/// The "netto = X" target: recomputes every line's unit-price so the document's
/// net-payable lands on the target amount, holding quantities, line count, VAT rates,
/// discounts and the bollo amount as-is.
///
/// Math (a single linear scale factor, no per-line solver):
/// <c>coefficient = 1 + vatRate + rivalsaRate×(1+rivalsaVatRate) − (1 + subjectFactor×rivalsaRate)×whtRate</c>
/// and <c>f = (target − bollo) / coefficient / taxableAmount</c>; every line's unit-price is
/// multiplied by <c>f</c>.
/// Each line's new unit-price is rounded to 4 digits and no aggregate correction is
/// applied afterwards, so the resulting total may differ from the target by a few cents.
/// The rivalsa and the withholding tax are then rebuilt on the new bases.
/// </summary>
public sealed record ScaleInvoiceLinesCommand(string InvoiceId, decimal TargetNetPayable)
    : IRequest<ErrorOr<InvoiceDto>>;

internal sealed class ScaleInvoiceLinesCommandHandler(IInvoiceRepository repository)
    : IRequestHandler<ScaleInvoiceLinesCommand, ErrorOr<InvoiceDto>>
{
    public async ValueTask<ErrorOr<InvoiceDto>> Handle(ScaleInvoiceLinesCommand request, CancellationToken cancellationToken)
    {
        if (!Ulid.TryParse(request.InvoiceId, out var id))
            return Error.Validation("Invoice.Id", "L'identificatore fornito non è un ULID valido.");

        if (request.TargetNetPayable <= 0)
            return Error.Validation("ScaleLines.TargetNetPayable", "Il netto da pagare deve essere maggiore di zero.");

        var existing = await repository.GetByIdAsync(new InvoiceId(id), cancellationToken);
        if (existing.IsError)
            return existing.Errors;

        var invoice = existing.Value;

        var taxableAmount = invoice.TaxableAmount.Amount;
        // A zero taxable amount would divide by zero in both the VAT ratio and the factor.
        if (taxableAmount == 0)
            return Error.Validation("ScaleLines.NoLines", "Non ci sono righe con importo positivo su cui operare.");

        // The effective VAT rate comes from current totals: 220 VAT on 1000 taxable gives 0.22. A
        // uniform scale keeps this ratio, up to rounding.
        var vatRate = invoice.TotalVat.Amount / taxableAmount;
        // Rates are held as percentages. A missing rivalsa or withholding contributes 0.
        var rivalsaRate = (invoice.Rivalsa?.Rate ?? 0m) / 100m;
        var rivalsaVatRate = (invoice.Rivalsa?.VatRate ?? 0m) / 100m;
        var whtRate = (invoice.WithholdingTax?.Rate ?? 0m) / 100m;
        var subjectFactor = invoice.Rivalsa?.SubjectToWithholding == true ? 1m : 0m;
        var bolloAmount = invoice.Stamp?.Amount ?? 0m;

        // With VAT 0.22, a 4% rivalsa at 22% VAT and 20% withholding on a subject rivalsa, this is
        // 1 + 0.22 + 0.0488 − 0.208 = 1.0608. Then target 1000, bollo 2 and taxable 1000 give f ≈
        // 0.9408.
        var coefficient = 1m + vatRate + rivalsaRate * (1m + rivalsaVatRate)
                          - (1m + subjectFactor * rivalsaRate) * whtRate;
        // A non-positive coefficient would make the factor undefined or negative.
        if (coefficient <= 0)
            return Error.Validation("ScaleLines.Coefficient", "Il coefficiente risultante è non positivo: combinazione di aliquote non compatibile con questo calcolo.");

        var factor = (request.TargetNetPayable - bolloAmount) / coefficient / taxableAmount;
        // This is a snapshot, because the loop removes and re-adds lines on the invoice it would
        // otherwise be enumerating.
        var lines = invoice.Lines.ToList();
        foreach (var line in lines)
        {
            var newUnitPriceAmount = Math.Round(line.UnitPrice.Amount * factor, 4);

            var newMoney = Money.Create(newUnitPriceAmount, invoice.Currency);
            if (newMoney.IsError)
                return newMoney.Errors;

            // Only the unit price changes; the line keeps its number. A failure here returns with
            // earlier lines already rescaled in memory, unsaved.
            var removeResult = invoice.RemoveLine(line.LineNumber);
            if (removeResult.IsError)
                return removeResult.Errors;

            var lineResult = InvoiceLine.Create(line.LineNumber, line.Description, line.Quantity,
                newMoney.Value, line.VatRate, line.VatNature, line.UnitOfMeasure, line.DiscountPercent);
            if (lineResult.IsError)
                return lineResult.Errors;

            var addResult = invoice.AddLine(lineResult.Value);
            if (addResult.IsError)
                return addResult.Errors;
        }

        if (invoice.Rivalsa is { } rivalsa)
        {
            // Read after the loop so the rivalsa base is the new taxable amount.
            var taxableMoney = Money.Create(invoice.TaxableAmount.Amount, invoice.Currency);
            if (taxableMoney.IsError)
                return taxableMoney.Errors;

            var newRivalsa = Rivalsa.Create(rivalsa.TipoCassa, rivalsa.Rate, taxableMoney.Value, rivalsa.VatRate, rivalsa.SubjectToWithholding);
            if (newRivalsa.IsError)
                return newRivalsa.Errors;

            var setRivalsa = invoice.SetRivalsa(newRivalsa.Value);
            if (setRivalsa.IsError)
                return setRivalsa.Errors;
        }

        // Rebuilt after the rivalsa so WithholdingTaxBase is read with the new rivalsa in place.
        if (invoice.WithholdingTax is { } wht)
        {
            var newWht = WithholdingTax.Create(wht.Type, invoice.WithholdingTaxBase, wht.Rate, wht.PaymentReason);
            if (newWht.IsError)
                return newWht.Errors;

            var setWht = invoice.SetWithholdingTax(newWht.Value);
            if (setWht.IsError)
                return setWht.Errors;
        }

        var updateResult = await repository.UpdateAsync(invoice, cancellationToken);
        if (updateResult.IsError)
            return updateResult.Errors;

        return InvoiceMapper.ToDto(invoice);
    }
}
