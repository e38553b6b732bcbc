/*
 * Answers the parameterless request for all customers by loading them from the repository and
 * mapping each one to a CustomerDto. Repository errors are passed back unchanged.
 */
using ErrorOr;
using Lorrenix.Application.Customers.DTOs;
using Lorrenix.Domain.Customers;
using Synaptrix;

namespace Lorrenix.Application.Customers.Queries;

public sealed record GetAllCustomersQuery : IRequest<ErrorOr<IReadOnlyList<CustomerDto>>>;

internal sealed class GetAllCustomersQueryHandler(ICustomerRepository repository)
    : IRequestHandler<GetAllCustomersQuery, ErrorOr<IReadOnlyList<CustomerDto>>>
{
    public async ValueTask<ErrorOr<IReadOnlyList<CustomerDto>>> Handle(
        GetAllCustomersQuery request,
        CancellationToken cancellationToken)
    {
        var result = await repository.GetAllAsync(cancellationToken);
        // Both branches rely on ErrorOr's implicit conversions from an error list and from the
        // materialised DTO list.
        return result.IsError
            ? result.Errors
            : result.Value.Select(CustomerMapper.ToDto).ToList();
    }
}
