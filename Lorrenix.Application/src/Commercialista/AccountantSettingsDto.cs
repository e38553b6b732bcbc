namespace Lorrenix.Application.Commercialista;

/// <summary>
/// DTO per ottenere le impostazioni del commercialista
/// </summary>
public sealed record AccountantSettingsDto(
    string Email);
