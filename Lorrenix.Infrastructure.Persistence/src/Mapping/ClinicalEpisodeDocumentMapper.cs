/*
 * Maps clinical episodes to documents and back. The status is stored as an integer and both dates
 * as UTC DateTime values, which are read back at offset zero.
 */
using Lorrenix.Domain.PatientFiles;
using Lorrenix.Infrastructure.Persistence.Documents;

namespace Lorrenix.Infrastructure.Persistence.Mapping;

internal static class ClinicalEpisodeDocumentMapper
{
    /// <summary>
    /// Status is stored by its numeric value, so renumbering ClinicalEpisodeStatus members changes
    /// what stored rows mean. A null ClosedAt stays null.
    /// </summary>
    internal static ClinicalEpisodeDocument ToDocument(ClinicalEpisode e) => new()
    {
        Id = e.Id,
        PatientClinicalProfileId = e.PatientClinicalProfileId.Value.ToString(),
        Status = (int)e.Status,
        OpenedAt = e.OpenedAt.UtcDateTime,
        ClosedAt = e.ClosedAt?.UtcDateTime,
        OpenReason = e.OpenReason,
        CloseSummary = e.CloseSummary,
        OriginAppointmentId = e.OriginAppointmentId
    };

    /// <summary>
    /// The integer status cast is not checked against the defined members. With offset zero, the
    /// DateTimeOffset constructor accepts Utc and Unspecified kinds; a Local kind on a machine with
    /// a non-zero offset makes it throw.
    /// </summary>
    internal static ClinicalEpisode ToDomain(ClinicalEpisodeDocument doc) =>
        ClinicalEpisode.Reconstitute(
            doc.Id,
            PatientClinicalProfileId.Parse(doc.PatientClinicalProfileId),
            (ClinicalEpisodeStatus)doc.Status,
            new DateTimeOffset(doc.OpenedAt, TimeSpan.Zero),
            doc.ClosedAt.HasValue ? new DateTimeOffset(doc.ClosedAt.Value, TimeSpan.Zero) : null,
            doc.OpenReason,
            doc.CloseSummary,
            doc.OriginAppointmentId);
}
