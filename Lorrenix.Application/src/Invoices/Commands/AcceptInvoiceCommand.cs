/*
 * Accepts an invoice by parsing its text id as a ULID, loading the invoice, calling its Accept
 * method and saving it. Each step returns its errors at once, so later steps run only when earlier
 * ones succeed.
 */
using ErrorOr;

using Synaptrix;

namespace Lorrenix.Application.Invoices.Commands;

public sealed record AcceptInvoiceCommand(string InvoiceId) : IRequest<ErrorOr<Success>>;

internal sealed class AcceptInvoiceCommandHandler : IRequestHandler<AcceptInvoiceCommand, ErrorOr<Success>>
{
    private readonly Domain.Invoices.IInvoiceRepository _repository;

    public AcceptInvoiceCommandHandler(Domain.Invoices.IInvoiceRepository repository) => _repository = repository;

    public async ValueTask<ErrorOr<Success>> Handle(AcceptInvoiceCommand request, CancellationToken cancellationToken)
    {
        // An id that does not parse fails with a validation error before the repository is called.
        if (!Ulid.TryParse(request.InvoiceId, out Ulid id))
        {
            return Error.Validation("Invoice.Id", "L'identificatore fornito non è un ULID valido.");
        }

        var result = await _repository.GetByIdAsync(new Domain.Invoices.InvoiceId(id), cancellationToken);
        if (result.IsError)
        {
            return result.Errors;
        }

        var acceptResult = result.Value.Accept();
        if (acceptResult.IsError)
        {
            return acceptResult.Errors;
        }

        // The save is reached only after Accept succeeds, so a failed Accept leads to no update
        // call.
        var updateResult = await _repository.UpdateAsync(result.Value, cancellationToken);
        return updateResult.IsError
            ? updateResult.Errors
            : Result.Success;
    }
}
