/*
 * Returns the operators the repository reports as active, mapped to list rows for selection menus.
 * If the repository returns an error, that error is returned instead of a list.
 */
using ErrorOr;
using Synaptrix;
using Lorrenix.Application.Operators.DTOs;
using Lorrenix.Domain.Operators;

namespace Lorrenix.Application.Operators.Queries.GetActiveOperators;

internal sealed class GetActiveOperatorsQueryHandler
    : IRequestHandler<GetActiveOperatorsQuery, ErrorOr<IReadOnlyList<OperatorListItemDto>>>
{
    private readonly IOperatorRepository _repository;

    public GetActiveOperatorsQueryHandler(IOperatorRepository repository)
    {
        _repository = repository;
    }

    public async ValueTask<ErrorOr<IReadOnlyList<OperatorListItemDto>>> Handle(
        GetActiveOperatorsQuery request,
        CancellationToken cancellationToken)
    {
        var result = await _repository.GetAllActiveAsync(cancellationToken);
        if (result.IsError)
            return result.Errors;

        // ToArray builds the list here, so the caller does not get a deferred query. IsArchived is
        // copied from each operator rather than set to a fixed value.
        return result.Value.Select(o => new OperatorListItemDto(
            o.Id.Value,
            o.Name,
            o.IsAdmin,
            o.MustChangePinOnNextLogin,
            o.IsArchived)).ToArray();
    }
}
