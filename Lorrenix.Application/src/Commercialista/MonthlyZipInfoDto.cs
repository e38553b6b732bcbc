namespace Lorrenix.Application.Commercialista;

/// <summary>
/// DTO per le informazioni sui file ZIP mensili
/// </summary>
public sealed record MonthlyZipInfoDto(
    int Month,
    bool IsGenerated,
    string? ZipPath);
