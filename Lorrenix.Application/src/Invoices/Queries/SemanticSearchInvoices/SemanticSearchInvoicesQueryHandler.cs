/*
 * Answers a semantic invoice search by turning the query text into an embedding vector, asking the
 * repository for K matches near that vector, and mapping each match to a DTO.
 */
using ErrorOr;
using Lorrenix.Application.Embedding;
using Lorrenix.Application.Invoices.DTOs;
using Lorrenix.Domain.Invoices;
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
        var vector = embedding.GenerateEmbedding(request.Query);

        var result = await repository.SemanticSearchAsync(vector.ToArray(), request.K, cancellationToken);

        // MatchFirst keeps only the first repository error, rewrapped as a failure coded
        // Invoice.RepositoryError with the original description.
        return result.MatchFirst<ErrorOr<IReadOnlyList<InvoiceDto>>>(
            invoices => invoices.Select(InvoiceMapper.ToDto).ToList(),
            error => Error.Failure("Invoice.RepositoryError", error.Description));
    }
}
