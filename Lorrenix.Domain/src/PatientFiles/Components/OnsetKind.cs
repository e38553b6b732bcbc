/*
 * Three onset kinds; Traumatic is zero and therefore the default value.
 */
namespace Lorrenix.Domain.PatientFiles.Components;

public enum OnsetKind
{
    Traumatic,
    Gradual,
    Other
}
