using Lorrenix.Domain.Privacy;

namespace Lorrenix.Application.Privacy;

/// <summary>
/// Declares whether a request's successful result is subject to mandatory audit logging
/// (GDPR/HIPAA access logging). Apply only to handlers that present a customer's sensitive
/// records back to a user (viewing/exporting them) — never to write operations, which fire
/// their own directed audit events from within the domain.
/// Bound at construction time via <see cref="AuditBehavior{TRequest,TResponse}"/>.
/// </summary>
public interface IAuditableRequest<in TResponse>
{
    /// <summary>The access action recorded on success.</summary>
    AuditActionType Action { get; }

    /// <summary>
    /// Resolves the customer (and optional polymorphic reference) this successful access
    /// concerned, e.g. a file-open request resolves to the patient it opened. Return null when
    /// the target cannot be determined — no audit event is fired in that case.
    /// </summary>
    AuditTarget? ResolveTarget(TResponse response);
}
