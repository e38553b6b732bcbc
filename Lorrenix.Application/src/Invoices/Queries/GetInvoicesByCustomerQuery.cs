/*
 * Lists every invoice belonging to one customer. The handler turns the customer id string into a
 * CustomerId, asks the repository for that customer's invoices and maps each one to an InvoiceDto.
 * A repository error is returned instead of the list.
 */
using Lorrenix.Application.Invoices.DTOs;
using ErrorOr;
using Synaptrix;
using Lorrenix.Domain.Invoices;

namespace Lorrenix.Application.Invoices.Queries;

/// <summary>Query returning all invoices of a customer.</summary>
public sealed record GetInvoicesByCustomerQuery(string CustomerId)
    : IRequest<ErrorOr<IReadOnlyList<InvoiceDto>>>;

/// <summary>Pure data movement: no Synapse notifications.</summary>
internal sealed class GetInvoicesByCustomerQueryHandler
    : IRequestHandler<GetInvoicesByCustomerQuery, ErrorOr<IReadOnlyList<InvoiceDto>>>
{
    private readonly IInvoiceRepository _repository;

    public GetInvoicesByCustomerQueryHandler(IInvoiceRepository repository)
    {
        _repository = repository;
    }

    public async ValueTask<ErrorOr<IReadOnlyList<InvoiceDto>>> Handle(GetInvoicesByCustomerQuery request, CancellationToken cancellationToken)
    {
        // The string goes straight to CustomerId.Parse and no ErrorOr validation error is built
        // here, so malformed input is handled however Parse handles it.
        ErrorOr<IReadOnlyList<Invoice>> entities = await _repository.GetByCustomerAsync(Lorrenix.Domain.Customers.CustomerId.Parse(request.CustomerId), cancellationToken);
        if (entities.IsError)
        {
            return entities.Errors;
        }

        // Each entity is mapped with InvoiceMapper.ToDto and copied into an array. A customer with
        // no invoices gives an empty list.
        IReadOnlyList<InvoiceDto> dtos = entities.Value.Select(InvoiceMapper.ToDto).ToArray();
        return ErrorOrFactory.From(dtos);
    }
}
