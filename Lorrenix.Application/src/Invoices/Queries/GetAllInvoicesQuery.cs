/*
 * Answers a request for every stored invoice. It loads all Invoice entities from the repository
 * and maps each one to an InvoiceDto. If the repository returns an error, that error is passed
 * back unchanged and no list is returned.
 */
using Lorrenix.Application.Invoices.DTOs;
using ErrorOr;
using Synaptrix;
using Lorrenix.Domain.Invoices;

namespace Lorrenix.Application.Invoices.Queries;

/// <summary>Query returning every persisted invoice.</summary>
public sealed record GetAllInvoicesQuery : IRequest<ErrorOr<IReadOnlyList<InvoiceDto>>>;

/// <summary>Pure data movement: no Synapse notifications.</summary>
internal sealed class GetAllInvoicesQueryHandler
    : IRequestHandler<GetAllInvoicesQuery, ErrorOr<IReadOnlyList<InvoiceDto>>>
{
    private readonly IInvoiceRepository _repository;

    public GetAllInvoicesQueryHandler(IInvoiceRepository repository)
    {
        _repository = repository;
    }

    public async ValueTask<ErrorOr<IReadOnlyList<InvoiceDto>>> Handle(GetAllInvoicesQuery request, CancellationToken cancellationToken)
    {
        ErrorOr<IReadOnlyList<Invoice>> entities = await _repository.GetAllAsync(cancellationToken);
        if (entities.IsError)
        {
            return entities.Errors;
        }

        // ToArray builds the mapped list once, before the handler returns. An empty repository
        // result gives an empty array, not an error.
        IReadOnlyList<InvoiceDto> dtos = entities.Value.Select(InvoiceMapper.ToDto).ToArray();
        return ErrorOrFactory.From(dtos);
    }
}
