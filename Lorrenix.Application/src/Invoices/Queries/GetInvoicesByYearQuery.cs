/*
 * Lists a company's invoices for one year. The handler turns the company id string into a
 * CompanyId, passes it with the year to the repository and maps each invoice to an InvoiceDto. A
 * repository error is returned instead of the list.
 */
using Lorrenix.Application.Invoices.DTOs;
using ErrorOr;
using Synaptrix;
using Lorrenix.Domain.Invoices;

namespace Lorrenix.Application.Invoices.Queries;

/// <summary>Query returning invoices of a company for a given fiscal year.</summary>
public sealed record GetInvoicesByYearQuery(string CompanyId, int Year)
    : IRequest<ErrorOr<IReadOnlyList<InvoiceDto>>>;

/// <summary>Pure data movement: no Synapse notifications.</summary>
internal sealed class GetInvoicesByYearQueryHandler
    : IRequestHandler<GetInvoicesByYearQuery, ErrorOr<IReadOnlyList<InvoiceDto>>>
{
    private readonly IInvoiceRepository _repository;

    public GetInvoicesByYearQueryHandler(IInvoiceRepository repository)
    {
        _repository = repository;
    }

    public async ValueTask<ErrorOr<IReadOnlyList<InvoiceDto>>> Handle(GetInvoicesByYearQuery request, CancellationToken cancellationToken)
    {
        // Year is passed on as given, with no range check here. The company id goes through
        // CompanyId.Parse, with no ErrorOr validation step before it.
        ErrorOr<IReadOnlyList<Invoice>> entities = await _repository.GetByCompanyAndYearAsync(Lorrenix.Domain.Companies.CompanyId.Parse(request.CompanyId), request.Year, cancellationToken);
        if (entities.IsError)
        {
            return entities.Errors;
        }

        // Each entity is mapped and copied into an array. A year with no invoices gives an empty
        // list.
        IReadOnlyList<InvoiceDto> dtos = entities.Value.Select(InvoiceMapper.ToDto).ToArray();
        return ErrorOrFactory.From(dtos);
    }
}
