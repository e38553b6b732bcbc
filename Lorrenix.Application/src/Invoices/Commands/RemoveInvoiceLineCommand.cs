/*
 * Deletes one line from a stored invoice, identified by the line number in the command. After the
 * id parses as a ULID and the invoice loads, RemoveLine on the invoice performs the removal. The
 * invoice is saved only when that call succeeds, and any error along the way is returned as is.
 */
using ErrorOr;
using Synaptrix;
using Lorrenix.Domain.Invoices;
using Lorrenix.Domain.Invoices.ValueObjects;

namespace Lorrenix.Application.Invoices.Commands;

public sealed record RemoveInvoiceLineCommand(
    string InvoiceId,
    int LineNumber) : IRequest<ErrorOr<Success>>;

internal sealed class RemoveInvoiceLineCommandHandler(IInvoiceRepository repository) : IRequestHandler<RemoveInvoiceLineCommand, ErrorOr<Success>>
{
    public async ValueTask<ErrorOr<Success>> Handle(RemoveInvoiceLineCommand request, CancellationToken cancellationToken)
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

        // The line number is passed through unchecked here; RemoveLine alone decides whether it is
        // valid.
        var invoiceResult = getResult.Value.RemoveLine(request.LineNumber);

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
