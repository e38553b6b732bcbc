namespace Lorrenix.Application.Operators.DTOs;

/// <summary>
/// Operatore autenticato restituito dal login.
/// </summary>
public sealed record OperatorDto(Guid Id, string Name, bool IsAdmin);
