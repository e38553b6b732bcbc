/*
 * Holds the result of sending an invoice: whether to mark it sent, the transmission identifiers,
 * SDI status fields and optional signed XML. Only ShouldMarkSent is required.
 */
namespace Lorrenix.Application.Invoices.Services;

public sealed record InvoiceSendOutcome(
    bool ShouldMarkSent,
    string ProgressiveId = "",
    string Format = "FPR12",
    string DestinationCode = "0000000",
    string? PecDestination = null,
    string SenderKey = "",
    string? SdiIdentificativo = null,
    string? SdiStato = null,
    string? SdiFileName = null,
    string? SdiMessage = null,
    string? SdiUpdatedAt = null,
    bool IsTerminal = false,
    string? SignedXml = null);
