namespace Lorrenix.Application.Settings;

/// <summary>
/// Runtime DTO for FatturaElettronica API settings.
/// </summary>
public sealed record FatturaElettronicaApiSettingsDto(string? BaseUrl, string? Username, string? Password);
