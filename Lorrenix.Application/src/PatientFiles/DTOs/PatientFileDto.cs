using Lorrenix.Domain.PatientFiles;

namespace Lorrenix.Application.PatientFiles.DTOs;

/// <summary>
///     DTO di output per un PatientFile. Mappato a sola lettura dagli handler.
/// </summary>
public sealed record PatientFileDto(
    string Id,
    string PatientCustomerId,
    Guid OwnerOperatorId,
    ProfessionalProfile Profile,
    PatientFileLifecycleStatus Status,
    DateTimeOffset OpenedAt,
    DateTimeOffset? ClosedAt,
    DateTimeOffset? ArchivedAt,
    DateTimeOffset LastUpdatedAt,
    Guid? LastUpdatedBy,
    ClinicalComponents Components,
    IReadOnlyList<ComponentUpdateRecordDto> History);
