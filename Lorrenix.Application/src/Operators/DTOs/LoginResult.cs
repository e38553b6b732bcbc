namespace Lorrenix.Application.Operators.DTOs;

/// <summary>
/// Esito di un login riuscito: l'operatore autenticato e se deve obbligatoriamente cambiare PIN.
/// </summary>
public sealed record LoginResult(OperatorDto Operator, bool MustChangePin);
