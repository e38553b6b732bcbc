using ErrorOr;
using Synaptrix;
using Lorrenix.Domain.Companies;
using Lorrenix.Domain.Invoices;
using Lorrenix.Domain.Customers;

namespace Lorrenix.Application.Invoices.Commands;

/// <summary>
/// Command used to advance an invoice from <see cref="InvoiceStatus.Draft"/> to <see cref="InvoiceStatus.ReadyToSend"/>,
/// derivando supplier e customer snapshots dagli aggregate <see cref="Company"/> e <see cref="Customer"/>.
/// </summary>
public sealed record MarkInvoiceReadyToSendCommand(
    string InvoiceId) : IRequest<ErrorOr<Success>>;
