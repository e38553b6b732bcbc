namespace Lorrenix.Domain.PatientFiles.Components;

/// <summary>
/// How the pain behaves over the day.
/// </summary>
public sealed record PainPattern24h(
    bool MorningStiffness = false,
    bool NightPain = false,
    bool WorseAtEnd = false);
