/*
 * Cancels an invoice by changing its state and saving it, not by removing it. The invoice is
 * loaded, its Cancel method applies the domain rules, and UpdateAsync persists the result.
 */
using ErrorOr;
using Lorrenix.Domain.Invoices;
using Synaptrix;
using System;

namespace Lorrenix.Application.Invoices.Commands;

public sealed record CancelInvoiceCommand(string InvoiceId) : IRequest<ErrorOr<Deleted>>;

internal sealed class CancelInvoiceCommandHandler : IRequestHandler<CancelInvoiceCommand, ErrorOr<Deleted>>
{
    private readonly IInvoiceRepository _repository;

    public CancelInvoiceCommandHandler(IInvoiceRepository repository)
    {
        _repository = repository;
    }

    public async ValueTask<ErrorOr<Deleted>> Handle(CancelInvoiceCommand request, CancellationToken cancellationToken)
    {
        if (!Ulid.TryParse(request.InvoiceId, out Ulid invoiceId))
        {
            return Error.Validation(
                code: "Invoice.Id",
                description: "L'identificatore fornito non è un ULID valido.");
        }

        ErrorOr<Invoice> invoiceResult = await _repository.GetByIdAsync(new InvoiceId(invoiceId), cancellationToken);
        if (invoiceResult.IsError)
        {
            return invoiceResult.Errors;
        }

        // A refusal from Cancel is returned before the save, so a rejected cancellation is never
        // persisted.
        ErrorOr<Deleted> cancelResult = invoiceResult.Value.Cancel();
        if (cancelResult.IsError)
        {
            return cancelResult.Errors;
        }

        ErrorOr<Updated> updateResult = await _repository.UpdateAsync(invoiceResult.Value, cancellationToken);
        if (updateResult.IsError)
        {
            return updateResult.Errors;
        }

        // Deleted is reported to the caller even though the invoice was updated, which matches the
        // request's result type.
        return Result.Deleted;
    }
}
