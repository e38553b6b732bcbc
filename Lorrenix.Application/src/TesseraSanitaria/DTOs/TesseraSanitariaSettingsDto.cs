/*
 * Positional record of a test flag and four nullable string settings.
 */
namespace Lorrenix.Application.TesseraSanitaria.DTOs;

public sealed record TesseraSanitariaSettingsDto(
    bool IsTest,
    string? Username,
    string? Password,
    string? PinCode,
    string? OpzionaleEntratel);
