/*
 * Twenty-one invoice document types, numbered from zero in declaration order. Inserting a member
 * shifts every later numeric value.
 */
namespace Lorrenix.Domain.Invoices;

public enum InvoiceType
{
    Invoice,
    InvoiceDeposit,
    FeeDeposit,
    CreditNote,
    DebitNote,
    Fee,
    SimplifiedInvoice,
    SimplifiedCreditNote,
    SimplifiedDebitNote,
    SelfBilledReverseCharge,
    SelfBilledForeignService,
    SelfBilledIntraCommunity,
    SelfBilledDomesticGoods,
    SelfBilledRegularization,
    SelfBilledExceededPlafond,
    VatDepositExtraction,
    VatDepositExtractionWithPayment,
    DeferredInvoice,
    DeferredInvoiceB,
    DepreciableAssetsSale,
    SelfConsumption
}
