/*
 * Bootstraps the admin account without repeating it. If the repository reports an admin, the
 * handler succeeds without writing. Otherwise it adds the operator built by Operator.CreateAdmin.
 */
using System.Threading;
using System.Threading.Tasks;
using ErrorOr;
using Lorrenix.Domain.Operators;
using Synaptrix;

namespace Lorrenix.Application.Operators.Commands.EnsureAdminCreated;

internal sealed class EnsureAdminCreatedCommandHandler
    : IRequestHandler<EnsureAdminCreatedCommand, ErrorOr<Success>>
{
    private readonly IOperatorRepository _repository;

    public EnsureAdminCreatedCommandHandler(IOperatorRepository repository)
    {
        _repository = repository;
    }

    public async ValueTask<ErrorOr<Success>> Handle(EnsureAdminCreatedCommand request, CancellationToken cancellationToken)
    {
        var exists = await _repository.ExistsAdminAsync(cancellationToken);
        if (exists)
        {
            return Result.Success;
        }

        // CreateAdmin returns the operator directly, with no error result to check, so only the
        // add can report errors.
        var admin = Operator.CreateAdmin();
        var addResult = await _repository.AddAsync(admin, cancellationToken);
        return addResult.IsError ? addResult.Errors : Result.Success;
    }
}
