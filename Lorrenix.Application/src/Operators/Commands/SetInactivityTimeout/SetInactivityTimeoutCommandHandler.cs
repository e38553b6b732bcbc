/*
 * Saves the module's inactivity timeout for an administrator after checking the caller's admin
 * flag and the timeout's lower bound, wrapping the value in the settings record passed to the
 * settings store.
 */
using ErrorOr;
using Synaptrix;
using Lorrenix.Application.Operators.DTOs;

namespace Lorrenix.Application.Operators.Commands.SetInactivityTimeout;

internal sealed class SetInactivityTimeoutCommandHandler
    : IRequestHandler<SetInactivityTimeoutCommand, ErrorOr<Success>>
{
    private readonly IOperatorsModuleSettingsStore _store;
    private readonly ICurrentOperatorContext _currentOperator;

    public SetInactivityTimeoutCommandHandler(
        IOperatorsModuleSettingsStore store,
        ICurrentOperatorContext currentOperator)
    {
        _store = store;
        _currentOperator = currentOperator;
    }

    public async ValueTask<ErrorOr<Success>> Handle(
        SetInactivityTimeoutCommand request,
        CancellationToken cancellationToken)
    {
        // This check runs before validation, so a non-admin gets Forbidden even when the timeout
        // is invalid.
        if (_currentOperator.Current?.IsAdmin != true)
            return Error.Forbidden("Operators.AdminRequired", "Solo l'amministratore può modificare le impostazioni del modulo.");

        // A null timeout passes straight through and disables the timeout. A value such as 30
        // seconds is rejected, while exactly 1 minute is accepted.
        if (request.Timeout is { } timeout && timeout < TimeSpan.FromMinutes(1))
            return Error.Validation("Operators.InvalidTimeout", "Il timeout di inattività deve essere di almeno 1 minuto.");

        await _store.SaveAsync(new OperatorsModuleSettingsDto(request.Timeout), cancellationToken);
        return Result.Success;
    }
}
