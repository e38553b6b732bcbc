/*
 * Shows a PIN reset dialog for an operator and returns a bool result.
 */
namespace Lorrenix.Application.Operators;

public interface IOperatorDialogService
{
    Task<bool> ShowResetPinAsync(Guid operatorId, string operatorName, bool isTargetAdmin);
}
