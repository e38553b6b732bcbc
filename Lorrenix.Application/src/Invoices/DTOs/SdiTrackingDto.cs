/*
 * Holds the latest SDI tracking state: status, message, file name, timestamps.
 */
namespace Lorrenix.Application.Invoices.DTOs;

public sealed record SdiTrackingDto(
    string LastStato,
    string LastMessage,
    string SdiFileName,
    string LastUpdatedAt,
    DateTime LastSyncedAtUtc);
