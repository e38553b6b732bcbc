/*
 * Three handedness values; RightHanded is zero and therefore the default.
 */
namespace Lorrenix.Domain.PatientFiles.Components;

public enum Handedness
{
    RightHanded,
    LeftHanded,
    Ambidextrous
}
