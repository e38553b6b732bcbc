/*
 * Describes a request to create an invoice that is also audited. Action names the audit event, and
 * ResolveTarget maps the handler's response to the record the audit points at.
 */
using ErrorOr;
using Lorrenix.Application.Invoices.DTOs;
using Lorrenix.Application.Privacy;
using Lorrenix.Domain.Customers;
using Lorrenix.Domain.Privacy;
using Synaptrix;
using System;

namespace Lorrenix.Application.Invoices.Commands;

public sealed record CreateInvoiceCommand(
    string CompanyId,
    string CustomerId,
    string Type,
    string Number,
    DateOnly IssueDate,
    string Currency = "EUR") : IRequest<ErrorOr<InvoiceDto>>, IAuditableRequest<ErrorOr<InvoiceDto>>
{
    public AuditActionType Action => AuditActionType.InvoiceCreated;

    /// <summary>
    /// Yields no target for an error response, a missing or non-ULID customer id, or an invoice Id
    /// that is not a Guid. A 26-character ULID string, for example, fails Guid.TryParse.
    /// </summary>
    public AuditTarget? ResolveTarget(ErrorOr<InvoiceDto> response)
    {
        if (response.IsError || response.Value.CustomerId is null)
            return null;

        if (!Ulid.TryParse(response.Value.CustomerId, out var customerUlid))
            return null;

        if (!Guid.TryParse(response.Value.Id, out var invoiceGuid))
            return null;

        return new AuditTarget(
            CustomerId: new CustomerId(customerUlid),
            RelatedEntityType: "Invoice",
            RelatedEntityId: invoiceGuid);
    }
}
