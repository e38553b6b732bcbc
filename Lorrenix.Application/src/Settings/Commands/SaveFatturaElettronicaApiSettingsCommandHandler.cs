/*
 * Validates the FatturaElettronica API settings command and, only if every field is present,
 * persists the settings through the store.
 */
using ErrorOr;
using Synaptrix;

namespace Lorrenix.Application.Settings.Commands;

internal sealed class SaveFatturaElettronicaApiSettingsCommandHandler :
	IRequestHandler<SaveFatturaElettronicaApiSettingsCommand, ErrorOr<Success>>
{
	private readonly IFatturaElettronicaApiSettingsStore _store;

	public SaveFatturaElettronicaApiSettingsCommandHandler(IFatturaElettronicaApiSettingsStore store)
		=> _store = store;

	public async ValueTask<ErrorOr<Success>> Handle(
		SaveFatturaElettronicaApiSettingsCommand request, CancellationToken cancellationToken)
	{
		// Checks run in order BaseUrl, Username, Password, and only the first failure is returned,
		// so a request with all three blank reports just BaseUrlRequired.
		if (string.IsNullOrWhiteSpace(request.BaseUrl))
			return Error.Validation(
				code: "ApiSettings.BaseUrlRequired",
				description: "L'URL base API è obbligatorio.");
		if (string.IsNullOrWhiteSpace(request.Username))
			return Error.Validation(
				code: "ApiSettings.UsernameRequired",
				description: "Lo username API è obbligatorio.");
		if (string.IsNullOrWhiteSpace(request.Password))
			return Error.Validation(
				code: "ApiSettings.PasswordRequired",
				description: "La password API è obbligatoria.");

		// BaseUrl and Username are trimmed before saving, but the password is stored as given, so
		// any leading or trailing spaces in it are kept.
		await _store.SaveSettingsAsync(
			new FatturaElettronicaApiSettingsDto(request.BaseUrl.Trim(), request.Username.Trim(), request.Password),
			cancellationToken);

		return Result.Success;
	}
}
