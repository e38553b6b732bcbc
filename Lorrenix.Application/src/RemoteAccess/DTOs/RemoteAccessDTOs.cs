namespace Lorrenix.Application.RemoteAccess.DTOs;

/// <summary>
/// Impostazioni persistite del servizio API remoto. Letto e aggiornato dal SlaveHostedService
/// e dai command/query handler.
/// </summary>
public sealed class RemoteAccessSettingsDto
{
	public Guid AppKey { get; set; }

	public bool IsEnabled { get; set; }

	/// <summary>
	/// Applies only when the stored settings do not set a port.
	/// </summary>
	public int LocalPort { get; set; } = 7433;

	/// <summary>
	/// The value is in minutes, not seconds.
	/// </summary>
	public int HeartbeatIntervalMinutes { get; set; } = 5;

	/// <summary>
	/// Stays null until a public address has been recorded.
	/// </summary>
	public string? LastKnownPublicIp { get; set; }

	public int? LastKnownExternalPort { get; set; }

	public string? LastNatProtocol { get; set; }

	/// <summary>
	/// Defaults to false, so settings with no recorded mapping attempt read as a failed mapping.
	/// </summary>
	public bool LastNatMappingSucceeded { get; set; }
}

/// <summary>
/// Vista minimale di un client remoto registrato per la lista in Settings.
/// </summary>
public sealed record RemoteClientDto(
	Guid Id,
	string DeviceName,
	DateTimeOffset RegisteredAt,
	DateTimeOffset? LastSeenAt,
	bool IsRevoked);

/// <summary>
/// Risposta di registrazione: contiene il token in chiaro una sola volta.
/// </summary>
public sealed record RemoteClientRegistrationResult(string PlainToken);
