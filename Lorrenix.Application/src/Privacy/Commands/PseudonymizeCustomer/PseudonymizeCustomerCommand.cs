using ErrorOr;
using Lorrenix.Domain.Customers;
using Lorrenix.Domain.Privacy;
using Synaptrix;

namespace Lorrenix.Application.Privacy.Commands.PseudonymizeCustomer;

/// <summary>
/// Pseudonimizzazione (erasure) dell'interessato: pseudonimizza il cliente e gli snapshot
/// del cliente nelle fatture collegate.
/// </summary>
public sealed record PseudonymizeCustomerCommand(string CustomerId, string? Reason = null)
    : IRequest<ErrorOr<Updated>>, IAuditableRequest<ErrorOr<Updated>>
{
    public AuditActionType Action => AuditActionType.ErasureExecuted;

    public AuditTarget? ResolveTarget(ErrorOr<Updated> response)
    {
        if (response.IsError) return null;
        if (!Ulid.TryParse(CustomerId, out var ulid)) return null;

        // The fixed label stands in for the customer's name, so the audit entry keeps the id and
        // reason but no personal name.
        return new AuditTarget(new CustomerId(ulid), "INTERESSATO RIMOSSO", null, null, Reason);
    }
}
