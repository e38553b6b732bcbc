/*
 * Loads one customer by its string id and returns it as a CustomerDto. The handler rejects ids
 * that are not valid ULIDs before calling the repository. The query itself marks the call as
 * auditable and derives the audit target from the handler's response.
 */
using ErrorOr;
using Lorrenix.Application.Customers.DTOs;
using Lorrenix.Application.Privacy;
using Lorrenix.Domain.Customers;
using Lorrenix.Domain.Privacy;
using Synaptrix;

namespace Lorrenix.Application.Customers.Queries;

public sealed record GetCustomerByIdQuery(string Id)
    : IRequest<ErrorOr<CustomerDto>>,
      IAuditableRequest<ErrorOr<CustomerDto>>
{
    public AuditActionType Action => AuditActionType.CustomerViewed;

    /// <summary>
    /// Only a successful response for a Person customer yields a target. An error, any other
    /// customer type, or an id that does not parse back to a ULID gives null.
    /// </summary>
    public AuditTarget? ResolveTarget(ErrorOr<CustomerDto> response) =>
        response.IsError || response.Value.Type != CustomerType.Person
            ? null
            : Ulid.TryParse(response.Value.Id, out var ulid)
                ? new AuditTarget(
                    CustomerId: new CustomerId(ulid),
                    CustomerDisplayName: response.Value.DisplayName)
                : null;
}

internal sealed class GetCustomerByIdQueryHandler(ICustomerRepository repository)
    : IRequestHandler<GetCustomerByIdQuery, ErrorOr<CustomerDto>>
{
    public async ValueTask<ErrorOr<CustomerDto>> Handle(
        GetCustomerByIdQuery request,
        CancellationToken cancellationToken)
    {
        if (!Ulid.TryParse(request.Id, out var ulid))
            return Error.Validation("Customer.Id", "L'identificatore fornito non è un ULID valido.");

        var result = await repository.GetByIdAsync(new CustomerId(ulid), cancellationToken);

        return result.IsError
            ? result.Errors
            : CustomerMapper.ToDto(result.Value);
    }
}
