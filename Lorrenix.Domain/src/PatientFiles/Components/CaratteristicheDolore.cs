namespace Lorrenix.Domain.PatientFiles.Components;

/// <summary>
/// Caratterizzazione clinica del dolore (modello PQRSTU standard medico):
/// posizione, irradiazione, qualità, VAS-0-10, fattori comportanti
/// miglioramento/peggioramento, pattern 24h.
/// </summary>
public sealed record CaratteristicheDolore(
    string? Location = null,
    string? Irradiation = null,
    PainQuality? Quality = null,
    int? VasIntensity = null,
    string? AggravatingFactors = null,
    string? RelievingFactors = null,
    PainPattern24h? Pattern = null);
