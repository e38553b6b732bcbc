using QuestPDF.Infrastructure;
using ErrorOr;
using Microsoft.Extensions.Logging;
using Lorrenix.Application.Privacy.DTOs;
using Lorrenix.Application.PatientFiles.DTOs;
using Lorrenix.Application.PatientFiles.Pdf;
using Lorrenix.Infrastructure.Invoice.Xml.Templates.PatientRecord;

namespace Lorrenix.Infrastructure.Invoice.Xml.Services;

/// <summary>
/// Implementazione di <see cref="IPatientRecordExportService"/> basata su QuestPDF.
///
/// <para><b>NOTA OPERATIVA:</b> QuestPDF richiede l'impostazione della licenza
/// PRIMA del primo utilizzo. Ogni metodo di esportazione imposta la licenza
/// Community prima di generare il PDF.</para>
/// </summary>
public sealed class PatientRecordExportService : IPatientRecordExportService
{
    /// <summary>
    /// Any exception from the template becomes an error result, so callers always get either bytes
    /// or an error and never an exception.
    /// </summary>
    public ErrorOr<byte[]> ExportClinicalProfile(
        PatientFileDto profile,
        string patientDisplayName,
        IReadOnlyList<BodyChartViewExportData> bodyChartViews)
    {
        // QuestPDF Community License
        QuestPDF.Settings.License = LicenseType.Community;

        try
        {
            // A new template is built on each call, so no render state is shared between exports.
            var pdfBytes = new PatientRecordPdfTemplate().Render(profile, patientDisplayName, bodyChartViews);
            return pdfBytes;
        }
        catch (Exception ex)
        {
            // Both exports use the same error code, so a caller cannot tell from the code alone
            // which document failed.
            return Error.Failure("PatientFile.ExportFailed",
                $"Errore durante la generazione del PDF: {ex.Message}");
        }
    }

    public ErrorOr<byte[]> ExportAuditLog(
        IReadOnlyList<AuditEntryDto> entries,
        string patientDisplayName)
    {
        // The licence is set again here because this export may be the first QuestPDF call in the
        // process.
        QuestPDF.Settings.License = LicenseType.Community;
        try
        {
            return new PatientAuditLogPdfTemplate().Render(entries, patientDisplayName);
        }
        catch (Exception ex)
        {
            return Error.Failure("PatientFile.ExportFailed",
                $"Errore durante la generazione del PDF: {ex.Message}");
        }
    }
}
