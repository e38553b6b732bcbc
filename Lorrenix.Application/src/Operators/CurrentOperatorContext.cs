/*
 * Keeps the current operator behind a lock so that threads read and replace it consistently, and
 * raises OperatorChanged once the value has been swapped.
 */
using Lorrenix.Application.Operators.DTOs;

namespace Lorrenix.Application.Operators;

/// <summary>
/// Context operatore corrente, con accesso protetto da <c>lock</c>.
/// </summary>
public sealed class CurrentOperatorContext : ICurrentOperatorContext
{
    private readonly object _lock = new();
    private OperatorDto? _current;

    public OperatorDto? Current
    {
        get
        {
            lock (_lock)
            {
                return _current;
            }
        }
    }

    public event Action<OperatorDto?>? OperatorChanged;

    public void SetCurrent(OperatorDto? op)
    {
        OperatorDto? previous;
        lock (_lock)
        {
            previous = _current;
            _current = op;
        }

        // The check is by reference, so setting the same instance again raises nothing. Handlers
        // run after the lock is released.
        if (!ReferenceEquals(previous, op))
        {
            OperatorChanged?.Invoke(op);
        }
    }
}
