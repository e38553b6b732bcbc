/*
 * Requests that the invoice with the given string id be marked ready to send.
 */
using ErrorOr;
using Lorrenix.Domain.Invoices;
using Synaptrix;

namespace Lorrenix.Application.Invoices.Commands;

public sealed record MarkInvoiceReadyToSendCommand(string InvoiceId) : IRequest<ErrorOr<Success>>;
