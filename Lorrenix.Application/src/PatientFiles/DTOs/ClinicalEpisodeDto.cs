/*
 * Carries one clinical episode's identifiers, status, and opening and closing details; ClosedAt
 * and OriginAppointmentId are nullable.
 */
using Lorrenix.Domain.PatientFiles;

namespace Lorrenix.Application.PatientFiles.DTOs;

public sealed record ClinicalEpisodeDto(
    string Id, 
    string ProfileId, 
    ClinicalEpisodeStatus Status, 
    DateTimeOffset OpenedAt, 
    DateTimeOffset? ClosedAt, 
    string OpenReason, 
    string CloseSummary, 
    Guid? OriginAppointmentId);
