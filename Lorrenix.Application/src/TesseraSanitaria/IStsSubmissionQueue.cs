/*
 * Queue of invoice submissions. Invoices are added only when they qualify, and the bool return
 * tells whether they did. Entries can be listed, optionally filtered by status, and updated by id
 * with a status plus an optional protocol or failure reason.
 */
using Lorrenix.Application.TesseraSanitaria.DTOs;
using Lorrenix.Domain.Invoices;
using Lorrenix.Domain.TesseraSanitaria;

namespace Lorrenix.Application.TesseraSanitaria;

public interface IStsSubmissionQueue
{
    Task<IReadOnlyList<StsSubmissionDto>> GetAllAsync(
        StsSubmissionStatus? status = null, CancellationToken cancellationToken = default);

    Task<bool> EnqueueIfEligibleAsync(Invoice invoice, CancellationToken cancellationToken = default);

    Task UpdateStatusAsync(string id, StsSubmissionStatus status, string? protocolloSts = null,
        string? failureReason = null, CancellationToken cancellationToken = default);
}
