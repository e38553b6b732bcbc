/*
 * Validates and stores the Tessera Sanitaria credentials. Username, password and PIN must each be
 * non-blank, and they are checked in that order, so only the first failure is returned. The values
 * are then normalized into a settings DTO and saved through the settings store in a single call.
 */
using ErrorOr;
using Synaptrix;

namespace Lorrenix.Application.TesseraSanitaria.Commands.UpdateTesseraSanitariaSettings;

/// <summary>
/// Saves the Tessera Sanitaria STS service settings.
/// Saving settings never connects to the Tessera Sanitaria service.
/// </summary>
public sealed record UpdateTesseraSanitariaSettingsCommand(
    bool IsTest,
    string Username,
    string Password,
    string PinCode,
    string? OpzionaleEntratel) : IRequest<ErrorOr<Updated>>;

internal sealed class UpdateTesseraSanitariaSettingsCommandHandler(ITesseraSanitariaSettingsStore store)
    : IRequestHandler<UpdateTesseraSanitariaSettingsCommand, ErrorOr<Updated>>
{
    private readonly ITesseraSanitariaSettingsStore _store = store;

    public async ValueTask<ErrorOr<Updated>> Handle(
        UpdateTesseraSanitariaSettingsCommand request,
        CancellationToken cancellationToken)
    {
        if (string.IsNullOrWhiteSpace(request.Username))
        {
            return Error.Validation(
                code: "TesseraSanitariaSettings.UsernameRequired",
                description: "Il codice fiscale mittente (username) è obbligatorio.");
        }

        if (string.IsNullOrWhiteSpace(request.Password))
        {
            return Error.Validation(
                code: "TesseraSanitariaSettings.PasswordRequired",
                description: "La password è obbligatoria.");
        }

        if (string.IsNullOrWhiteSpace(request.PinCode))
        {
            return Error.Validation(
                code: "TesseraSanitariaSettings.PinCodeRequired",
                description: "Il pincode è obbligatorio.");
        }

        // Only the username and the optional Entratel value are trimmed, so the password and PIN
        // are stored exactly as typed, surrounding spaces included. A blank Entratel value such as
        // "  " is saved as null.
        var settings = new Lorrenix.Application.TesseraSanitaria.DTOs.TesseraSanitariaSettingsDto(
            IsTest: request.IsTest,
            Username: request.Username.Trim(),
            Password: request.Password,
            PinCode: request.PinCode,
            OpzionaleEntratel: string.IsNullOrWhiteSpace(request.OpzionaleEntratel)
                ? null
                : request.OpzionaleEntratel.Trim());

        await _store.SaveAsync(settings, cancellationToken);

        // Updated is returned once the store's save completes; an exception from the store
        // propagates instead.
        return Result.Updated;
    }
}
