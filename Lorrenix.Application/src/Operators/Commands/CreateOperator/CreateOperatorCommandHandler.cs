/*
 * Creates a new operator. The request is gated first by the Operators module being enabled and
 * then by the caller being an admin. The domain factory builds the operator from the name and PIN
 * with the injected hasher and may reject them. The result is added through the repository and
 * mapped to a DTO, and errors from any step are passed back as they are.
 */
using System.Threading;
using System.Threading.Tasks;
using ErrorOr;
using Lorrenix.Application.Modules;
using Lorrenix.Application.Operators.DTOs;
using Lorrenix.Domain.Modules;
using Lorrenix.Domain.Operators;
using Synaptrix;

namespace Lorrenix.Application.Operators.Commands.CreateOperator;

internal sealed class CreateOperatorCommandHandler : IRequestHandler<CreateOperatorCommand, ErrorOr<OperatorDto>>
{
    private readonly IOperatorRepository _repository;
    private readonly IPinHasher _hasher;
    private readonly IModuleRegistry _modules;
    private readonly ICurrentOperatorContext _currentOperator;

    public CreateOperatorCommandHandler(
        IOperatorRepository repository,
        IPinHasher hasher,
        IModuleRegistry modules,
        ICurrentOperatorContext currentOperator)
    {
        _repository = repository;
        _hasher = hasher;
        _modules = modules;
        _currentOperator = currentOperator;
    }

    public async ValueTask<ErrorOr<OperatorDto>> Handle(CreateOperatorCommand request, CancellationToken cancellationToken)
    {
        // This check runs before the admin check, so with the module off even an admin gets the
        // module error.
        if (!_modules.IsEnabled(LorrenixModule.Operators))
        {
            return Error.Forbidden("Operators.ModuleDisabled", "Il modulo Operatori non è attivo.");
        }

        if (_currentOperator.Current?.IsAdmin is not true)
        {
            return Error.Forbidden("Operators.AdminRequired", "Solo l'amministratore può creare nuovi operatori.");
        }

        var creation = Operator.Create(request.Name, request.Pin, _hasher);
        if (creation.IsError)
        {
            return creation.Errors;
        }

        var addResult = await _repository.AddAsync(creation.Value, cancellationToken);
        if (addResult.IsError)
        {
            return addResult.Errors;
        }

        // Maps the value returned by AddAsync, not the instance built before saving.
        return OperatorMapper.ToDto(addResult.Value);
    }
}
