using ErrorOr;
using Lorrenix.Application.Invoices.Services;
using Lorrenix.Domain.Invoices;
using Synaptrix;

namespace Lorrenix.Application.Invoices.Commands;

/// <summary>
/// Requests the send of an existing invoice through a sender integration, optionally
/// selected by <c>SenderKey</c>.
/// </summary>
public sealed record SendInvoiceCommand(string InvoiceId, string? SenderKey = null) : IRequest<ErrorOr<InvoiceSendOutcome>>;
