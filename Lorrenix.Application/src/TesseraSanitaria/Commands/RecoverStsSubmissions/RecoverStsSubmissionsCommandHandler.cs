/*
 * Walks the invoices the repository reports as eligible from the command's date and offers each
 * one to the submission queue. If the queue accepts an invoice, it is counted as recovered, marked
 * as enqueued and saved. If the queue declines it, it is counted as skipped. The first error from
 * the repository, the SDI state applier or an update stops the loop and is returned, so invoices
 * handled before it stay saved and later ones are left untouched.
 */
using ErrorOr;
using Lorrenix.Domain.Invoices;
using Synaptrix;

namespace Lorrenix.Application.TesseraSanitaria.Commands.RecoverStsSubmissions;

internal sealed class RecoverStsSubmissionsCommandHandler
    : IRequestHandler<RecoverStsSubmissionsCommand, ErrorOr<RecoverStsSubmissionsResult>>
{
    private readonly IInvoiceRepository _invoiceRepository;
    private readonly IStsSubmissionQueue _stsQueue;

    public RecoverStsSubmissionsCommandHandler(
        IInvoiceRepository invoiceRepository,
        IStsSubmissionQueue stsQueue)
    {
        _invoiceRepository = invoiceRepository;
        _stsQueue = stsQueue;
    }

    public async ValueTask<ErrorOr<RecoverStsSubmissionsResult>> Handle(
        RecoverStsSubmissionsCommand request,
        CancellationToken cancellationToken)
    {
        var candidates = await _invoiceRepository.GetEligibleForStsAsync(request.FromDate, cancellationToken);
        if (candidates.IsError) return candidates.Errors;

        int recovered = 0;
        int skipped = 0;

        foreach (var invoice in candidates.Value)
        {
            // True means the queue added the invoice now. False means it was not added, and the
            // invoice is only counted as skipped.
            if (await _stsQueue.EnqueueIfEligibleAsync(invoice, cancellationToken))
            {
                // Queue missed it — re-apply status & persist
                if (invoice.Status == Lorrenix.Domain.Invoices.InvoiceStatus.Sent
                    && invoice.SdiTracking is not null)
                {
                    // Only Sent invoices that have SDI tracking get their last recorded SDI state
                    // applied again before the invoice is saved.
                    var applied = Lorrenix.Application.Invoices.Services.SdiStateApplier.Apply(
                        invoice, invoice.SdiTracking.LastStato);
                    if (applied.IsError) return applied.Errors;
                }

                invoice.MarkStsEnqueued();
                var updated = await _invoiceRepository.UpdateAsync(invoice, cancellationToken);
                if (updated.IsError) return updated.Errors;

                recovered++;
            }
            else
            {
                skipped++;
            }
        }

        return new RecoverStsSubmissionsResult(recovered, skipped);
    }
}
