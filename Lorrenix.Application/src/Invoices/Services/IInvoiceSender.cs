/*
 * One sending channel, keyed by SenderKey, that submits invoice XML with its id and number,
 * returning an outcome or an error.
 */
using ErrorOr;

namespace Lorrenix.Application.Invoices.Services;

public interface IInvoiceSender
{
    string SenderKey { get; }

    Task<ErrorOr<InvoiceSendOutcome>> SendAsync(
        string invoiceId,
        string invoiceNumber,
        string xmlContent,
        string? companyCloudId = null,
        CancellationToken cancellationToken = default);
}
