/*
 * Thirty-two audited actions, numbered from zero in declaration order. They are grouped as
 * customer, invoice, privacy request, appointment, patient file and clinical episode actions.
 */
namespace Lorrenix.Domain.Privacy;

public enum AuditActionType
{
    CustomerViewed,
    CustomerCreated,
    CustomerUpdated,
    CustomerSearched,
    InvoiceViewed,
    InvoiceCreated,
    InvoiceUpdated,
    InvoiceExported,
    AccessRequestRecorded,
    AccessReportGenerated,
    RectificationRequested,
    ErasureRequestRecorded,
    ErasureExecuted,
    ErasureDeferredLegalHold,
    RestrictionRequested,
    PortabilityRequestRecorded,
    PortabilityPackageGenerated,
    ObjectionRecorded,
    ConsentCollected,
    /// <summary>
    /// AppointmentCreated is 19; inserting any member above it renumbers it and every member after
    /// it.
    /// </summary>
    AppointmentCreated,
    AppointmentUpdated,
    AppointmentRescheduled,
    AppointmentOutcomeRecorded,
    PatientFileOpened,
    PatientFileViewed,
    PatientFileUpdated,
    PatientFileExported,
    PatientFilePrinted,
    PatientFileClosed,
    PatientFileArchived,
    ClinicalEpisodeOpened,
    ClinicalEpisodeClosed
}
