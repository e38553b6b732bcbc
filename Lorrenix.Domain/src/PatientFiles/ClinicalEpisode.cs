/*
 * Models one episode of care tied to a patient clinical profile, with a two-state lifecycle. Open
 * builds a new episode in the Open state, and Close moves it to Closed once. Reconstitute rebuilds
 * a stored episode as it was saved. Both timestamps come from the UTC clock at the moment of the
 * call.
 */
using ErrorOr;
using Lorrenix.Domain.Primitives;

namespace Lorrenix.Domain.PatientFiles;

public sealed class ClinicalEpisode : Entity<ClinicalEpisodeId>
{
    private ClinicalEpisode(ClinicalEpisodeId id) : base(id) { }

    public PatientClinicalProfileId PatientClinicalProfileId { get; private set; } = null!;
    public ClinicalEpisodeStatus Status { get; private set; }
    public DateTimeOffset OpenedAt { get; private set; }
    public DateTimeOffset? ClosedAt { get; private set; }
    public string? OpenReason { get; private set; }
    public string? CloseSummary { get; private set; }
    public Guid? OriginAppointmentId { get; private set; }

    /// <summary>
    /// Only the profile id is checked; the id, reason and appointment link are taken as given, and
    /// ClosedAt and CloseSummary stay null until Close.
    /// </summary>
    public static ErrorOr<ClinicalEpisode> Open(
        ClinicalEpisodeId id,
        PatientClinicalProfileId profileId,
        string? reason = null,
        Guid? originAppointmentId = null)
    {
        if (profileId is null)
        {
            return Error.Validation("ClinicalEpisode.ProfileId",
                "La cartella clinica di riferimento è obbligatoria.");
        }

        return new ClinicalEpisode(id)
        {
            PatientClinicalProfileId = profileId,
            Status = ClinicalEpisodeStatus.Open,
            OpenedAt = DateTimeOffset.UtcNow,
            OpenReason = reason,
            OriginAppointmentId = originAppointmentId,
        };
    }

    /// <summary>
    /// Closing twice is a Conflict error, not a no-op, so callers can tell a repeated close apart;
    /// on success the status, time and summary are set together.
    /// </summary>
    public ErrorOr<Updated> Close(string? summary = null)
    {
        if (Status == ClinicalEpisodeStatus.Closed)
        {
            return Error.Conflict("ClinicalEpisode.AlreadyClosed", "L'episodio è già chiuso.");
        }

        Status = ClinicalEpisodeStatus.Closed;
        ClosedAt = DateTimeOffset.UtcNow;
        CloseSummary = summary;

        return Result.Updated;
    }

    /// <summary>
    /// No checks run here, so a stored row with any status and date combination is restored as it
    /// stands.
    /// </summary>
    public static ClinicalEpisode Reconstitute(
        ClinicalEpisodeId id,
        PatientClinicalProfileId profileId,
        ClinicalEpisodeStatus status,
        DateTimeOffset openedAt,
        DateTimeOffset? closedAt,
        string? openReason,
        string? closeSummary,
        Guid? originAppointmentId)
    {
        return new ClinicalEpisode(id)
        {
            PatientClinicalProfileId = profileId,
            Status = status,
            OpenedAt = openedAt,
            ClosedAt = closedAt,
            OpenReason = openReason,
            CloseSummary = closeSummary,
            OriginAppointmentId = originAppointmentId,
        };
    }
}
