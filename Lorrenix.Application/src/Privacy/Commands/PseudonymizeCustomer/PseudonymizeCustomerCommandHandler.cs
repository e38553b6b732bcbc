/*
 * Erases a customer's identity. It parses the id as a ULID, pseudonymizes the customer record
 * unless it already is, then pseudonymizes the customer snapshot on each invoice linked to that
 * customer and saves each changed invoice. Because an already pseudonymized customer is skipped, a
 * repeated call still reaches the invoice pass.
 */
using ErrorOr;
using Lorrenix.Domain.Customers;
using Lorrenix.Domain.Invoices;
using Synaptrix;

namespace Lorrenix.Application.Privacy.Commands.PseudonymizeCustomer;

/// <summary>
/// Pseudonimizza il cliente e lo snapshot di ogni fattura a esso collegata.
/// </summary>
internal sealed class PseudonymizeCustomerCommandHandler(
    ICustomerRepository customers,
    IInvoiceRepository invoices)
    : IRequestHandler<PseudonymizeCustomerCommand, ErrorOr<Updated>>
{
    public async ValueTask<ErrorOr<Updated>> Handle(
        PseudonymizeCustomerCommand request,
        CancellationToken cancellationToken)
    {
        if (!Ulid.TryParse(request.CustomerId, out var ulid))
            return Error.Validation("Pseudo.CustomerId", "CustomerId non valido (ULID atteso).");

        var customerId = new CustomerId(ulid);

        var customerResult = await customers.GetByIdAsync(customerId, cancellationToken);
        if (customerResult.IsError) return customerResult.Errors;
        var customer = customerResult.Value;

        // Skipping an already pseudonymized customer lets a repeated call go straight to the
        // invoices.
        if (!customer.IsPseudonymized)
        {
            var pseudoResult = customer.Pseudonymize();
            if (pseudoResult.IsError) return pseudoResult.Errors;
            var updateResult = await customers.UpdateAsync(customer, cancellationToken);
            if (updateResult.IsError) return updateResult.Errors;
        }

        var invoicesResult = await invoices.GetByCustomerAsync(customerId, cancellationToken);
        if (invoicesResult.IsError) return invoicesResult.Errors;

        foreach (var invoice in invoicesResult.Value)
        {
            var r = invoice.PseudonymizeCustomerSnapshot();
            // An invoice whose snapshot cannot be pseudonymized is skipped without saving, and its
            // error is dropped. A failed save instead stops the loop, and invoices saved before it
            // stay saved.
            if (r.IsError) continue;
            var updInv = await invoices.UpdateAsync(invoice, cancellationToken);
            if (updInv.IsError) return updInv.Errors;
        }

        return Result.Updated;
    }
}
