/*
 * Converts clinical profile domain objects into the DTOs returned by the patient-files queries.
 * ToDto builds the full file and maps each history record through the record overload.
 * ToSummaryDto builds the lighter list entry, with a populated-component count and a patient name
 * the caller has already resolved. Identifiers become strings and operator ids are unwrapped to
 * their Value.
 */
namespace Lorrenix.Application.PatientFiles;

using DTOs;
using Domain.PatientFiles;

internal static class PatientFileMapper
{
    public static PatientFileDto ToDto(this PatientClinicalProfile profile)
    {
        return new PatientFileDto(
            Id: profile.Id.ToString(),
            PatientCustomerId: profile.PatientCustomerId.ToString(),
            OwnerOperatorId: profile.OwnerOperatorId.Value,
            Profile: profile.Profile,
            Status: profile.Status,
            OpenedAt: profile.OpenedAt,
            ClosedAt: profile.ClosedAt,
            ArchivedAt: profile.ArchivedAt,
            LastUpdatedAt: profile.LastUpdatedAt,
            LastUpdatedBy: profile.LastUpdatedBy?.Value,
            Components: profile.Components,
            History: profile.History.Select(record => record.ToDto()).ToList());
    }

    public static ComponentUpdateRecordDto ToDto(this ComponentUpdateRecord record)
    {
        return new ComponentUpdateRecordDto(
            Id: record.Id.ToString(),
            ComponentCode: record.ComponentCode,
            ChangeKind: record.ChangeKind,
            ChangedAt: record.ChangedAt,
            ChangedBy: record.ChangedBy.Value,
            PreviousSnapshotJson: record.PreviousSnapshotJson,
            Notes: record.Notes);
    }

    /// <summary>
    /// Compila un DTO riassuntivo per la lista odontoiatra: contatori + nome paziente
    /// passato dal chiamante (già risolto via repository Customer).
    /// </summary>
    public static PatientFileSummaryDto ToSummaryDto(
        this PatientClinicalProfile profile,
        string? patientDisplayName)
    {
        // Counts the known component codes that currently hold data: with five codes in AllCodes,
        // of which GetByCode finds three, CompletedComponentsCount is 3. Codes outside AllCodes
        // are never counted.
        var populatedCount = ClinicalComponents.AllCodes
            .Count(c => profile.Components.GetByCode(c) is not null);

        return new PatientFileSummaryDto(
            Id: profile.Id.ToString(),
            PatientCustomerId: profile.PatientCustomerId.ToString(),
            PatientDisplayName: patientDisplayName,
            OwnerOperatorId: profile.OwnerOperatorId.Value,
            Profile: profile.Profile,
            Status: profile.Status,
            OpenedAt: profile.OpenedAt,
            LastUpdatedAt: profile.LastUpdatedAt,
            CompletedComponentsCount: populatedCount);
    }
}
