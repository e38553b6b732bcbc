/*
 * Restores an archived operator for an administrator. It checks the caller's admin flag, loads the
 * operator aggregate by id, calls its Restore method and writes it back through the repository. A
 * repository error from the load or the update is returned unchanged and ends the sequence, so the
 * update runs only after a successful load.
 */
using ErrorOr;
using Synaptrix;
using Lorrenix.Domain.Operators;

namespace Lorrenix.Application.Operators.Commands.RestoreOperator;

internal sealed class RestoreOperatorCommandHandler
    : IRequestHandler<RestoreOperatorCommand, ErrorOr<Success>>
{
    private readonly IOperatorRepository _repository;
    private readonly ICurrentOperatorContext _currentOperator;

    public RestoreOperatorCommandHandler(
        IOperatorRepository repository,
        ICurrentOperatorContext currentOperator)
    {
        _repository = repository;
        _currentOperator = currentOperator;
    }

    public async ValueTask<ErrorOr<Success>> Handle(
        RestoreOperatorCommand request,
        CancellationToken cancellationToken)
    {
        // A missing current operator also fails this check, because null is not equal to true, so
        // unauthenticated callers get Forbidden as well.
        if (_currentOperator.Current?.IsAdmin != true)
            return Error.Forbidden("Operators.AdminRequired", "Solo l'amministratore può ripristinare operatori.");

        var aggregateResult = await _repository.GetByIdAsync(new OperatorId(request.OperatorId), cancellationToken);
        if (aggregateResult.IsError)
            return aggregateResult.Errors;

        var @operator = aggregateResult.Value;
        @operator.Restore();

        var updateResult = await _repository.UpdateAsync(@operator, cancellationToken);
        if (updateResult.IsError)
            return updateResult.Errors;

        return Result.Success;
    }
}
