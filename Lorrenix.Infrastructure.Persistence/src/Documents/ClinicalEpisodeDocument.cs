using Lorrenix.Domain.PatientFiles;

namespace Lorrenix.Infrastructure.Persistence.Documents;

/// <summary>
/// Stored clinical episode of a patient file; Status is the enum number.
/// </summary>
public class ClinicalEpisodeDocument
{
    public ClinicalEpisodeId Id { get; set; } = null!;
    public string PatientClinicalProfileId { get; set; } = string.Empty;
    public int Status { get; set; }
    public DateTime OpenedAt { get; set; }
    public DateTime? ClosedAt { get; set; }
    public string? OpenReason { get; set; }
    public string? CloseSummary { get; set; }
    public Guid? OriginAppointmentId { get; set; }
}
