/*
 * Stored entry of the record of processing activities: descriptive texts, an optional legal basis
 * name, an optional retention in months and a flag for system-defined entries.
 */
using Lorrenix.Domain.Privacy.TreatmentRecords;

namespace Lorrenix.Infrastructure.Persistence.Documents;

/// <summary>
/// Stored form of a record of processing activities entry; LegalBasis is the enum name.
/// </summary>
public class TreatmentRecordDocument
{
    public TreatmentRecordId Id { get; set; } = null!;
    public string Name { get; set; } = string.Empty;
    public string Purpose { get; set; } = string.Empty;
    /// <summary>
    /// Nullable text, so an unknown enum name is not rejected here.
    /// </summary>
    public string? LegalBasis { get; set; }
    public string DataCategories { get; set; } = string.Empty;
    public string DataSubjectCategories { get; set; } = string.Empty;
    public string Recipients { get; set; } = string.Empty;
    public string ThirdCountryTransfers { get; set; } = string.Empty;
    /// <summary>
    /// Null leaves the retention period unset, which is not the same as 0 months.
    /// </summary>
    public int? RetentionMonths { get; set; }
    public string SecurityMeasures { get; set; } = string.Empty;
    public bool IsSystemDefined { get; set; }
}
