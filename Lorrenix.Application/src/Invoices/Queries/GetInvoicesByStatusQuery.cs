/*
 * Lists the invoices that are in one status. The handler turns the status text into an
 * InvoiceStatus value, asks the repository for matching invoices and maps each one to an
 * InvoiceDto. A repository error is returned instead of the list.
 */
using Lorrenix.Application.Invoices.DTOs;
using ErrorOr;
using Synaptrix;
using Lorrenix.Domain.Invoices;

namespace Lorrenix.Application.Invoices.Queries;

/// <summary>Query returning invoices filtered by status.</summary>
public sealed record GetInvoicesByStatusQuery(string Status)
    : IRequest<ErrorOr<IReadOnlyList<InvoiceDto>>>;

/// <summary>Pure data movement: no Synapse notifications.</summary>
internal sealed class GetInvoicesByStatusQueryHandler
    : IRequestHandler<GetInvoicesByStatusQuery, ErrorOr<IReadOnlyList<InvoiceDto>>>
{
    private readonly IInvoiceRepository _repository;

    public GetInvoicesByStatusQueryHandler(IInvoiceRepository repository)
    {
        _repository = repository;
    }

    public async ValueTask<ErrorOr<IReadOnlyList<InvoiceDto>>> Handle(GetInvoicesByStatusQuery request, CancellationToken cancellationToken)
    {
        // Enum.Parse matches member names case-sensitively and also accepts numeric strings. Text
        // that matches neither throws ArgumentException rather than producing an ErrorOr error.
        ErrorOr<IReadOnlyList<Invoice>> entities = await _repository.GetByStatusAsync(Enum.Parse<InvoiceStatus>(request.Status), cancellationToken);
        if (entities.IsError)
        {
            return entities.Errors;
        }

        // Matching entities are mapped and copied into an array. A status with no invoices gives
        // an empty list.
        IReadOnlyList<InvoiceDto> dtos = entities.Value.Select(InvoiceMapper.ToDto).ToArray();
        return ErrorOrFactory.From(dtos);
    }
}
