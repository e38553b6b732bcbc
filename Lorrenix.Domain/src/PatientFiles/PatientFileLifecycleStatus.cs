/*
 * Four lifecycle states valued 1 to 4; zero is not a member.
 */
namespace Lorrenix.Domain.PatientFiles;

public enum PatientFileLifecycleStatus
{
    Draft = 1,
    Active = 2,
    Closed = 3,
    Archived = 4
}
