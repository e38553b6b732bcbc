/*
 * Links an existing customer to an existing invoice. Both ids must parse as ULIDs. The invoice is
 * loaded first, then the customer is loaded only to confirm that it exists; its value is not used
 * further. The domain method LinkCustomerId applies the link and may refuse it. Only a successful
 * link is persisted with UpdateAsync.
 */
using ErrorOr;
using Lorrenix.Domain.Customers;
using Lorrenix.Domain.Invoices;
using Synaptrix;

namespace Lorrenix.Application.Invoices.Commands;

public sealed record LinkInvoiceCustomerIdCommand(string InvoiceId, string CustomerId)
    : IRequest<ErrorOr<Success>>;

internal sealed class LinkInvoiceCustomerIdCommandHandler(
    IInvoiceRepository invoiceRepository,
    ICustomerRepository customerRepository)
    : IRequestHandler<LinkInvoiceCustomerIdCommand, ErrorOr<Success>>
{
    public async ValueTask<ErrorOr<Success>> Handle(LinkInvoiceCustomerIdCommand request, CancellationToken cancellationToken)
    {
        if (!Ulid.TryParse(request.InvoiceId, out var invoiceUlid))
            return Error.Validation("Invoice.Id", "L'identificatore fattura non è un ULID valido.");

        if (!Ulid.TryParse(request.CustomerId, out var customerUlid))
            return Error.Validation("Invoice.CustomerId", "L'identificatore del cliente non è un ULID valido.");

        var invoiceResult = await invoiceRepository.GetByIdAsync(new InvoiceId(invoiceUlid), cancellationToken);
        if (invoiceResult.IsError) return invoiceResult.Errors;

        // Because the invoice is looked up first, a missing invoice is reported before a missing
        // customer.
        var customerResult = await customerRepository.GetByIdAsync(new CustomerId(customerUlid), cancellationToken);
        if (customerResult.IsError) return customerResult.Errors;

        var linkResult = invoiceResult.Value.LinkCustomerId(new CustomerId(customerUlid));
        if (linkResult.IsError) return linkResult.Errors;

        var updateResult = await invoiceRepository.UpdateAsync(invoiceResult.Value, cancellationToken);
        if (updateResult.IsError) return updateResult.Errors;

        return Result.Success;
    }
}
