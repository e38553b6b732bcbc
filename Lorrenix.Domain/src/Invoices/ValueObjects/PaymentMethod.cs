/*
 * Fourteen payment methods, numbered from zero in declaration order. The three SEPA variants
 * follow plain SepaDirectDebit.
 */
namespace Lorrenix.Domain.Invoices.ValueObjects;

public enum PaymentMethod
{
    Cash,
    Cheque,
    BankCheque,
    CashAtTreasury,
    BankTransfer,
    PromissoryNote,
    BankSlip,
    PaymentCard,
    Riba,
    DirectDebit,
    SepaDirectDebit,
    SepaDirectDebitCore,
    SepaDirectDebitB2B,
    PagoPA
}
