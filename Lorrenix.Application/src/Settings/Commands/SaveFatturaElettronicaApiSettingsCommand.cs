using ErrorOr;
using Synaptrix;

namespace Lorrenix.Application.Settings.Commands;

/// <summary>
/// Persiste le impostazioni del portale API FatturaElettronica.
/// Validazione:
///   - BaseUrl: obbligatoria
///   - Username: obbligatorio
///   - Password: obbligatoria
/// </summary>
public sealed record SaveFatturaElettronicaApiSettingsCommand(
	string BaseUrl,
	string Username,
	string Password) : IRequest<ErrorOr<Success>>;
