using ErrorOr;
using Lorrenix.Application.Privacy;
using Lorrenix.Domain.Customers;
using Lorrenix.Domain.PatientFiles;
using Lorrenix.Domain.Privacy;
using Synaptrix;

namespace Lorrenix.Application.PatientFiles.Commands.ClosePatientFile;

/// <summary>
/// Chiude la cartella clinica: i dati restano leggibili e la cartella non accoglie
/// piu' nuovi episodi; la riapertura e' prevista solo esplicita.
/// </summary>
/// <param name="PatientCustomerId">ULID del paziente (target audit).</param>
/// <param name="ProfileId">Identificativo della cartella.</param>
public sealed record ClosePatientFileCommand(
    string PatientCustomerId,
    string ProfileId) : IRequest<ErrorOr<Updated>>, IAuditableRequest<ErrorOr<Updated>>
{
    /// <inheritdoc />
    public AuditActionType Action => AuditActionType.PatientFileClosed;

    /// <inheritdoc />
    public AuditTarget? ResolveTarget(ErrorOr<Updated> response)
    {
        // No audit target on a failed result or when PatientCustomerId is not a valid ULID. A bad
        // patient id therefore never blocks the close itself.
        if (response.IsError ||
            !Ulid.TryParse(PatientCustomerId, out var ulid))
        {
            return null;
        }

        // Only the patient is typed; the profile appears only as entity name and ProfileId text.
        return new AuditTarget(
            new CustomerId(ulid),
            null,
            null,
            "PatientClinicalProfile",
            $"ProfileId={ProfileId}");
    }
}
