using ErrorOr;
using Synaptrix;

namespace Lorrenix.Application.PurchaseInvoices.Commands;

/// <summary>
/// The id arrives as a raw string. The handler, not this record, checks that it parses as a ULID.
/// </summary>
public sealed record MarkPurchaseInvoiceAsPaidCommand(string PurchaseInvoiceId)
    : IRequest<ErrorOr<PurchaseInvoiceSummaryDto>>;
