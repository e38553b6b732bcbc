/*
 * Describes a request for one patient file, addressed by both the owning customer's ULID and the
 * profile id. It also supplies the audit action, an audit target built from a successful response,
 * and the patient's customer id parsed from the request.
 */
using ErrorOr;
using Lorrenix.Application.Privacy;
using Lorrenix.Application.PatientFiles.DTOs;
using Lorrenix.Domain.Customers;
using Lorrenix.Domain.Privacy;
using Synaptrix;

namespace Lorrenix.Application.PatientFiles.Queries.GetPatientFile;

public sealed record GetPatientFileByIdQuery(
    string PatientCustomerId,
    string ProfileId)
    : IRequest<ErrorOr<PatientFileDto>>,
      IAuditableRequest<ErrorOr<PatientFileDto>>,
      IRequiresClinicalConsent
{
    public AuditActionType Action => AuditActionType.PatientFileViewed;

    // La chiave di GDPR export è il PatientCustomerId, non il ProfileId.
    public AuditTarget? ResolveTarget(ErrorOr<PatientFileDto> response)
    {
        if (response.IsError)
        {
            return null;
        }

        if (!Ulid.TryParse(response.Value.PatientCustomerId, out var id))
        {
            return null;
        }

        return new AuditTarget(
            CustomerId: new CustomerId(id),
            RelatedEntityType: nameof(Domain.PatientFiles.PatientClinicalProfile),
            Notes: "ProfileId=" + response.Value.Id);
    }

    /// <summary>
    /// Reads only the request's own string and needs no response. A malformed id gives null instead
    /// of throwing.
    /// </summary>
    public CustomerId? GetPatientCustomerId()
    {
        if (!Ulid.TryParse(PatientCustomerId, out var id))
        {
            return null;
        }

        return new CustomerId(id);
    }
}
