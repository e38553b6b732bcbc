/*
 * Logs an operator in by id and PIN. It loads the operator, refuses archived ones and those with
 * no stored hash or salt, and verifies the PIN. Only then does it record the operator's DTO as the
 * current operator in the shared context, which other handlers read for their admin checks. The
 * result also tells the caller whether a PIN change is required.
 */
using System.Threading;
using System.Threading.Tasks;
using ErrorOr;
using Lorrenix.Application.Operators.DTOs;
using Lorrenix.Domain.Operators;
using Synaptrix;

namespace Lorrenix.Application.Operators.Commands.LoginOperator;

internal sealed class LoginOperatorCommandHandler : IRequestHandler<LoginOperatorCommand, ErrorOr<LoginResult>>
{
    private readonly IOperatorRepository _repository;
    private readonly IPinHasher _hasher;
    private readonly ICurrentOperatorContext _currentOperator;

    public LoginOperatorCommandHandler(IOperatorRepository repository, IPinHasher hasher, ICurrentOperatorContext currentOperator)
    {
        _repository = repository;
        _hasher = hasher;
        _currentOperator = currentOperator;
    }

    public async ValueTask<ErrorOr<LoginResult>> Handle(LoginOperatorCommand request, CancellationToken cancellationToken)
    {
        var result = await _repository.GetByIdAsync(new OperatorId(request.OperatorId), cancellationToken);
        if (result.IsError)
        {
            return result.Errors;
        }

        var op = result.Value;
        // The archived check comes before the PIN check, so an archived operator is refused even
        // with the right PIN.
        if (op.IsArchived)
        {
            return Error.Forbidden("Operators.Archived", "Operatore disabilitato.");
        }

        if (op.PinHash is null || op.PinSalt is null)
        {
            return Error.Forbidden("Operators.PinNotSet", "PIN non configurato.");
        }

        if (!_hasher.Verify(request.Pin, op.PinHash, op.PinSalt))
        {
            return Error.Unauthorized("Operators.WrongPin", "PIN non corretto.");
        }

        var dto = OperatorMapper.ToDto(op);
        // Replaces any previously set current operator; every failure above leaves the context
        // unchanged.
        _currentOperator.SetCurrent(dto);
        return new LoginResult(dto, op.MustChangePinOnNextLogin);
    }
}
