/*
 * Request carrying free-text search input and a result count K, which defaults to five, answered
 * with invoice DTOs or errors.
 */
using ErrorOr;
using Lorrenix.Application.Invoices.DTOs;
using Synaptrix;

namespace Lorrenix.Application.Invoices.Queries.SemanticSearchInvoices;

public sealed record SemanticSearchInvoicesQuery(string Query, int K = 5)
    : IRequest<ErrorOr<IReadOnlyList<InvoiceDto>>>;
