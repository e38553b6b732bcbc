/*
 * Describes a request to record a customer's consent decisions for a context, answered with a
 * consent record DTO, and tags it for auditing as a consent-collected action.
 */
using System;
using System.Collections.Generic;

using ErrorOr;

using Lorrenix.Application.Privacy.DTOs;
using Lorrenix.Domain.Customers;
using Lorrenix.Domain.Privacy;

using Synaptrix;

namespace Lorrenix.Application.Privacy.Commands.RecordCustomerConsent;

public sealed record RecordCustomerConsentCommand(
    string CustomerId,
    string ContextType,
    IReadOnlyList<ConsentDecisionInput> Decisions,
    string? ContextReference = null,
    string? Notes = null)
    : IRequest<ErrorOr<ConsentRecordDto>>, IAuditableRequest<ErrorOr<ConsentRecordDto>>
{
    public AuditActionType Action => AuditActionType.ConsentCollected;

    public AuditTarget? ResolveTarget(ErrorOr<ConsentRecordDto> response)
    {
        if (response.IsError)
        {
            return null;
        }

        // No audit target is produced for a failed response or a returned customer id that is not
        // a valid ULID; otherwise the target links the customer and the new record, with no
        // display name.
        if (!Ulid.TryParse(response.Value.CustomerId, out Ulid customerUlid))
        {
            return null;
        }

        return new AuditTarget(
            CustomerId: new CustomerId(customerUlid),
            CustomerDisplayName: null,
            RelatedEntityId: response.Value.Id,
            RelatedEntityType: "ConsentRecord");
    }
}
