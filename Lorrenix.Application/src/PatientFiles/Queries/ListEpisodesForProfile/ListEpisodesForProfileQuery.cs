/*
 * Requests the clinical episodes of one profile, optionally narrowed by an episode status the
 * handler forwards to the repository.
 */
using ErrorOr;
using Lorrenix.Application.PatientFiles.DTOs;
using Lorrenix.Domain.PatientFiles;
using Synaptrix;

namespace Lorrenix.Application.PatientFiles.Queries.ListEpisodesForProfile;

public sealed record ListEpisodesForProfileQuery(
    string ProfileId,
    ClinicalEpisodeStatus? Status = null)
    : IRequest<ErrorOr<IReadOnlyList<ClinicalEpisodeDto>>>;
