/*
 * Request for the file summaries of one patient, whose customer id arrives as a Ulid string. It
 * also supplies the audit action and target and exposes the parsed patient id.
 */
using ErrorOr;
using Lorrenix.Application.PatientFiles.DTOs;
using Lorrenix.Application.Privacy;
using Lorrenix.Domain.Customers;
using Lorrenix.Domain.Privacy;
using Synaptrix;

namespace Lorrenix.Application.PatientFiles.Queries.ListPatientFilesForCustomer;

/// <summary>
/// Storico cartelle cliniche di UN paziente.
///
/// Marcatura <see cref="IAuditableRequest{TResponse}"/> + <see cref="IRequiresClinicalConsent"/>:
/// la consultazione viene registrata nell'audit e richiede il consenso clinico del paziente.
/// </summary>
public sealed record ListPatientFilesForCustomerQuery(string PatientCustomerId)
    : IRequest<ErrorOr<IReadOnlyList<PatientFileSummaryDto>>>, IAuditableRequest<ErrorOr<IReadOnlyList<PatientFileSummaryDto>>>, IRequiresClinicalConsent
{
    public AuditActionType Action => AuditActionType.PatientFileViewed;

    /// <summary>
    /// Produces no audit target when the query failed or the id is not a valid Ulid. Otherwise the
    /// notes carry the result size, so three summaries give List;Count=3.
    /// </summary>
    public AuditTarget? ResolveTarget(ErrorOr<IReadOnlyList<PatientFileSummaryDto>> response)
    {
        if (response.IsError)
            return null;
        if (!Ulid.TryParse(PatientCustomerId, out var ulid))
            return null;
        var customerId = new CustomerId(ulid);
        return new AuditTarget(
            CustomerId: customerId,
            RelatedEntityType: nameof(Lorrenix.Domain.PatientFiles.PatientClinicalProfile),
            Notes: $"List;Count={response.Value.Count}");
    }

    /// <summary>
    /// Parses the id independently of ResolveTarget and returns null for a malformed id.
    /// </summary>
    public CustomerId? GetPatientCustomerId()
        => Ulid.TryParse(PatientCustomerId, out var ulid) ? new CustomerId(ulid) : null;
}
