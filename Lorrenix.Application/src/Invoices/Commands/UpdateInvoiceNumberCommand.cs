/*
 * Changes the number of a stored invoice. The handler parses the id as a ULID, loads the invoice,
 * and lets the invoice accept or reject the new number through UpdateNumber. It saves the invoice
 * only when that call succeeds.
 */
using ErrorOr;
using Lorrenix.Domain.Invoices;
using Lorrenix.Domain.Repositories;
using Synaptrix;

namespace Lorrenix.Application.Invoices.Commands;

public sealed record UpdateInvoiceNumberCommand(
    string InvoiceId,
    string Number) : IRequest<ErrorOr<Success>>;

internal sealed class UpdateInvoiceNumberCommandHandler(IInvoiceRepository repository)
    : IRequestHandler<UpdateInvoiceNumberCommand, ErrorOr<Success>>
{
    public async ValueTask<ErrorOr<Success>> Handle(UpdateInvoiceNumberCommand request, CancellationToken cancellationToken)
    {
        if (!Ulid.TryParse(request.InvoiceId, out var ulid))
            return Error.Validation("Invoice.Id", "L'identificatore fornito non è un ULID valido.");

        var invoiceResult = await repository.GetByIdAsync(new InvoiceId(ulid), cancellationToken);
        if (invoiceResult.IsError)
            return invoiceResult.Errors;

        var invoice = invoiceResult.Value;

        // Whatever rules the number must meet are applied here by the invoice itself. An error
        // returns before UpdateAsync, so nothing is written.
        var updateResult = invoice.UpdateNumber(request.Number);
        if (updateResult.IsError)
            return updateResult.Errors;

        var persistResult = await repository.UpdateAsync(invoice, cancellationToken);
        if (persistResult.IsError)
            return persistResult.Errors;

        return Result.Success;
    }
}
