/*
 * Clears the shared current-operator context by setting it to null, so admin checks in other
 * handlers fail until someone logs in again. It returns success whether or not anyone was logged
 * in.
 */
using System.Threading;
using System.Threading.Tasks;
using ErrorOr;
using Synaptrix;

namespace Lorrenix.Application.Operators.Commands.LogoutOperator;

internal sealed class LogoutOperatorCommandHandler : IRequestHandler<LogoutOperatorCommand, ErrorOr<Success>>
{
    private readonly ICurrentOperatorContext _currentOperator;

    public LogoutOperatorCommandHandler(ICurrentOperatorContext currentOperator)
    {
        _currentOperator = currentOperator;
    }

    public ValueTask<ErrorOr<Success>> Handle(LogoutOperatorCommand request, CancellationToken cancellationToken)
    {
        _currentOperator.SetCurrent(null);
        return ValueTask.FromResult<ErrorOr<Success>>(Result.Success);
    }
}
