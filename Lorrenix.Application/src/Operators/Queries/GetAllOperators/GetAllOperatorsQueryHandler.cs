/*
 * Returns the operators from the repository's GetAllAsync as list rows, using the same mapping as
 * the active-operator query. A repository error is returned unchanged.
 */
using ErrorOr;
using Synaptrix;
using Lorrenix.Application.Operators.DTOs;
using Lorrenix.Domain.Operators;

namespace Lorrenix.Application.Operators.Queries.GetAllOperators;

internal sealed class GetAllOperatorsQueryHandler
    : IRequestHandler<GetAllOperatorsQuery, ErrorOr<IReadOnlyList<OperatorListItemDto>>>
{
    private readonly IOperatorRepository _repository;

    public GetAllOperatorsQueryHandler(IOperatorRepository repository)
    {
        _repository = repository;
    }

    public async ValueTask<ErrorOr<IReadOnlyList<OperatorListItemDto>>> Handle(
        GetAllOperatorsQuery request,
        CancellationToken cancellationToken)
    {
        var result = await _repository.GetAllAsync(cancellationToken);
        if (result.IsError)
            return result.Errors;

        // Each row copies the id value, name, admin flag, pending PIN change and archived flag.
        // ToArray builds the list eagerly, so an empty repository result gives an empty array, not
        // an error.
        return result.Value.Select(o => new OperatorListItemDto(
            o.Id.Value,
            o.Name,
            o.IsAdmin,
            o.MustChangePinOnNextLogin,
            o.IsArchived)).ToArray();
    }
}
