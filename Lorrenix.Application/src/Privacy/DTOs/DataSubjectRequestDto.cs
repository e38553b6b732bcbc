/*
 * Flat read model of a data subject request, with ids as Guid or string and a ready-computed
 * IsOverdue flag for display.
 */
namespace Lorrenix.Application.Privacy.DTOs;

using Lorrenix.Domain.Privacy;

public sealed record DataSubjectRequestDto(
    Guid Id,
    string CustomerId,
    string CustomerDisplayName,
    DataSubjectRequestType RequestType,
    DateOnly ReceivedOn,
    DateOnly ResponseDeadline,
    DataSubjectRequestStatus Status,
    string? ReceivedVia,
    string? Notes,
    DateOnly? ClosedOn,
    Guid? AssignedOperatorId,
    bool IsOverdue);
