using ErrorOr;
using Synaptrix;

namespace Lorrenix.Application.TesseraSanitaria.Commands.RecoverStsSubmissions;

/// <summary>
/// Scans the DB for all confirmed invoices eligible for STS from the given date and
/// re-enqueues any that are missing from the submission queue, so a partial failure
/// can be recovered.
///
/// Idempotent: <c>EnqueueIfEligibleAsync</c> skips invoices already in the queue.
///
/// Returns counts: how many were re-enqueued and how many were skipped.
/// </summary>
public sealed record RecoverStsSubmissionsCommand(DateOnly FromDate)
    : IRequest<ErrorOr<RecoverStsSubmissionsResult>>;

/// <summary>
/// Recovered counts invoices newly enqueued and persisted. Skipped counts those
/// EnqueueIfEligibleAsync declined.
/// </summary>
public sealed record RecoverStsSubmissionsResult(int Recovered, int Skipped);
