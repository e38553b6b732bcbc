/*
 * Changes or resets an operator's PIN. When a current PIN is given, the caller must prove it and
 * choose a different one; when none is given, only an admin may reset it. The new PIN is set
 * through the domain object with the injected hasher, the must-change flag is cleared, and the
 * operator is saved. Any failing step returns its errors, and nothing is stored before the final
 * update.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using ErrorOr;
using Lorrenix.Domain.Operators;
using Synaptrix;

namespace Lorrenix.Application.Operators.Commands.ChangeOperatorPin;

internal sealed class ChangeOperatorPinCommandHandler : IRequestHandler<ChangeOperatorPinCommand, ErrorOr<Success>>
{
    private readonly IOperatorRepository _repository;
    private readonly IPinHasher _hasher;
    private readonly ICurrentOperatorContext _currentOperator;

    public ChangeOperatorPinCommandHandler(
        IOperatorRepository repository,
        IPinHasher hasher,
        ICurrentOperatorContext currentOperator)
    {
        _repository = repository;
        _hasher = hasher;
        _currentOperator = currentOperator;
    }

    public async ValueTask<ErrorOr<Success>> Handle(ChangeOperatorPinCommand request, CancellationToken cancellationToken)
    {
        var lookup = await _repository.GetByIdAsync(new OperatorId(request.OperatorId), cancellationToken);
        if (lookup.IsError)
        {
            return lookup.Errors;
        }

        var op = lookup.Value;
        var isAdmin = _currentOperator.Current?.IsAdmin == true;

        // A null CurrentPin is the admin reset path, and on it the old PIN is never verified.
        if (request.CurrentPin is null)
        {
            if (!isAdmin)
            {
                return Error.Forbidden("Operators.AdminRequired", "Solo l'amministratore può reimpostare il PIN senza fornire quello attuale.");
            }
        }
        else
        {
            // An operator with no stored hash or salt can never pass this check, so only the admin
            // reset path can give such an operator a PIN.
            if (op.PinHash is null || op.PinSalt is null || !_hasher.Verify(request.CurrentPin, op.PinHash, op.PinSalt))
            {
                return Error.Unauthorized("Operators.WrongPin", "PIN attuale non corretto.");
            }

            // Ordinal comparison, so "1234" against "1234" is rejected, while any difference at
            // all in the characters counts as a new PIN.
            if (string.Equals(request.CurrentPin, request.NewPin, StringComparison.Ordinal))
            {
                return Error.Validation("Operators.SamePin", "Il nuovo PIN deve essere diverso dal precedente.");
            }
        }

        var setResult = op.SetPin(request.NewPin, _hasher);
        if (setResult.IsError)
        {
            return setResult.Errors;
        }

        // Cleared only after SetPin succeeds, so a rejected new PIN leaves the flag as it was.
        op.ClearMustChangePin();

        var updateResult = await _repository.UpdateAsync(op, cancellationToken);
        return updateResult.IsError ? updateResult.Errors : Result.Success;
    }
}
