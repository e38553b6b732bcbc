/*
 * Red-flag screening answers; each flag defaults to false, so an unset flag reads as absent.
 */
namespace Lorrenix.Domain.PatientFiles.Components;

public sealed record RedFlags(
    bool UnexplainedWeightLoss = false,
    bool ConstantNightPain = false,
    bool Fever = false,
    bool RecentTraumaElderly = false,
    bool ProlongedCorticosteroidUse = false,
    string? OtherFlags = null);
