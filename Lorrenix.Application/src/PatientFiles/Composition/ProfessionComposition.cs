/*
 * Maps each professional profile to the ordered list of anamnesis component codes that apply to
 * it. Each list is built once, when the class is initialised, by spreading the shared base array
 * and then appending codes specific to the discipline. For returns one of these shared lists, and
 * IsApplicable answers membership questions by looking up that same list.
 */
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
    /// Callers receive the codes in this order. Every profile starts with the mandatory, per-episode
    /// and common sections (the first groups of <see cref="AnamnesisComponentCode" />), then its own
    /// discipline's group.
    /// </summary>
    private static readonly AnamnesisComponentCode[] _base =
    [
        AnamnesisComponentCode.DatiPaziente,
        AnamnesisComponentCode.ContattiEmergenza,
        AnamnesisComponentCode.MedicoCurante,
        AnamnesisComponentCode.Consensi,
        AnamnesisComponentCode.MotivoConsulto,
        AnamnesisComponentCode.CaratteristicheDolore,
        AnamnesisComponentCode.BodyChart,
        AnamnesisComponentCode.SintomiAssociati,
        AnamnesisComponentCode.LimitazioniFunzionali,
        AnamnesisComponentCode.StileDiVita,
        AnamnesisComponentCode.AnamnesiGinecologica,
        AnamnesisComponentCode.AnamnesiLavorativa
    ];

    /// <summary>
    /// The osteopath's extras match the physiotherapist's except for the osteopathic systems
    /// review.
    /// </summary>
    private static readonly IReadOnlyList<AnamnesisComponentCode> _osteopata =
    [
        .. _base,
        AnamnesisComponentCode.RevisioneSistemiOsteopatica,
        AnamnesisComponentCode.ValutazioneBiomeccanica,
        AnamnesisComponentCode.RedFlags,
        AnamnesisComponentCode.AnamnesiLocomotore
    ];

    /// <summary>
    /// The physiotherapist's extras match the osteopath's except that RevisioneSistemiMedica takes
    /// the place of the osteopathic systems review.
    /// </summary>
    private static readonly IReadOnlyList<AnamnesisComponentCode> _fisioterapista =
    [
        .. _base,
        AnamnesisComponentCode.RevisioneSistemiMedica,
        AnamnesisComponentCode.ValutazioneBiomeccanica,
        AnamnesisComponentCode.RedFlags,
        AnamnesisComponentCode.AnamnesiLocomotore
    ];

    /// <summary>
    /// The physician gets eight extra codes after the twelve base codes, so this is the longest
    /// list at 20 entries.
    /// </summary>
    private static readonly IReadOnlyList<AnamnesisComponentCode> _medico =
    [
        .. _base,
        AnamnesisComponentCode.AnamnesiPatologicaRemota,
        AnamnesisComponentCode.AnamnesiPatologicaRemotaMedica,
        AnamnesisComponentCode.AnamnesiPatologicaProssima,
        AnamnesisComponentCode.AnamnesiPatologicaProssimaMedica,
        AnamnesisComponentCode.AnamnesiFamiliare,
        AnamnesisComponentCode.AnamnesiFisiologicaMedica,
        AnamnesisComponentCode.AllergieIntolleranze,
        AnamnesisComponentCode.TerapiaFarmacologica
    ];

    private static readonly IReadOnlyList<AnamnesisComponentCode> _psicologo =
    [
        .. _base,
        AnamnesisComponentCode.MotivoConsultazionePsicologica,
        AnamnesisComponentCode.StoriaProblemaPsicologico,
        AnamnesisComponentCode.StoriaPersonaleSviluppo,
        AnamnesisComponentCode.ProfiloPersonalita,
        AnamnesisComponentCode.AnamnesiPsichiatrica,
        AnamnesisComponentCode.RischioClinico
    ];

    /// <summary>
    /// There is no discipline group here, so the nutritionist gets exactly the base codes in base
    /// order.
    /// </summary>
    private static readonly IReadOnlyList<AnamnesisComponentCode> _nutrizionista = _base;

    /// <summary>
    /// Returns one of the static lists, so repeated calls for the same profile return the same
    /// object.
    /// </summary>
    public static IReadOnlyList<AnamnesisComponentCode> For(ProfessionalProfile profile)
    {
        // A profile value with no arm here, such as an undefined enum value, yields an empty list
        // rather than an exception.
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
        // Uses a linear LINQ Contains over at most 20 codes; any profile without a mapping yields
        // false for every code.
        return For(profile).Contains(code);
    }
}
