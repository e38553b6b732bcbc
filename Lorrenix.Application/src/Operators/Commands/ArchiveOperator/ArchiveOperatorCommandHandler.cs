/*
 * Archives an operator on behalf of an admin. It checks the current operator's admin flag, loads
 * the target by id, asks the domain object to archive itself, then persists it. Each step returns
 * the first failure's errors unchanged, so a later step runs only after the earlier ones succeed.
 */
using System.Threading;
using System.Threading.Tasks;
using ErrorOr;
using Lorrenix.Domain.Operators;
using Synaptrix;

namespace Lorrenix.Application.Operators.Commands.ArchiveOperator;

internal sealed class ArchiveOperatorCommandHandler : IRequestHandler<ArchiveOperatorCommand, ErrorOr<Success>>
{
    private readonly IOperatorRepository _repository;
    private readonly ICurrentOperatorContext _currentOperator;

    public ArchiveOperatorCommandHandler(IOperatorRepository repository, ICurrentOperatorContext currentOperator)
    {
        _repository = repository;
        _currentOperator = currentOperator;
    }

    public async ValueTask<ErrorOr<Success>> Handle(ArchiveOperatorCommand request, CancellationToken cancellationToken)
    {
        // A missing current operator (nobody logged in), a null flag and a false flag all fail
        // here, before the repository is touched.
        if (_currentOperator.Current?.IsAdmin is not true)
        {
            return Error.Forbidden("Operators.AdminRequired", "Solo l'amministratore può archiviare operatori.");
        }

        var lookup = await _repository.GetByIdAsync(new OperatorId(request.OperatorId), cancellationToken);
        if (lookup.IsError)
        {
            return lookup.Errors;
        }

        var op = lookup.Value;
        // Archiving changes only the loaded instance in memory; nothing is stored until
        // UpdateAsync below, and an archive error skips the update entirely.
        var archiveResult = op.Archive();
        if (archiveResult.IsError)
        {
            return archiveResult.Errors;
        }

        var updateResult = await _repository.UpdateAsync(op, cancellationToken);
        return updateResult.IsError ? updateResult.Errors : Result.Success;
    }
}
