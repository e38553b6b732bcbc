/*
 * Contract for turning a patient's clinical profile, with its body-chart views, or an audit log
 * into document bytes, with failures returned as ErrorOr errors.
 */
using ErrorOr;
using Lorrenix.Application.Privacy.DTOs;
using Lorrenix.Application.PatientFiles.DTOs;

namespace Lorrenix.Application.PatientFiles.Pdf;

public interface IPatientRecordExportService
{
    ErrorOr<byte[]> ExportClinicalProfile(
        PatientFileDto profile,
        string patientDisplayName,
        IReadOnlyList<BodyChartViewExportData> bodyChartViews);

    ErrorOr<byte[]> ExportAuditLog(
        IReadOnlyList<AuditEntryDto> entries,
        string patientDisplayName);
}
