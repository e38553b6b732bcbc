/*
 * Eight request states, Received through Rectified, numbered from zero.
 */
namespace Lorrenix.Domain.Privacy;

public enum DataSubjectRequestStatus
{
    Received,
    InProgress,
    Completed,
    PartiallyCompleted,
    Refused,
    DeferredLegalHold,
    Restricted,
    Rectified
}
