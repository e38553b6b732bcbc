using System;
using System.Collections.Generic;
using Lorrenix.Application.PatientFiles.Pdf;
using Lorrenix.Application.Privacy;
using Lorrenix.Domain.Customers;
using Lorrenix.Domain.Privacy;
using Lorrenix.Domain.PatientFiles;
using ErrorOr;
using Synaptrix;

namespace Lorrenix.Application.PatientFiles.Commands.ExportPatientFile;

/// <summary>
/// Exports a patient file as a PDF and records the export under PatientRecordExported. The audit
/// target is the customer id, not the profile.
/// </summary>
public sealed record ExportPatientFileCommand(
    string PatientCustomerId,
    string ProfileId,
    string PatientDisplayName) : IRequest<ErrorOr<byte[]>>, IAuditableRequest<ErrorOr<byte[]>>
{
    /// <summary>
    /// Viste anatomiche del paziente, renderizzate dai segni PIP del
    /// profilo, da incorporare nel riepilogo PDF. Fornito dall'interfaccia
    /// (che le ha gia' calcolate per renderle a schermo): la generazione del
    /// documento non ha accesso al rendering dell'immagine.
    /// </summary>
    public IReadOnlyList<BodyChartViewExportData> BodyChartViews { get; init; } =
        Array.Empty<BodyChartViewExportData>();

    public AuditActionType Action => AuditActionType.PatientFileExported;

    public AuditTarget? ResolveTarget(ErrorOr<byte[]> response)
    {
        // Only a successful export is audited. The handler refuses a customer id that is not a valid
        // Ulid or not the file's patient, so a successful export always has this target.
        if (response.IsError) return null;

        if (!Ulid.TryParse(PatientCustomerId, out var ulid)) return null;
        var customerId = new CustomerId(ulid);

        var display = PatientDisplayName;

        // The "Export=PDF" marker separates this entry from the audit-log export, which is audited
        // under the same target type "PatientClinicalProfile".
        var meta = $"ProfileId={ProfileId};Export=PDF";

        return new AuditTarget(customerId, display, null, "PatientClinicalProfile", meta);
    }
}

internal sealed class ExportPatientFileCommandHandler(
    IPatientClinicalProfileRepository repository,
    IPatientRecordExportService exportService,
    Lorrenix.Application.Modules.IModuleRegistry modules)
    : IRequestHandler<ExportPatientFileCommand, ErrorOr<byte[]>>
{
    public async ValueTask<ErrorOr<byte[]>> Handle(ExportPatientFileCommand request, CancellationToken cancellationToken)
    {
        if (!modules.IsEnabled(Domain.Modules.LorrenixModule.PatientFiles))
            return Error.Forbidden("PatientFiles.ModuleDisabled", "Modulo Cartelle Cliniche non attivo.");

        PatientClinicalProfileId profileId;
        try
        {
            profileId = PatientClinicalProfileId.Parse(request.ProfileId);
        }
        catch (FormatException)
        {
            return Error.Validation("PatientFiles.InvalidProfileId", "Identificativo cartella non valido.");
        }

        // A missing profile, or any other repository error, is returned as is, before any PDF is
        // generated.
        var result = await repository.GetByIdAsync(profileId, cancellationToken);
        if (result.IsError) return result.Errors;
        if (!Ulid.TryParse(request.PatientCustomerId, out var customerUlid) || !result.Value.PatientCustomerId.Value.Equals(customerUlid))
            return Error.NotFound("PatientFiles.NotFound", "Cartella clinica non trovata per il paziente indicato.");

        var dto = PatientFileMapper.ToDto(result.Value);

        // Body chart views come from the caller and are passed through unchanged; when the caller
        // omits them, the list is empty.
        return exportService.ExportClinicalProfile(dto, request.PatientDisplayName, request.BodyChartViews);
    }
}
