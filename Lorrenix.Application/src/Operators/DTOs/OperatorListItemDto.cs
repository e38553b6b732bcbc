namespace Lorrenix.Application.Operators.DTOs;

/// <summary>
/// Riga della lista operatori per i menu di selezione (non espone i PIN).
/// </summary>
public sealed record OperatorListItemDto(
    Guid Id,
    string Name,
    bool IsAdmin,
    bool MustChangePinOnNextLogin,
    bool IsArchived);
