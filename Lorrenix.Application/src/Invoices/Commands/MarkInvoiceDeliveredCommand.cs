/*
 * Marks a stored invoice as delivered, queues it for STS submission when the queue accepts it, and
 * saves it. MarkDelivered runs first and can reject the change, which stops the handler before
 * anything is queued. The queue decides eligibility and returns a boolean; only true triggers
 * MarkStsEnqueued. A single UpdateAsync then persists both changes.
 */
using ErrorOr;
using Lorrenix.Domain.Invoices;
using Lorrenix.Application.TesseraSanitaria;
using Synaptrix;

namespace Lorrenix.Application.Invoices.Commands;

public sealed record MarkInvoiceDeliveredCommand(string InvoiceId) : IRequest<ErrorOr<Success>>;

internal sealed class MarkInvoiceDeliveredCommandHandler(
    IInvoiceRepository repository,
    IStsSubmissionQueue stsQueue)
    : IRequestHandler<MarkInvoiceDeliveredCommand, ErrorOr<Success>>
{
    public async ValueTask<ErrorOr<Success>> Handle(MarkInvoiceDeliveredCommand request, CancellationToken cancellationToken)
    {
        if (!Ulid.TryParse(request.InvoiceId, out var ulid))
            return Error.Validation("Invoice.Id", "L'identificatore fornito non è un ULID valido.");

        var invoiceResult = await repository.GetByIdAsync(new InvoiceId(ulid), cancellationToken);
        if (invoiceResult.IsError) return invoiceResult.Errors;

        var markResult = invoiceResult.Value.MarkDelivered();
        if (markResult.IsError) return markResult.Errors;

        // Accoda l'invio STS se la fattura è idonea.
        // Se l'accodamento va a buon fine, segna la fattura come accodata.
        if (await stsQueue.EnqueueIfEligibleAsync(invoiceResult.Value, cancellationToken))
            invoiceResult.Value.MarkStsEnqueued();

        // Saving comes after queuing, so an update failure returns errors even though the queue
        // call has already run.
        var updateResult = await repository.UpdateAsync(invoiceResult.Value, cancellationToken);
        if (updateResult.IsError) return updateResult.Errors;

        return Result.Success;
    }
}
