using ErrorOr;
using Lorrenix.Domain.Invoices;
using Lorrenix.Domain.Invoices.ValueObjects;
using Synaptrix;

namespace Lorrenix.Application.Invoices.Commands;

/// <summary>
/// A single payment instruction requested by the caller. <paramref name="Method"/> is parsed
/// case-insensitively as a <see cref="PaymentMethod"/>; <c>CashRegister</c> is the id of the
/// cash register that takes the proceeds of a cash payment.
/// </summary>
public sealed record PaymentEntryDto(
    string Method,
    decimal Amount,
    DateOnly? DueDate = null,
    string? Iban = null,
    string? BankName = null,
    DateOnly? PaidDate = null,
    string? PaymentDetails = null,
    string? CashRegister = null);

/// <summary>
/// Replaces an invoice's whole "Modalità di pagamento" block at once. An empty list
/// clears all line items. Each entry is validated before the invoice is changed; the
/// invoice is then saved through the repository.
/// </summary>
public sealed record ReplaceInvoicePaymentsCommand(
    string InvoiceId,
    IReadOnlyList<PaymentEntryDto> Payments) : IRequest<ErrorOr<Success>>;

internal sealed class ReplaceInvoicePaymentsCommandHandler(IInvoiceRepository repository)
    : IRequestHandler<ReplaceInvoicePaymentsCommand, ErrorOr<Success>>
{
    public async ValueTask<ErrorOr<Success>> Handle(ReplaceInvoicePaymentsCommand request, CancellationToken cancellationToken)
    {
        // A malformed id is rejected before the repository is queried.
        if (!Ulid.TryParse(request.InvoiceId, out var id))
            return Error.Validation("Invoice.Id", "L'identificatore fornito non è un ULID valido.");

        var existing = await repository.GetByIdAsync(new InvoiceId(id), cancellationToken);
        if (existing.IsError)
            return existing.Errors;

        var invoice = existing.Value;

        // Every entry is parsed and built here before the invoice is touched. The first invalid
        // entry returns its errors and leaves the invoice unchanged and unsaved.
        var payments = new List<PaymentInfo>();
        foreach (var entry in request.Payments)
        {
            if (!Enum.TryParse<PaymentMethod>(entry.Method, ignoreCase: true, out var method))
                return Error.Validation("Payment.Method", $"Modalità non valida: '{entry.Method}'.");

            // Amounts always take the invoice's currency; an entry cannot carry its own.
            var amountResult = Money.Create(entry.Amount, invoice.Currency);
            if (amountResult.IsError)
                return amountResult.Errors;

            var paymentResult = PaymentInfo.Create(
                method, amountResult.Value, entry.DueDate, entry.Iban, entry.BankName, entry.PaidDate,
                entry.PaymentDetails, entry.CashRegister);
            if (paymentResult.IsError)
                return paymentResult.Errors;

            payments.Add(paymentResult.Value);
        }

        // Runs only once every entry has passed, so the list is swapped whole, never partly.
        var setResult = invoice.ReplacePayments(payments);
        if (setResult.IsError)
            return setResult.Errors;

        // Saved only after the in-memory replace has succeeded.
        var updateResult = await repository.UpdateAsync(invoice, cancellationToken);
        if (updateResult.IsError)
            return updateResult.Errors;

        return Result.Success;
    }
}
