/*
 * Attaches or removes a rivalsa on an invoice. The handler parses the id as a ULID, loads the
 * invoice from the repository, builds a Rivalsa value from the request, sets it on the invoice and
 * saves it with UpdateAsync. Each step returns an ErrorOr, and the first failure's errors are
 * returned as they are, so nothing is saved after a failed lookup, validation or domain check. A
 * null TipoCassa takes a separate path that clears and saves without looking at Rate.
 */
using ErrorOr;
using Lorrenix.Domain.Invoices;
using Lorrenix.Domain.Invoices.ValueObjects;
using Synaptrix;

namespace Lorrenix.Application.Invoices.Commands;

/// <summary>
/// Associa la cassa previdenziale (rivalsa) a una fattura. Passa <c>TipoCassa = null</c> per
/// rimuovere un'eventuale associazione.
/// </summary>
/// <remarks>
/// Se <c>TaxableBase</c> non è fornito viene assunto l'imponibile corrente della fattura.
/// </remarks>
public sealed record SetInvoiceRivalsaCommand(
    string InvoiceId,
    string? TipoCassa,
    decimal? Rate,
    decimal? TaxableBase,
    decimal VatRate,
    bool SubjectToWithholding) : IRequest<ErrorOr<Success>>;

internal sealed class SetInvoiceRivalsaCommandHandler(IInvoiceRepository repository)
    : IRequestHandler<SetInvoiceRivalsaCommand, ErrorOr<Success>>
{
    private readonly IInvoiceRepository _repository = repository;

    public async ValueTask<ErrorOr<Success>> Handle(
        SetInvoiceRivalsaCommand request,
        CancellationToken cancellationToken)
    {
        // A malformed id string is rejected here, before any repository call.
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

        // Rimozione esplicita (nessun tipo cassa).
        if (request.TipoCassa is null)
        {
            // Passing null to SetRivalsa is how the association is removed; Rate, TaxableBase,
            // VatRate and SubjectToWithholding are all ignored on this path.
            var clearResult = invoice.SetRivalsa(null);
            if (clearResult.IsError)
            {
                return clearResult.Errors;
            }

            var clearUpdate = await _repository.UpdateAsync(invoice, cancellationToken);
            if (clearUpdate.IsError)
            {
                return clearUpdate.Errors;
            }

            return Result.Success;
        }

        // Rate is required only when a TipoCassa is given, so the check sits after the removal
        // branch.
        if (request.Rate is null)
        {
            return Error.Validation(
                "Rivalsa.Rate",
                "L'aliquota rivalsa è obbligatoria.");
        }

        // Only a null TaxableBase falls back to the invoice's taxable amount; an explicit 0 is
        // kept. For example, TaxableBase null on an invoice with a taxable amount of 1000 gives a
        // base of 1000 in the invoice's currency.
        var taxableBaseAmount = request.TaxableBase ?? invoice.TaxableAmount.Amount;
        var baseResult = Money.Create(taxableBaseAmount, invoice.Currency);
        if (baseResult.IsError)
        {
            return baseResult.Errors;
        }

        var rivalsaResult = Rivalsa.Create(
            tipoCassa: request.TipoCassa,
            rate: request.Rate.Value,
            taxableBase: baseResult.Value,
            vatRate: request.VatRate,
            subjectToWithholding: request.SubjectToWithholding);

        if (rivalsaResult.IsError)
        {
            return rivalsaResult.Errors;
        }

        var setResult = invoice.SetRivalsa(rivalsaResult.Value);
        if (setResult.IsError)
        {
            return setResult.Errors;
        }

        // SetRivalsa has already changed the loaded invoice, so if this save fails the errors are
        // returned while that in-memory instance still holds the new rivalsa.
        var updateResult = await _repository.UpdateAsync(invoice, cancellationToken);
        if (updateResult.IsError)
        {
            return updateResult.Errors;
        }

        return Result.Success;
    }
}
