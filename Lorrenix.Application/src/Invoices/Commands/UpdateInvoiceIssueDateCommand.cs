/*
 * Changes the issue date of a stored invoice. The handler parses the ULID, loads the invoice,
 * applies UpdateIssueDate and saves the invoice. Any failure is returned as errors, and nothing is
 * saved after the first one.
 */
using ErrorOr;
using Lorrenix.Domain.Invoices;
using Synaptrix;
using Ulid = System.Ulid;

namespace Lorrenix.Application.Invoices.Commands;

/// <summary>
/// Aggiorna la data di emissione di una fattura.
/// </summary>
public sealed record UpdateInvoiceIssueDateCommand(
    string InvoiceId,
    DateOnly IssueDate) : IRequest<ErrorOr<Success>>;

internal sealed class UpdateInvoiceIssueDateCommandHandler(IInvoiceRepository repository)
    : IRequestHandler<UpdateInvoiceIssueDateCommand, ErrorOr<Success>>
{
    public async ValueTask<ErrorOr<Success>> Handle(UpdateInvoiceIssueDateCommand request, CancellationToken cancellationToken)
    {
        if (!Ulid.TryParse(request.InvoiceId, out var ulid))
            return Error.Validation("Invoice.Id", "L'identificatore fattura non è un ULID valido.");

        var invoiceResult = await repository.GetByIdAsync(new InvoiceId(ulid), cancellationToken);
        if (invoiceResult.IsError)
            return invoiceResult.Errors;

        // No check on the date is made here. Any rule about which dates are accepted lives in
        // UpdateIssueDate, and its errors stop the save.
        var updateResult = invoiceResult.Value.UpdateIssueDate(request.IssueDate);
        if (updateResult.IsError)
            return updateResult.Errors;

        var persistResult = await repository.UpdateAsync(invoiceResult.Value, cancellationToken);
        if (persistResult.IsError)
            return persistResult.Errors;

        return Result.Success;
    }
}
