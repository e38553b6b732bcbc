/*
 * Seven invoice states, Draft through Cancelled, numbered from zero.
 */
namespace Lorrenix.Domain.Invoices;

public enum InvoiceStatus
{
    Draft,
    ReadyToSend,
    Sent,
    Delivered,
    Accepted,
    Rejected,
    Cancelled
}
