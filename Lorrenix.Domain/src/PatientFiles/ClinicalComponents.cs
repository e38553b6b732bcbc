using Lorrenix.Domain.PatientFiles.Components;

namespace Lorrenix.Domain.PatientFiles;

/// <summary>
/// Projection of the optional clinical components linked to a patient file.
/// </summary>
/// <remarks>
/// Only components that exist for a file are populated; the rest stay <c>null</c>.
/// </remarks>
public sealed record ClinicalComponents(
    ContattiEmergenza? ContattiEmergenza = null,
    MedicoCurante? MedicoCurante = null,
    Consensi? Consensi = null,
    MotivoConsulto? MotivoConsulto = null,
    CaratteristicheDolore? CaratteristicheDolore = null,
    BodyChart? BodyChart = null,
    SintomiAssociati? SintomiAssociati = null,
    LimitazioniFunzionali? LimitazioniFunzionali = null,
    StileDiVita? StileDiVita = null,
    AnamnesiGinecologica? AnamnesiGinecologica = null,
    AnamnesiLavorativa? AnamnesiLavorativa = null,
    AnamnesiPatologicaRemota? AnamnesiPatologicaRemota = null,
    AnamnesiPatologicaRemotaMedica? AnamnesiPatologicaRemotaMedica = null,
    AnamnesiPatologicaProssima? AnamnesiPatologicaProssima = null,
    AnamnesiPatologicaProssimaMedica? AnamnesiPatologicaProssimaMedica = null,
    AnamnesiFamiliare? AnamnesiFamiliare = null,
    AnamnesiFisiologicaMedica? AnamnesiFisiologicaMedica = null,
    AllergieIntolleranze? AllergieIntolleranze = null,
    TerapiaFarmacologica? TerapiaFarmacologica = null,
    RevisioneSistemiOsteopatica? RevisioneSistemiOsteopatica = null,
    RevisioneSistemiMedica? RevisioneSistemiMedica = null,
    ValutazioneBiomeccanica? ValutazioneBiomeccanica = null,
    RedFlags? RedFlags = null,
    AnamnesiLocomotore? AnamnesiLocomotore = null,
    MotivoConsultazionePsicologica? MotivoConsultazionePsicologica = null,
    StoriaProblemaPsicologico? StoriaProblemaPsicologico = null,
    StoriaPersonaleSviluppo? StoriaPersonaleSviluppo = null,
    ProfiloPersonalita? ProfiloPersonalita = null,
    AnamnesiPsichiatrica? AnamnesiPsichiatrica = null,
    RischioClinico? RischioClinico = null)
{
    /// <summary>An empty projection with no components.</summary>
    public static readonly ClinicalComponents Empty = new();

    /// <summary>
    /// The component codes carried by this projection, in declaration order.
    /// </summary>
    public static IReadOnlyList<AnamnesisComponentCode> AllCodes { get; } =
    [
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
        AnamnesisComponentCode.AnamnesiLavorativa,
        AnamnesisComponentCode.AnamnesiPatologicaRemota,
        AnamnesisComponentCode.AnamnesiPatologicaRemotaMedica,
        AnamnesisComponentCode.AnamnesiPatologicaProssima,
        AnamnesisComponentCode.AnamnesiPatologicaProssimaMedica,
        AnamnesisComponentCode.AnamnesiFamiliare,
        AnamnesisComponentCode.AnamnesiFisiologicaMedica,
        AnamnesisComponentCode.AllergieIntolleranze,
        AnamnesisComponentCode.TerapiaFarmacologica,
        AnamnesisComponentCode.RevisioneSistemiOsteopatica,
        AnamnesisComponentCode.RevisioneSistemiMedica,
        AnamnesisComponentCode.ValutazioneBiomeccanica,
        AnamnesisComponentCode.RedFlags,
        AnamnesisComponentCode.AnamnesiLocomotore,
        AnamnesisComponentCode.MotivoConsultazionePsicologica,
        AnamnesisComponentCode.StoriaProblemaPsicologico,
        AnamnesisComponentCode.StoriaPersonaleSviluppo,
        AnamnesisComponentCode.ProfiloPersonalita,
        AnamnesisComponentCode.AnamnesiPsichiatrica,
        AnamnesisComponentCode.RischioClinico,
    ];

    /// <summary>
    /// The value for <paramref name="code"/>, or <c>null</c> if the component does not
    /// exist for this file. <see cref="AnamnesisComponentCode.DatiPaziente"/> is not
    /// carried here and returns <c>null</c>.
    /// </summary>
    public object? GetByCode(AnamnesisComponentCode code) => code switch
    {
        AnamnesisComponentCode.ContattiEmergenza => ContattiEmergenza,
        AnamnesisComponentCode.MedicoCurante => MedicoCurante,
        AnamnesisComponentCode.Consensi => Consensi,
        AnamnesisComponentCode.MotivoConsulto => MotivoConsulto,
        AnamnesisComponentCode.CaratteristicheDolore => CaratteristicheDolore,
        AnamnesisComponentCode.BodyChart => BodyChart,
        AnamnesisComponentCode.SintomiAssociati => SintomiAssociati,
        AnamnesisComponentCode.LimitazioniFunzionali => LimitazioniFunzionali,
        AnamnesisComponentCode.StileDiVita => StileDiVita,
        AnamnesisComponentCode.AnamnesiGinecologica => AnamnesiGinecologica,
        AnamnesisComponentCode.AnamnesiLavorativa => AnamnesiLavorativa,
        AnamnesisComponentCode.AnamnesiPatologicaRemota => AnamnesiPatologicaRemota,
        AnamnesisComponentCode.AnamnesiPatologicaRemotaMedica => AnamnesiPatologicaRemotaMedica,
        AnamnesisComponentCode.AnamnesiPatologicaProssima => AnamnesiPatologicaProssima,
        AnamnesisComponentCode.AnamnesiPatologicaProssimaMedica => AnamnesiPatologicaProssimaMedica,
        AnamnesisComponentCode.AnamnesiFamiliare => AnamnesiFamiliare,
        AnamnesisComponentCode.AnamnesiFisiologicaMedica => AnamnesiFisiologicaMedica,
        AnamnesisComponentCode.AllergieIntolleranze => AllergieIntolleranze,
        AnamnesisComponentCode.TerapiaFarmacologica => TerapiaFarmacologica,
        AnamnesisComponentCode.RevisioneSistemiOsteopatica => RevisioneSistemiOsteopatica,
        AnamnesisComponentCode.RevisioneSistemiMedica => RevisioneSistemiMedica,
        AnamnesisComponentCode.ValutazioneBiomeccanica => ValutazioneBiomeccanica,
        AnamnesisComponentCode.RedFlags => RedFlags,
        AnamnesisComponentCode.AnamnesiLocomotore => AnamnesiLocomotore,
        AnamnesisComponentCode.MotivoConsultazionePsicologica => MotivoConsultazionePsicologica,
        AnamnesisComponentCode.StoriaProblemaPsicologico => StoriaProblemaPsicologico,
        AnamnesisComponentCode.StoriaPersonaleSviluppo => StoriaPersonaleSviluppo,
        AnamnesisComponentCode.ProfiloPersonalita => ProfiloPersonalita,
        AnamnesisComponentCode.AnamnesiPsichiatrica => AnamnesiPsichiatrica,
        AnamnesisComponentCode.RischioClinico => RischioClinico,
        _ => null,
    };
}
