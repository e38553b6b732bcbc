using ErrorOr;
using Lorrenix.Domain.PurchaseInvoices;

namespace Lorrenix.Application.PurchaseInvoices.Commands;

/// <summary>
/// Loads a purchase invoice, applies one state transition and saves it: the body of the register,
/// paid, due and discard handlers. Every failure comes back as ErrorOr errors, not as an exception.
/// </summary>
internal static class PurchaseInvoiceTransition
{
    public static async ValueTask<ErrorOr<PurchaseInvoiceSummaryDto>> ApplyAsync(
        IPurchaseInvoiceRepository repository,
        string purchaseInvoiceId,
        Func<PurchaseInvoice, ErrorOr<Updated>> transition,
        CancellationToken cancellationToken)
    {
        // A malformed id is rejected as a validation error before any repository call.
        if (!Ulid.TryParse(purchaseInvoiceId, out var ulid))
            return Error.Validation(
                "PurchaseInvoice.Id",
                "L'identificatore fattura non è un ULID valido.");

        ErrorOr<PurchaseInvoice> fetched = await repository.GetByIdAsync(
            new PurchaseInvoiceId(ulid),
            cancellationToken);

        if (fetched.IsError)
            return fetched.Errors;

        PurchaseInvoice invoice = fetched.Value;

        // The domain rule runs before UpdateAsync, so a rejected transition leaves storage
        // unchanged.
        ErrorOr<Updated> transitioned = transition(invoice);
        if (transitioned.IsError)
            return transitioned.Errors;

        // If saving fails, the errors are returned even though the loaded invoice was already
        // changed in memory. That instance is not used afterwards.
        ErrorOr<Updated> updated = await repository.UpdateAsync(invoice, cancellationToken);
        if (updated.IsError)
            return updated.Errors;

        // The summary is built from the in-memory invoice, not from a fresh read.
        return PurchaseInvoiceMapper.ToSummary(invoice);
    }
}
