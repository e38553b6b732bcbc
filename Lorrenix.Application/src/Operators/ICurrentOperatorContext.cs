/*
 * Holds the current operator; SetCurrent replaces it and OperatorChanged passes an OperatorDto to
 * listeners.
 */
using Lorrenix.Application.Operators.DTOs;

namespace Lorrenix.Application.Operators;

public interface ICurrentOperatorContext
{
    OperatorDto Current { get; }
    event Action<OperatorDto> OperatorChanged;
    void SetCurrent(OperatorDto op);
}
