using ErrorOr;
using Lorrenix.Domain.PurchaseInvoices;
using Synaptrix;

namespace Lorrenix.Application.PurchaseInvoices.Commands;

/// <summary>
/// The id arrives as a raw string. The handler, not this record, checks that it parses as a ULID.
/// </summary>
public sealed record RegisterPurchaseInvoiceCommand(string PurchaseInvoiceId)
    : IRequest<ErrorOr<PurchaseInvoiceSummaryDto>>;

internal sealed class RegisterPurchaseInvoiceCommandHandler
    : IRequestHandler<RegisterPurchaseInvoiceCommand, ErrorOr<PurchaseInvoiceSummaryDto>>
{
    private readonly IPurchaseInvoiceRepository _repository;

    public RegisterPurchaseInvoiceCommandHandler(IPurchaseInvoiceRepository repository)
    {
        _repository = repository;
    }

    public async ValueTask<ErrorOr<PurchaseInvoiceSummaryDto>> Handle(
        RegisterPurchaseInvoiceCommand request,
        CancellationToken cancellationToken)
    {
        // A malformed id is rejected as a validation error before any repository call.
        if (!Ulid.TryParse(request.PurchaseInvoiceId, out var ulid))
            return Error.Validation(
                "PurchaseInvoice.Id",
                "L'identificatore fattura non è un ULID valido.");

        ErrorOr<PurchaseInvoice> fetched = await _repository.GetByIdAsync(
            new PurchaseInvoiceId(ulid),
            cancellationToken);

        if (fetched.IsError)
            return fetched.Errors;

        PurchaseInvoice invoice = fetched.Value;

        ErrorOr<Updated> transition = invoice.Register();
        if (transition.IsError)
            return transition.Errors;

        // If saving fails, the errors are returned even though the loaded invoice was already
        // changed in memory. That instance is not used afterwards.
        ErrorOr<Updated> updated = await _repository.UpdateAsync(invoice, cancellationToken);
        if (updated.IsError)
            return updated.Errors;

        return PurchaseInvoiceMapper.ToSummary(invoice);
    }
}
