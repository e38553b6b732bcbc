/*
 * Set is zero, so an unassigned value reads as Set; Cleared is one.
 */
namespace Lorrenix.Domain.PatientFiles;

public enum ComponentChangeKind
{
    Set = 0,
    Cleared = 1
}
