/*
 * Records that an invoice has been transmitted, attaching the transmission details supplied in the
 * command. The handler parses the id, loads the invoice, parses the format name into
 * TransmissionFormat, builds a TransmissionData value, lets the invoice apply MarkSent, and saves
 * it. The first error at any step is returned and the save is skipped.
 */
using ErrorOr;
using Synaptrix;
using Lorrenix.Domain.Invoices;
using Lorrenix.Domain.Invoices.ValueObjects;

namespace Lorrenix.Application.Invoices.Commands;

public sealed record MarkInvoiceSentCommand(
    string InvoiceId,
    string ProgressiveId,
    string Format,
    string DestinationCode,
    string? PecDestination = null) : IRequest<ErrorOr<Success>>;

internal sealed class MarkInvoiceSentCommandHandler(IInvoiceRepository repository) : IRequestHandler<MarkInvoiceSentCommand, ErrorOr<Success>>
{
    public async ValueTask<ErrorOr<Success>> Handle(MarkInvoiceSentCommand request, CancellationToken cancellationToken)
    {
        if (!Ulid.TryParse(request.InvoiceId, out var ulid))
        {
            return Error.Validation(
                code: "Invoice.Id",
                description: "L'identificatore fornito non è un ULID valido.");
        }

        var getResult = await repository.GetByIdAsync(new InvoiceId(ulid), cancellationToken);

        if (getResult.IsError)
        {
            return getResult.Errors;
        }

        // The format name matches regardless of letter case. Because this check runs after the
        // load, a failed load is reported ahead of an invalid format.
        if (!Enum.TryParse<TransmissionFormat>(request.Format, ignoreCase: true, out var format))
        {
            return Error.Validation(
                code: "Invoice.Format",
                description: $"Formato trasmissione non valido: '{request.Format}'.");
        }

        var transmissionResult = TransmissionData.Create(
            progressiveId: request.ProgressiveId,
            format: format,
            destinationCode: request.DestinationCode,
            pecDestination: request.PecDestination);

        if (transmissionResult.IsError)
        {
            return transmissionResult.Errors;
        }

        // Only the error state of MarkSent's result is used; the object saved below is the loaded
        // invoice itself.
        var invoiceResult = getResult.Value.MarkSent(transmissionResult.Value);

        if (invoiceResult.IsError)
        {
            return invoiceResult.Errors;
        }

        var updateResult = await repository.UpdateAsync(getResult.Value, cancellationToken);

        if (updateResult.IsError)
        {
            return updateResult.Errors;
        }

        return Result.Success;
    }
}
