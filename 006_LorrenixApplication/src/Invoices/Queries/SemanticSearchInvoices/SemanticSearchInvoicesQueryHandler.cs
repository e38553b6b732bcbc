using ErrorOr;
using Lorrenix.Application.Embedding;
using Lorrenix.Application.Invoices.DTOs;
using Lorrenix.Domain.Invoices;
using Lorrenix.Domain.Invoices.Errors;
using Synaptrix;

namespace Lorrenix.Application.Invoices.Queries.SemanticSearchInvoices;

internal sealed class SemanticSearchInvoicesQueryHandler(
    IInvoiceRepository repository,
    ITextEmbeddingService embedding)
    : IRequestHandler<SemanticSearchInvoicesQuery, ErrorOr<IReadOnlyList<InvoiceDto>>>
{
    public async ValueTask<ErrorOr<IReadOnlyList<InvoiceDto>>> Handle(
        SemanticSearchInvoicesQuery request,
        CancellationToken cancellationToken)
    {
        var vector = await embedding.EmbedAsync(request.Query, cancellationToken);

        var result = await repository.SearchByEmbeddingAsync(vector.ToArray(), request.K, cancellationToken);

        // Only the first repository error survives. It is rewrapped as an invoice RepositoryError
        // that keeps just its description, so the original error's code and type never reach the
        // caller.
        return result.MatchFirst<ErrorOr<IReadOnlyList<InvoiceDto>>>(
            invoices => invoices.Select(InvoicesMapper.ToDto).ToList(),
            error => Errors.Invoice.RepositoryError(error.Description));
    }
}
