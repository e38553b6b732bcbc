using Lorrenix.Domain.PatientFiles;

namespace Lorrenix.Application.PatientFiles.Composition;

/// <summary>
///     Mappatura esplicita <see cref="ProfessionalProfile" /> -> lista di
///     <see cref="AnamnesisComponentCode" /> applicabili.
///     Compositore esplicito, niente AutoMapper: se aggiungi un componente basta
///     modificare l'array giusto, niente magia di reflection.
/// </summary>
public static class ProfessionComposition
{
    /// <summary>
    /// Callers receive the codes in this order.
    /// </summary>
    private static readonly IReadOnlyList<AnamnesisComponentCode> _osteopata =
    [
        AnamnesisComponentCode.RevisioneSistemiOsteopatica
    ];

    private static readonly IReadOnlyList<AnamnesisComponentCode> _fisioterapista =
    [
        AnamnesisComponentCode.RevisioneSistemiMedica
    ];

    /// <summary>
    /// An empty list means no history-taking component applies to this profile.
    /// </summary>
    private static readonly IReadOnlyList<AnamnesisComponentCode> _medico =
        Array.Empty<AnamnesisComponentCode>();

    private static readonly IReadOnlyList<AnamnesisComponentCode> _psicologo =
        Array.Empty<AnamnesisComponentCode>();

    private static readonly IReadOnlyList<AnamnesisComponentCode> _nutrizionista =
        Array.Empty<AnamnesisComponentCode>();

    /// <summary>
    /// Every call returns the same static list for a profile, so all callers share one instance.
    /// </summary>
    public static IReadOnlyList<AnamnesisComponentCode> For(ProfessionalProfile profile)
    {
        // Any value without its own arm, including an undefined cast, yields an empty list, so
        // IsApplicable returns false instead of throwing.
        return profile switch
        {
            ProfessionalProfile.Osteopata => _osteopata,
            ProfessionalProfile.Fisioterapista => _fisioterapista,
            ProfessionalProfile.Medico => _medico,
            ProfessionalProfile.Psicologo => _psicologo,
            ProfessionalProfile.Nutrizionista => _nutrizionista,
            _ => Array.Empty<AnamnesisComponentCode>()
        };
    }

    public static bool IsApplicable(ProfessionalProfile profile, AnamnesisComponentCode code)
    {
        // This scans at most six codes per call.
        return For(profile).Contains(code);
    }
}
