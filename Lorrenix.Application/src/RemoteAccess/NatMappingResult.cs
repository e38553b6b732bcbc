namespace Lorrenix.Application.RemoteAccess;

/// <summary>
/// Risultato del tentativo di aprire la porta sul router.
/// </summary>
public sealed record NatMappingResult(
	int ExternalPort,
	string Protocol,
	DateTimeOffset LeaseExpiry);
