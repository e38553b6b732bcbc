/*
 * Adds a payment to an existing invoice through a fixed chain of steps. The chain parses the
 * invoice id, loads the invoice, parses the payment method and builds a Money amount in the
 * invoice's currency. It then builds a PaymentInfo, lets the invoice accept it and saves the
 * invoice. Each step returns its errors unchanged and ends the chain, so UpdateAsync runs only
 * when every earlier step succeeded.
 */
using ErrorOr;
using Lorrenix.Domain.Invoices;
using Lorrenix.Domain.Invoices.ValueObjects;
using Synaptrix;
using System;

namespace Lorrenix.Application.Invoices.Commands;

public sealed record AddInvoicePaymentCommand(
    string InvoiceId,
    string Method,
    decimal Amount,
    DateOnly? DueDate = null,
    string? Iban = null,
    string? BankName = null,
    DateOnly? PaidDate = null,
    string? PaymentDetails = null,
    string? CashRegister = null) : IRequest<ErrorOr<Success>>;

internal sealed class AddInvoicePaymentCommandHandler : IRequestHandler<AddInvoicePaymentCommand, ErrorOr<Success>>
{
    private readonly IInvoiceRepository _repository;

    public AddInvoicePaymentCommandHandler(IInvoiceRepository repository)
    {
        _repository = repository;
    }

    public async ValueTask<ErrorOr<Success>> Handle(AddInvoicePaymentCommand request, CancellationToken cancellationToken)
    {
        if (!Ulid.TryParse(request.InvoiceId, out Ulid invoiceId))
        {
            return Error.Validation(code: "Invoice.Id", description: "L'identificatore fornito non è un ULID valido.");
        }

        ErrorOr<Invoice> invoiceResult = await _repository.GetByIdAsync(new InvoiceId(invoiceId), cancellationToken);
        if (invoiceResult.IsError)
        {
            return invoiceResult.Errors;
        }

        // The method name is matched ignoring case, so "cash" and "Cash" give the same member.
        // This check runs after the lookup, so an unknown invoice is reported even when the method
        // is also invalid.
        if (!Enum.TryParse<PaymentMethod>(request.Method, true, out PaymentMethod method))
        {
            return Error.Validation(code: "Payment.Method", description: $"Modalità di pagamento non valida: '{request.Method}'.");
        }

        Invoice invoice = invoiceResult.Value;

        // The currency comes from the loaded invoice, not from the request, so the payment always
        // carries the invoice's currency. Money.Create may still refuse the amount.
        ErrorOr<Money> moneyResult = Money.Create(request.Amount, invoice.Currency);
        if (moneyResult.IsError)
        {
            return moneyResult.Errors;
        }

        // Optional fields are passed on as they arrive, nulls included, and PaymentInfo.Create
        // decides which of them the chosen method needs.
        ErrorOr<PaymentInfo> paymentResult = PaymentInfo.Create(
            method,
            moneyResult.Value,
            request.DueDate,
            request.Iban,
            request.BankName,
            request.PaidDate,
            request.PaymentDetails,
            request.CashRegister);

        if (paymentResult.IsError)
        {
            return paymentResult.Errors;
        }

        // The invoice itself decides whether it accepts the payment, and a refusal stops the chain
        // here before anything is saved.
        ErrorOr<Success> addResult = invoice.AddPayment(paymentResult.Value);
        if (addResult.IsError)
        {
            return addResult.Errors;
        }

        ErrorOr<Updated> updateResult = await _repository.UpdateAsync(invoice, cancellationToken);
        if (updateResult.IsError)
        {
            return updateResult.Errors;
        }

        return Result.Success;
    }
}
