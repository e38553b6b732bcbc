using ErrorOr;
using Lorrenix.Application.Operators;
using Lorrenix.Application.Privacy;
using Lorrenix.Application.Modules;
using Lorrenix.Application.PatientFiles.DTOs;
using Lorrenix.Domain.Customers;
using Lorrenix.Domain.Modules;
using Lorrenix.Domain.Operators;
using Lorrenix.Domain.PatientFiles;
using Lorrenix.Domain.Privacy;
using Synaptrix;

namespace Lorrenix.Application.PatientFiles.Commands.OpenClinicalEpisode;

/// <summary>
/// Apre un nuovo episodio clinico per uno stato di cura già avviato. Il motivo non è obbligatorio.
/// <see cref="OriginAppointmentId"/> valorizzato implica un collegamento con appuntamento già verificato dal chiamante.
/// </summary>
public sealed record OpenClinicalEpisodeCommand(
    string PatientCustomerId,
    string ProfileId,
    string? Reason = null,
    Guid? OriginAppointmentId = null)
    : IRequest<ErrorOr<ClinicalEpisodeDto>>, IAuditableRequest<ErrorOr<ClinicalEpisodeDto>>, IRequiresClinicalConsent
{
    /// <summary>Azione auditata.</summary>
    public AuditActionType Action => AuditActionType.ClinicalEpisodeOpened;

    /// <summary>Risolve il target dell'audit.</summary>
    public AuditTarget? ResolveTarget(ErrorOr<ClinicalEpisodeDto> response)
    {
        // The audit target takes the patient and file ids from the request and only the episode id
        // from the response. A failed request, or one with an unparseable patient id, gets none.
        if (response.IsError)
            return null;
        if (!Ulid.TryParse(PatientCustomerId, out var ulid))
            return null;
        return new AuditTarget(new CustomerId(ulid), RelatedEntityType: "ClinicalEpisode",
            Notes: $"ProfileId={ProfileId};EpisodeId={response.Value.Id}");
    }

    /// <inheritdoc />
    public CustomerId? GetPatientCustomerId()
    {
        // This is null when PatientCustomerId is not a valid ULID, the same parse that decides the
        // audit target.
        if (!Ulid.TryParse(PatientCustomerId, out var ulid))
            return null;
        return new CustomerId(ulid);
    }
}
