/*
 * Four purchase invoice states, Draft through Discarded, numbered from zero.
 */
namespace Lorrenix.Domain.PurchaseInvoices;

public enum PurchaseInvoiceStatus
{
    Draft,
    Registered,
    Paid,
    Discarded
}
