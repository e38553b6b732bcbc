/*
 * Fetches one invoice by its text identifier, and the query also supplies the audit action and
 * target for that view. The handler first checks that Id parses as a ULID, then loads the entity
 * and maps it to an InvoiceDto. ResolveTarget later reads that response to link the audit entry to
 * the invoice's customer.
 */
using Lorrenix.Application.Invoices.DTOs;
using ErrorOr;
using Synaptrix;
using Lorrenix.Domain.Invoices;

using Lorrenix.Application.Privacy;
using Lorrenix.Domain.Customers;
using Lorrenix.Domain.Privacy;

namespace Lorrenix.Application.Invoices.Queries;

/// <summary>Query returning a single invoice by identifier.</summary>
public sealed record GetInvoiceByIdQuery(string Id)
    : IRequest<ErrorOr<InvoiceDto>>, IAuditableRequest<ErrorOr<InvoiceDto>>
{
    public AuditActionType Action => AuditActionType.InvoiceViewed;

    /// <summary>
    /// Returns no target if the response is an error, has no CustomerId, or if either id fails to
    /// parse. CustomerId must parse as a ULID, while the DTO's Id must parse as a Guid to become
    /// the related entity id.
    /// </summary>
    public AuditTarget? ResolveTarget(ErrorOr<InvoiceDto> response) =>
        response.IsError || response.Value.CustomerId is null ||
        !Ulid.TryParse(response.Value.CustomerId, out Ulid cUlid) ||
        !Guid.TryParse(response.Value.Id, out Guid resourceId)
            ? null
            : new AuditTarget(
                new CustomerId(cUlid),
                RelatedEntityId: resourceId,
                RelatedEntityType: "Invoice");
}

/// <summary>Pure data movement: no Synapse notifications.</summary>
internal sealed class GetInvoiceByIdQueryHandler
    : IRequestHandler<GetInvoiceByIdQuery, ErrorOr<InvoiceDto>>
{
    private readonly IInvoiceRepository _repository;

    public GetInvoiceByIdQueryHandler(IInvoiceRepository repository)
    {
        _repository = repository;
    }

    public async ValueTask<ErrorOr<InvoiceDto>> Handle(GetInvoiceByIdQuery request, CancellationToken cancellationToken)
    {
        // A malformed id becomes a validation error before the repository is called.
        if (!Ulid.TryParse(request.Id, out Ulid parsed))
        {
            return Error.Validation(
                "Invoice.Id",
                "L'identificatore fornito non è un ULID valido.");
        }

        ErrorOr<Invoice> entity = await _repository.GetByIdAsync(new InvoiceId(parsed), cancellationToken);
        if (entity.IsError)
        {
            return entity.Errors;
        }

        return InvoiceMapper.ToDto(entity.Value);
    }
}
