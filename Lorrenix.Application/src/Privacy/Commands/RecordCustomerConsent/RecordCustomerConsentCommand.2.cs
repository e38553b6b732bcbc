using ErrorOr;
using Lorrenix.Application.Privacy.DTOs;
using Lorrenix.Domain.Privacy;
using Lorrenix.Domain.Privacy.Consents;
using Synaptrix;

namespace Lorrenix.Application.Privacy.Commands.RecordCustomerConsent;

/// <summary>
/// Registra lo stato del consenso di un cliente (persona fisica), scegliendo
/// tra le voci definite nella scheda di informativa vigente.
/// </summary>
public sealed record RecordCustomerConsentCommand(
    string CustomerId,
    ConsentContextType ContextType,
    IReadOnlyList<ConsentDecisionInput> Decisions,
    string? ContextReference = null,
    string? Notes = null) : IRequest<ErrorOr<ConsentRecordDto>>
{
    public AuditActionType Action => AuditActionType.ConsentRecorded;

    /// <summary>
    /// Returns no target when the command failed; on success the customer id and name come from the
    /// stored record, not from the request.
    /// </summary>
    public AuditTarget? ResolveTarget(ErrorOr<ConsentRecordDto> response) => response.IsError
        ? null
        : AuditTargetFactory.FromValue(response.Value.CustomerId, response.Value.CustomerName);
}
