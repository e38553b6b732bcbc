/*
 * Codes for anamnesis components, with explicit values grouped in bands of ten, so reordering
 * members keeps their numbers. Values start at 1, so default(AnamnesisComponentCode), which is
 * zero, matches no member.
 */
namespace Lorrenix.Domain.PatientFiles;

public enum AnamnesisComponentCode
{
    // Obbligatorie
    DatiPaziente = 1,
    ContattiEmergenza = 2,
    MedicoCurante = 3,
    Consensi = 4,

    // Obbligatorie per episodio
    MotivoConsulto = 10,
    CaratteristicheDolore = 11,
    BodyChart = 12,
    SintomiAssociati = 13,
    LimitazioniFunzionali = 14,

    // Comuni
    StileDiVita = 20,
    AnamnesiGinecologica = 21,
    AnamnesiLavorativa = 22,

    // Medica
    AnamnesiPatologicaRemota = 30,
    AnamnesiPatologicaRemotaMedica = 31,
    AnamnesiPatologicaProssima = 32,
    AnamnesiPatologicaProssimaMedica = 33,
    AnamnesiFamiliare = 34,
    AnamnesiFisiologicaMedica = 35,
    AllergieIntolleranze = 36,
    TerapiaFarmacologica = 37,

    // Osteopatica
    RevisioneSistemiOsteopatica = 40,
    RevisioneSistemiMedica = 41,
    /// <summary>
    /// ValutazioneBiomeccanica opens a new band at 50, although it sits under the same group
    /// comment as 40 and 41.
    /// </summary>
    ValutazioneBiomeccanica = 50,
    RedFlags = 51,
    AnamnesiLocomotore = 52,

    // Psicologica
    MotivoConsultazionePsicologica = 60,
    StoriaProblemaPsicologico = 61,
    StoriaPersonaleSviluppo = 62,
    ProfiloPersonalita = 63,
    AnamnesiPsichiatrica = 64,
    /// <summary>
    /// RischioClinico, at 65, is the highest value. Numbers in the gaps, such as 5 to 9, belong to
    /// no member.
    /// </summary>
    RischioClinico = 65
}
