/*
 * Positional record summarizing one submission; protocol, send time and failure reason are
 * nullable, while the enqueue time must always be passed.
 */
using Lorrenix.Domain.TesseraSanitaria;

namespace Lorrenix.Application.TesseraSanitaria.DTOs;

public sealed record StsSubmissionDto(
    string Id,
    string InvoiceId,
    string InvoiceNumber,
    DateOnly IssueDate,
    string CustomerName,
    string CustomerCf,
    decimal TotalAmount,
    StsSubmissionStatus Status,
    string? ProtocolloSts,
    DateTime? SentAtUtc,
    string? FailureReason,
    DateTime EnqueuedAtUtc);
