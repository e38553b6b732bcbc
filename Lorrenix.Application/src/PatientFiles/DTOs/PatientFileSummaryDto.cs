using Lorrenix.Domain.PatientFiles;

namespace Lorrenix.Application.PatientFiles.DTOs;

/// <summary>
///     Read model leggero per la lista dei fascicoli di un paziente.
///     <see cref="CompletedComponentsCount" /> e' denormalizzato per evitare un
///     round-trip al Documents BC per ogni riga della lista.
/// </summary>
public sealed record PatientFileSummaryDto(
    string Id,
    string PatientCustomerId,
    string? PatientDisplayName,
    Guid OwnerOperatorId,
    ProfessionalProfile Profile,
    PatientFileLifecycleStatus Status,
    DateTimeOffset OpenedAt,
    DateTimeOffset LastUpdatedAt,
    int CompletedComponentsCount);
