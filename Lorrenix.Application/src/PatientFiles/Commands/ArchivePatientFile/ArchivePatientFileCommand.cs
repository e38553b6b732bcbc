using ErrorOr;
using Lorrenix.Application.Privacy;
using Lorrenix.Domain.Customers;
using Lorrenix.Domain.PatientFiles;
using Lorrenix.Domain.Privacy;
using Synaptrix;

namespace Lorrenix.Application.PatientFiles.Commands.ArchivePatientFile;

/// <summary>
/// Archivia la cartella: i dati restano leggibili ma non processabili;
/// l'uscita da archivio e' una decisione separata.
/// </summary>
/// <param name="PatientCustomerId">ULID del paziente (target audit).</param>
/// <param name="ProfileId">Identificativo della cartella.</param>
public sealed record ArchivePatientFileCommand(
    string PatientCustomerId,
    string ProfileId) : IRequest<ErrorOr<Updated>>, IAuditableRequest<ErrorOr<Updated>>
{
    /// <inheritdoc />
    public AuditActionType Action => AuditActionType.PatientFileArchived;

    /// <inheritdoc />
    public AuditTarget? ResolveTarget(ErrorOr<Updated> response)
    {
        // No audit target on a failed result or a non-ULID PatientCustomerId. The archive still
        // goes ahead in that case.
        if (response.IsError ||
            !Ulid.TryParse(PatientCustomerId, out var ulid))
        {
            return null;
        }

        // Same target shape as the close command, so both actions point at the same profile.
        return new AuditTarget(
            new CustomerId(ulid),
            null,
            null,
            "PatientClinicalProfile",
            $"ProfileId={ProfileId}");
    }
}
