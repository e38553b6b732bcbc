/*
 * Keeps the selected company's queue of invoices awaiting submission as documents with the status
 * stored as the enum name. Enqueueing filters invoices by customer data and skips any invoice
 * already queued before inserting a Pending entry. Listing optionally filters by status in the
 * query and sorts newest first in memory. Status updates change only the supplied fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BLite.Core.Query;
using Lorrenix.Application.TesseraSanitaria;
using Lorrenix.Application.TesseraSanitaria.DTOs;
using Lorrenix.Domain.Invoices;
using Lorrenix.Domain.TesseraSanitaria;
using Lorrenix.Infrastructure.Persistence.Companies;
using Lorrenix.Infrastructure.Persistence.Context;
using Lorrenix.Infrastructure.Persistence.Documents;

namespace Lorrenix.Infrastructure.Persistence.TesseraSanitaria;

internal sealed class StsSubmissionQueue : IStsSubmissionQueue
{
    private readonly ICompanyContextManager _manager;

    /// <summary>
    /// Evaluated on every access, so a company switch applies to the next call; throws when no
    /// company is selected.
    /// </summary>
    private LorrenixDbContext Ctx =>
        _manager.Current ?? throw new InvalidOperationException("Nessuna azienda selezionata.");

    public StsSubmissionQueue(ICompanyContextManager manager)
    {
        _manager = manager;
    }

    /// <summary>
    /// Queues only customers with a fiscal code and no VAT id; any other case returns false without
    /// writing.
    /// </summary>
    public async Task<bool> EnqueueIfEligibleAsync(Invoice invoice, CancellationToken cancellationToken = default)
    {
        if (invoice.Customer is null)
            return false;
        if (string.IsNullOrWhiteSpace(invoice.Customer.FiscalCode))
            return false;
        if (!string.IsNullOrWhiteSpace(invoice.Customer.VatId))
            return false;

        // Duplicate check by invoice id as a string: a second call for the same invoice finds the
        // first entry and returns false.
        var invoiceIdStr = invoice.Id.Value.ToString();
        var existing = await Ctx.StsSubmissions.AsQueryable()
            .Where(d => d.InvoiceId == invoiceIdStr)
            .ToListAsync(cancellationToken);
        if (existing.Count > 0)
            return false;

        // Both names present gives "Last First", for example first "X" and last "Y" give "Y X";
        // otherwise the company name, or empty.
        var customerName = invoice.Customer.FirstName is not null && invoice.Customer.LastName is not null
            ? invoice.Customer.LastName + " " + invoice.Customer.FirstName
            : invoice.Customer.CompanyName ?? string.Empty;

        var doc = new StsSubmissionDocument
        {
            Id = Ulid.NewUlid().ToString(),
            InvoiceId = invoiceIdStr,
            InvoiceNumber = invoice.Number,
            IssueDate = invoice.IssueDate,
            CustomerName = customerName,
            CustomerCf = invoice.Customer.FiscalCode,
            TotalAmount = invoice.TaxableAmount.Amount,
            Status = StsSubmissionStatus.Pending.ToString(),
            EnqueuedAtUtc = DateTime.UtcNow
        };
        await Ctx.StsSubmissions.InsertAsync(doc, cancellationToken);
        return true;
    }

    public async Task<IReadOnlyList<StsSubmissionDto>> GetAllAsync(
        StsSubmissionStatus? status = null,
        CancellationToken cancellationToken = default)
    {
        List<StsSubmissionDocument> docs;
        // Filtering by the status name string matches how Status is written at enqueue and update.
        if (status is null)
        {
            docs = await Ctx.StsSubmissions.AsQueryable().ToListAsync(cancellationToken);
        }
        else
        {
            var statusStr = status.Value.ToString();
            docs = await Ctx.StsSubmissions.AsQueryable()
                .Where(d => d.Status == statusStr)
                .ToListAsync(cancellationToken);
        }

        // Sorted after loading, so the whole matching set is read before ordering by enqueue time.
        return docs
            .OrderByDescending(d => d.EnqueuedAtUtc)
            .Select(ToDto)
            .ToList()
            .AsReadOnly();
    }

    public async Task UpdateStatusAsync(
        string id,
        StsSubmissionStatus status,
        string? protocolloSts = null,
        string? failureReason = null,
        CancellationToken cancellationToken = default)
    {
        // An unknown id returns silently without changing anything.
        var doc = await Ctx.StsSubmissions.FindByIdAsync(id, cancellationToken);
        if (doc is null)
            return;

        doc.Status = status.ToString();
        // Null arguments keep the stored values, so a later call cannot clear a protocol number or
        // failure reason.
        if (protocolloSts is not null)
            doc.ProtocolloSts = protocolloSts;
        if (failureReason is not null)
            doc.FailureReason = failureReason;
        // Only a Sent status stamps SentAtUtc, and each Sent update overwrites it.
        if (status == StsSubmissionStatus.Sent)
            doc.SentAtUtc = DateTime.UtcNow;

        await Ctx.StsSubmissions.UpdateAsync(doc, cancellationToken);
    }

    private static StsSubmissionDto ToDto(StsSubmissionDocument doc)
    {
        // An unrecognised status string leaves the enum's zero value.
        Enum.TryParse<StsSubmissionStatus>(doc.Status, out var status);
        return new StsSubmissionDto(
            doc.Id,
            doc.InvoiceId,
            doc.InvoiceNumber,
            doc.IssueDate,
            doc.CustomerName,
            doc.CustomerCf,
            doc.TotalAmount,
            status,
            doc.ProtocolloSts,
            doc.SentAtUtc,
            doc.FailureReason,
            doc.EnqueuedAtUtc);
    }
}
