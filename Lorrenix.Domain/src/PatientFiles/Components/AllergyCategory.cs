/*
 * Four allergy categories, Drug through Other, numbered from zero.
 */
namespace Lorrenix.Domain.PatientFiles.Components;

public enum AllergyCategory
{
    Drug,
    Food,
    Environmental,
    Other
}
