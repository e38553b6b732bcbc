/*
 * Deletes one payment entry from a stored invoice by its position. The id is parsed as a ULID, the
 * invoice is loaded, RemovePayment is applied and the invoice is saved. The first failing step's
 * errors are returned, and nothing is saved after a failure.
 */
using ErrorOr;
using Synaptrix;
using Lorrenix.Domain.Invoices;
using Lorrenix.Domain.Invoices.ValueObjects;

namespace Lorrenix.Application.Invoices.Commands;

public sealed record RemoveInvoicePaymentCommand(
    string InvoiceId,
    int PaymentIndex) : IRequest<ErrorOr<Success>>;

internal sealed class RemoveInvoicePaymentCommandHandler(IInvoiceRepository repository) : IRequestHandler<RemoveInvoicePaymentCommand, ErrorOr<Success>>
{
    public async ValueTask<ErrorOr<Success>> Handle(RemoveInvoicePaymentCommand request, CancellationToken cancellationToken)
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

        // PaymentIndex reaches RemovePayment without any range check in this handler, so negative
        // or too-large values are left for that method to handle.
        var invoiceResult = getResult.Value.RemovePayment(request.PaymentIndex);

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
