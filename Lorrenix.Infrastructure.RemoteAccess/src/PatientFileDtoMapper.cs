/*
 * Converts a patient file DTO into its protobuf form by flattening typed values into strings. Ids,
 * enums and timestamps become text, the component collection becomes one JSON string, and each
 * history entry becomes its own record.
 */
using System.Text.Json;
using Lorrenix.Application.PatientFiles.DTOs;
using Lorrenix.Infrastructure.RemoteAccess.Proto;

namespace Lorrenix.Infrastructure.RemoteAccess;

internal static class PatientFileDtoMapper
{
    internal static PatientFileDtoProto ToProto(PatientFileDto dto)
    {
        var proto = new PatientFileDtoProto
        {
            Id                = dto.Id,
            PatientCustomerId = dto.PatientCustomerId,
            OwnerOperatorId   = dto.OwnerOperatorId.ToString(),
            Profile           = dto.Profile.ToString(),
            Status            = dto.Status.ToString(),
            OpenedAt          = dto.OpenedAt.ToString("O"),
            LastUpdatedAt     = dto.LastUpdatedAt.ToString("O"),
            ComponentsJson    = JsonSerializer.Serialize(dto.Components),
        };

        foreach (var record in dto.History)
        {
            proto.History.Add(new ComponentUpdateRecordProto
            {
                Id                   = record.Id,
                ComponentCode        = record.ComponentCode.ToString(),
                ChangeKind           = record.ChangeKind.ToString(),
                ChangedAt            = record.ChangedAt.ToString("O"),
                ChangedBy            = record.ChangedBy.ToString(),
                PreviousSnapshotJson = record.PreviousSnapshotJson ?? string.Empty,
                Notes                = record.Notes ?? string.Empty,
            });
        }

        return proto;
    }
}
