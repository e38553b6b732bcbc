/*
 * Marks a stored invoice as rejected. The handler parses the id as a ULID, loads the invoice,
 * calls Reject on it and saves it with UpdateAsync, returning the first error from parsing,
 * loading, the transition or the save.
 */
using ErrorOr;
using Synaptrix;
using Lorrenix.Domain.Invoices;
using Lorrenix.Domain.Invoices.ValueObjects;

namespace Lorrenix.Application.Invoices.Commands;

/// <summary>
/// Command used to transition an invoice to <see cref="InvoiceStatus.Rejected"/>.
/// </summary>
public sealed record RejectInvoiceCommand(
    string InvoiceId) : IRequest<ErrorOr<Success>>;

internal sealed class RejectInvoiceCommandHandler(IInvoiceRepository repository) : IRequestHandler<RejectInvoiceCommand, ErrorOr<Success>>
{
    public async ValueTask<ErrorOr<Success>> Handle(RejectInvoiceCommand request, CancellationToken cancellationToken)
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

        // Reject decides whether the current status allows rejection; if it returns an error, the
        // invoice is not saved.
        var invoiceResult = getResult.Value.Reject();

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
