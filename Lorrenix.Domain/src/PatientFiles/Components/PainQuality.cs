/*
 * Five pain qualities; Stabbing is zero, so an unset value reads as Stabbing.
 */
namespace Lorrenix.Domain.PatientFiles.Components;

public enum PainQuality
{
    Stabbing,
    Dull,
    Burning,
    Throbbing,
    Other
}
