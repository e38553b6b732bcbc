/*
 * Patient details captured at a point in time, with a reason.
 */
namespace Lorrenix.Domain.PatientFiles;

public sealed record PatientSnapshot(
    DateTimeOffset TakenAt,
    string DisplayName,
    string? FiscalCode,
    string? BirthDate,
    string Reason);
