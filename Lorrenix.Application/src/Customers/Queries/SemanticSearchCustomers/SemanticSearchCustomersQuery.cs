/*
 * Matches customers against free text. The handler turns the query text into an embedding, passes
 * it with K to the repository's semantic search, and maps each result to a CustomerDto, passing
 * errors through.
 */
using ErrorOr;
using Lorrenix.Application.Customers.DTOs;
using Lorrenix.Application.Embedding;
using Lorrenix.Domain.Customers;
using Synaptrix;

namespace Lorrenix.Application.Customers.Queries.SemanticSearchCustomers;

/// <summary>
/// K is the result count handed to the repository, 5 when omitted; the handler does not check its
/// range.
/// </summary>
public sealed record SemanticSearchCustomersQuery(
    string Query,
    int K = 5
) : IRequest<ErrorOr<IReadOnlyList<CustomerDto>>>;

internal sealed class SemanticSearchCustomersQueryHandler(
    ICustomerRepository repository,
    ITextEmbeddingService embedding)
    : IRequestHandler<SemanticSearchCustomersQuery, ErrorOr<IReadOnlyList<CustomerDto>>>
{
    public async ValueTask<ErrorOr<IReadOnlyList<CustomerDto>>> Handle(
        SemanticSearchCustomersQuery request,
        CancellationToken cancellationToken)
    {
        var result = await repository.SemanticSearchAsync(embedding.GenerateEmbedding(request.Query), request.K, cancellationToken);
        return result.IsError
            ? result.Errors
            : result.Value.Select(CustomerMapper.ToDto).ToList();
    }
}
