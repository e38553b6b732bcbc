/*
 * Defines the command to register a purchase invoice by its string id, and a handler that, like
 * the mark-as-paid handler, passes the id and the Register transition to
 * PurchaseInvoiceTransition.ApplyAsync.
 */
using ErrorOr;
using Lorrenix.Domain.PurchaseInvoices;
using Synaptrix;

namespace Lorrenix.Application.PurchaseInvoices.Commands;

/// <summary>
/// The id stays a string here and is not parsed in this file.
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

    public ValueTask<ErrorOr<PurchaseInvoiceSummaryDto>> Handle(
        RegisterPurchaseInvoiceCommand request,
        CancellationToken cancellationToken) =>
        PurchaseInvoiceTransition.ApplyAsync(_repository, request.PurchaseInvoiceId, invoice => invoice.Register(), cancellationToken);
}
