namespace Lorrenix.Domain.PatientFiles.Components;

/// <summary>
/// Patient's privacy / treatment consents.
/// <para>
/// <b>GdprInformationProvided</b> = the patient was shown the GDPR informativa (Art. 13) and acknowledged it.
/// <br/><b>HealthTreatmentConsent</b> = explicit Art. 9 GDPR consent for processing of sensitive
/// health data for the treatment purposes covered by the informativa.
/// </para>
/// Two separate flags rather than one because GDPR Art. 7 demands that each consent be
/// freely given and demonstrable independently — bundling them would invalidate the consent.
/// </summary>
public sealed record Consensi(
    bool GdprInformationProvided = false,
    DateTimeOffset? GdprInformationProvidedAt = null,
    bool HealthTreatmentConsent = false,
    DateTimeOffset? HealthTreatmentConsentAt = null,
    string? Notes = null);
