/*
 * Links an invoice to a customer record or clears that link. The invoice is loaded first. A
 * non-blank CustomerId is then parsed and loaded to confirm that the customer exists, and the id
 * taken from the loaded entity is passed to UpdateCustomer. A null, empty or whitespace id passes
 * null instead, which clears the link. The change is persisted only if the aggregate accepts it.
 */
using ErrorOr;
using Lorrenix.Domain.Customers;
using Lorrenix.Domain.Invoices;
using Synaptrix;
using Ulid = System.Ulid;

namespace Lorrenix.Application.Invoices.Commands;

/// <summary>
/// Associa un cliente in anagrafica a una fattura, oppure rimuove l'associazione
/// se <see cref="CustomerId"/> è vuoto.
/// Il cliente viene caricato dalla repository per verificarne l'esistenza.
/// </summary>
public sealed record UpdateInvoiceCustomerCommand(
    string InvoiceId,
    string? CustomerId) : IRequest<ErrorOr<Success>>;

internal sealed class UpdateInvoiceCustomerCommandHandler(
    IInvoiceRepository invoiceRepository,
    ICustomerRepository customerRepository)
    : IRequestHandler<UpdateInvoiceCustomerCommand, ErrorOr<Success>>
{
    public async ValueTask<ErrorOr<Success>> Handle(UpdateInvoiceCustomerCommand request, CancellationToken cancellationToken)
    {
        if (!Ulid.TryParse(request.InvoiceId, out var ulid))
            return Error.Validation("Invoice.Id", "L'identificatore fattura non è un ULID valido.");

        var invoiceResult = await invoiceRepository.GetByIdAsync(new InvoiceId(ulid), cancellationToken);
        if (invoiceResult.IsError)
            return invoiceResult.Errors;

        // This stays null unless a customer id is supplied, which is why a blank id means removal.
        CustomerId? customerId = null;
        if (!string.IsNullOrWhiteSpace(request.CustomerId))
        {
            // This error uses a different key from the invoice id, so callers can tell which id
            // was malformed. Because the invoice is loaded first, a missing invoice is reported
            // even when this id is also bad.
            if (!Ulid.TryParse(request.CustomerId, out var customerUlid))
                return Error.Validation("Invoice.CustomerId", "L'identificatore del cliente non è un ULID valido.");

            var customerResult = await customerRepository.GetByIdAsync(new CustomerId(customerUlid), cancellationToken);
            if (customerResult.IsError)
                return customerResult.Errors;

            customerId = customerResult.Value.Id;
        }

        var updateResult = invoiceResult.Value.UpdateCustomer(customerId);
        if (updateResult.IsError)
            return updateResult.Errors;

        var persistResult = await invoiceRepository.UpdateAsync(invoiceResult.Value, cancellationToken);
        if (persistResult.IsError)
            return persistResult.Errors;

        return Result.Success;
    }
}
