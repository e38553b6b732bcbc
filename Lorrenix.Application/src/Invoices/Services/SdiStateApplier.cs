using ErrorOr;
using Lorrenix.Domain.Invoices;

namespace Lorrenix.Application.Invoices.Services;

/// <summary>
/// Applies an SDI notification state (ricevuta / notifica esito) to an
/// existing <see cref="Invoice"/> aggregate, driving the matching
/// behavioural transition.
///
/// Transitions are idempotent with respect to already-reached terminal
/// states: repeated notifications that no longer imply a state change
/// leave the aggregate untouched (no Synapse event is raised, so the
/// notification handler does not re-trigger scadenze reconciliation).
/// </summary>
public static class SdiStateApplier
{
    /// <summary>
    /// Changed is true only when the aggregate's status differs from the one read on entry. Every
    /// no-op path reports false, including unknown and blank codes.
    /// </summary>
    public readonly record struct ApplyResult(bool Changed);

    /// <summary>
    /// Maps the canonical SDI state code to the matching domain
    /// transition. Idempotent: when the aggregate already sits at the
    /// transition's target state, the call is a successful no-op with
    /// <c>Changed == false</c>.
    ///
    /// Notes:
    ///  - <c>DECO</c> (decorrenza termini) is recorded as an accepted
    ///    outcome but is NOT a fiscal/legal acceptance: no fiscal
    ///    document is emitted for <c>PA_13</c>. The transition maps to
    ///    the same <see cref="Invoice.Accept"/> behaviour used for
    ///    <c>ACCE</c> (the aggregate has no distinct decorrenza state).
    ///  - SDI never emits <c>CONSEGNATA</c>/<c>SCAD</c>: client
    ///    payment stays unmodellable and remains an arbitrary DB update.
    /// </summary>
    public static ErrorOr<ApplyResult> Apply(Invoice invoice, string sdiStato)
    {
        // A null, empty or whitespace-only code is a successful no-op, not an error, so a
        // malformed notice never fails the caller.
        if (string.IsNullOrWhiteSpace(sdiStato))
        {
            return new ApplyResult(Changed: false);
        }

        // Captured before any transition, so the two-step Issued → Delivered → Accepted path still
        // reports Changed.
        InvoiceStatus before = invoice.Status;

        // Trimmed and upper-cased with the invariant culture, so " acce " and "ACCE" take the same
        // branch.
        switch (sdiStato.Trim().ToUpperInvariant())
        {
            case "CONS":
            case "NONC":
                // RC | NE → CONSEGNATA (already Delivered → no-op).
                if (invoice.Status == InvoiceStatus.Sent)
                {
                    ErrorOr<Success> result = invoice.MarkDelivered();
                    if (result.IsError)
                    {
                        return result.Errors;
                    }
                }

                break;

            case "ACCE":
            case "DECO":
                // NE accepted / decorrenza termini → ACCETTATA (already
                // Accepted → no-op). DECO is not an emitted fiscal
                // document but is persisted as the aggregate's Accepted
                // outcome.
                if (invoice.Status == InvoiceStatus.Sent)
                {
                    // Accept only runs from Delivered, so an Issued invoice is promoted first. If
                    // Accept then fails, the errors are returned with the aggregate already at
                    // Delivered.
                    ErrorOr<Success> promoted = invoice.MarkDelivered();
                    if (promoted.IsError)
                    {
                        return promoted.Errors;
                    }
                }

                // Status is read again after the promotion. From Accepted or Rejected neither step
                // runs and the call is a no-op.
                if (invoice.Status == InvoiceStatus.Delivered)
                {
                    ErrorOr<Success> accepted = invoice.Accept();
                    if (accepted.IsError)
                    {
                        return accepted.Errors;
                    }
                }

                break;

            case "RIFI":
            case "ERRO":
                // NE rejection / transmission error → RIFIUTATA
                // (already Rejected → no-op).
                if (invoice.Status == InvoiceStatus.Sent ||
                    invoice.Status == InvoiceStatus.Delivered)
                {
                    // Only Issued and Delivered can be rejected. A rejection notice for an
                    // Accepted invoice leaves it unchanged.
                    ErrorOr<Success> rejected = invoice.Reject();
                    if (rejected.IsError)
                    {
                        return rejected.Errors;
                    }
                }

                break;
            default:
                // Unrecognised codes return success with no change, never an error.
                return new ApplyResult(Changed: false);
        }

        // Compared against the captured status, not per branch, so any combination of steps counts
        // once.
        return new ApplyResult(Changed: invoice.Status != before);
    }
}
