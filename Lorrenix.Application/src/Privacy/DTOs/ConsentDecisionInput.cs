namespace Lorrenix.Application.Privacy.DTOs;

/// <summary>Decisione di input di un singolo item, usata dai command di registrazione (frontend -> backend).</summary>
public sealed record ConsentDecisionInput(Guid ItemId, bool Granted);
