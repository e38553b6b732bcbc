/*
 * Clinical episode repository adding a list of episodes for one patient profile.
 */
using ErrorOr;
using Lorrenix.Domain.Repositories;

namespace Lorrenix.Domain.PatientFiles;

public interface IClinicalEpisodeRepository : IRepository<ClinicalEpisodeId, ClinicalEpisode>
{
    /// <summary>
    /// status is optional and defaults to null, the unfiltered case.
    /// </summary>
    Task<ErrorOr<IReadOnlyList<ClinicalEpisode>>> ListByProfileAsync(
        PatientClinicalProfileId profileId,
        ClinicalEpisodeStatus? status = null,
        CancellationToken cancellationToken = default);
}
