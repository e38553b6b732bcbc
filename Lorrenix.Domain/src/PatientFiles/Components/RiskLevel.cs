/*
 * Four risk levels listed None through Imminent, valued zero to three.
 */
namespace Lorrenix.Domain.PatientFiles.Components;

public enum RiskLevel
{
    None,
    Passive,
    Active,
    Imminent
}
