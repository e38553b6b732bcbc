/*
 * Exports a patient's audit trail as a file. The handler checks that the patient files module is
 * enabled, parses the customer id, reads that customer's audit entries, maps them to DTOs and
 * passes them to the export service with the display name. As an auditable request, the command
 * also supplies an action and a target, so the export itself can be logged.
 */
using System;
using System.Linq;
using Lorrenix.Application.PatientFiles.Pdf;
using Lorrenix.Application.Privacy;
using Lorrenix.Application.Privacy.DTOs;
using Lorrenix.Domain.Customers;
using Lorrenix.Domain.Privacy;
using Lorrenix.Domain.PatientFiles;
using Lorrenix.Domain.Privacy.Audit;
using ErrorOr;
using Synaptrix;

namespace Lorrenix.Application.PatientFiles.Commands.ExportPatientFileAuditLog;

public sealed record ExportPatientFileAuditLogCommand(
    string PatientCustomerId,
    string ProfileId,
    string PatientDisplayName) : IRequest<ErrorOr<byte[]>>, IAuditableRequest<ErrorOr<byte[]>>
{
    public AuditActionType Action => AuditActionType.PatientFileExported;

    public AuditTarget? ResolveTarget(ErrorOr<byte[]> response)
    {
        // A failed export gives no target. A successful export means the handler already parsed
        // this same PatientCustomerId, so the Ulid parse below then succeeds.
        if (response.IsError) return null;

        if (!Ulid.TryParse(PatientCustomerId, out var ulid)) return null;
        var customerId = new CustomerId(ulid);

        var display = PatientDisplayName;

        // ProfileId is used only here. Export=AuditLog tells this export apart from other exports
        // logged under the same PatientFileExported action.
        var meta = $"ProfileId={ProfileId};Export=AuditLog";

        return new AuditTarget(customerId, display, null, "PatientClinicalProfile", meta);
    }
}

internal sealed class ExportPatientFileAuditLogCommandHandler(
    IAuditEntryRepository auditRepository,
    IPatientRecordExportService exportService,
    Lorrenix.Application.Modules.IModuleRegistry modules)
    : IRequestHandler<ExportPatientFileAuditLogCommand, ErrorOr<byte[]>>
{
    public async ValueTask<ErrorOr<byte[]>> Handle(ExportPatientFileAuditLogCommand request, CancellationToken cancellationToken)
    {
        if (!modules.IsEnabled(Domain.Modules.LorrenixModule.PatientFiles))
            return Error.Forbidden("PatientFiles.ModuleDisabled", "Modulo Cartelle Cliniche non attivo.");

        if (!Ulid.TryParse(request.PatientCustomerId, out var ulid))
            return Error.Validation("PatientFiles.InvalidCustomerId", "Identificativo paziente non valido.");

        var customerId = new CustomerId(ulid);

        // Only the first page is read, so at most 1000 of this customer's entries reach the
        // export. Entries are filtered by customer, not by profile.
        var entries = await auditRepository.GetPagedAsync(
            page: 1,
            pageSize: 1000,
            operatorId: null,
            customerId: customerId,
            action: null,
            from: null,
            to: null,
            ct: cancellationToken);

        var dtos = entries.Select(PrivacyMappers.ToDto).ToList();

        return exportService.ExportAuditLog(dtos, request.PatientDisplayName);
    }
}
