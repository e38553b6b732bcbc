/*
 * Describes one change to an anamnesis component: its code, kind, time, the changer's Guid, notes
 * and the prior snapshot as JSON.
 */
using Lorrenix.Domain.PatientFiles;

namespace Lorrenix.Application.PatientFiles.DTOs;

public sealed record ComponentUpdateRecordDto(
    string Id,
    AnamnesisComponentCode ComponentCode, 
    ComponentChangeKind ChangeKind, 
    DateTimeOffset ChangedAt, 
    Guid ChangedBy,
    string PreviousSnapshotJson, 
    string Notes);
