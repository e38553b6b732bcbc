/*
 * Activates the operators module in three steps: it sets a PIN on the admin operator, saves the
 * admin, and then enables the module in the registry. Each step returns its errors unchanged and
 * stops the rest.
 */
using ErrorOr;
using Lorrenix.Application.Modules;
using Lorrenix.Domain.Modules;
using Lorrenix.Domain.Operators;
using Synaptrix;

namespace Lorrenix.Application.Operators.Commands.ActivateOperatorsModule;

internal sealed class ActivateOperatorsModuleCommandHandler(
    IOperatorRepository repository,
    IPinHasher hasher,
    IModuleRegistry modules)
    : IRequestHandler<ActivateOperatorsModuleCommand, ErrorOr<Success>>
{
    private readonly IOperatorRepository _repository = repository;
    private readonly IPinHasher _hasher = hasher;
    private readonly IModuleRegistry _modules = modules;

    public async ValueTask<ErrorOr<Success>> Handle(
        ActivateOperatorsModuleCommand request,
        CancellationToken cancellationToken)
    {
        var adminResult = await _repository.GetByIdAsync(OperatorId.Admin, cancellationToken);
        if (adminResult.IsError)
            return adminResult.Errors;

        var admin = adminResult.Value;

        // SetPin is given the hasher, so the admin entity hashes the PIN itself; a rejected PIN
        // returns before anything is saved.
        var pinResult = admin.SetPin(request.AdminPin, _hasher);
        if (pinResult.IsError)
            return pinResult.Errors;

        var updateResult = await _repository.UpdateAsync(admin, cancellationToken);
        if (updateResult.IsError)
            return updateResult.Errors;

        // Enabling runs only after the PIN is saved. If it fails, the saved PIN is not reverted
        // here.
        var enableResult = await _modules.SetEnabledAsync(LorrenixModule.Operators, true);
        if (enableResult.IsError)
            return enableResult.Errors;

        return Result.Success;
    }
}
