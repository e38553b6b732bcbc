namespace Lorrenix.Domain.PatientFiles.Components;

/// <summary>
/// Indicatori di rischio clinico tutti opzionali: la piattaforma non forza
/// rilevazioni che il dominio non ha ancora.
/// </summary>
public sealed record RischioClinico(
    RiskLevel? SuicidalIdeation = null,
    RiskLevel? SelfHarmRisk = null,
    RiskLevel? HeteroAggressionRisk = null,
    string? SafetyPlan = null,
    string? AssessmentNotes = null);
