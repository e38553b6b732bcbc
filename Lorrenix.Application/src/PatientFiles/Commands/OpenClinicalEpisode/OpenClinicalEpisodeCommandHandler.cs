/*
 * Opens a clinical episode on a patient's clinical profile. The handler checks that the patient
 * files module is enabled, parses the profile id, loads the profile and refuses closed or archived
 * ones. It then lets the domain open the episode with a fresh id, stores it and returns it as a
 * DTO. Each step returns its errors at once, so nothing is stored unless every earlier check
 * passed.
 */
using Lorrenix.Application.Modules;
using Lorrenix.Application.PatientFiles.DTOs;
using Lorrenix.Domain.Modules;
using Lorrenix.Domain.PatientFiles;
using ErrorOr;
using Synaptrix;

namespace Lorrenix.Application.PatientFiles.Commands.OpenClinicalEpisode;

internal sealed class OpenClinicalEpisodeCommandHandler
    : IRequestHandler<OpenClinicalEpisodeCommand, ErrorOr<ClinicalEpisodeDto>>
{
    private readonly IClinicalEpisodeRepository _episodeRepository;
    private readonly IPatientClinicalProfileRepository _profileRepository;
    private readonly IModuleRegistry _modules;

    public OpenClinicalEpisodeCommandHandler(
        IClinicalEpisodeRepository episodeRepository,
        IPatientClinicalProfileRepository profileRepository,
        IModuleRegistry modules)
    {
        _episodeRepository = episodeRepository;
        _profileRepository = profileRepository;
        _modules = modules;
    }

    public async ValueTask<ErrorOr<ClinicalEpisodeDto>> Handle(OpenClinicalEpisodeCommand request,
        CancellationToken cancellationToken)
    {
        if (!_modules.IsEnabled(LorrenixModule.PatientFiles))
            return Error.Forbidden("PatientFiles.ModuleDisabled", "Modulo Cartelle Cliniche non attivo.");

        PatientClinicalProfileId profileId;
        // A malformed id makes Parse throw FormatException, which is turned into a validation
        // error instead of leaving the handler.
        try { profileId = PatientClinicalProfileId.Parse(request.ProfileId); }
        catch (FormatException)
        {
            return Error.Validation("PatientFiles.InvalidProfileId", "Identificativo cartella non valido.");
        }

        var profileResult = await _profileRepository.GetByIdAsync(profileId, cancellationToken);
        if (profileResult.IsError) return profileResult.Errors;

        // Only the Closed and Archived statuses block a new episode; a profile in any other status
        // goes on to the next step.
        if (profileResult.Value.Status is PatientFileLifecycleStatus.Closed
            or PatientFileLifecycleStatus.Archived)
        {
            return Error.Conflict("PatientFiles.NotWritable",
                "Non è possibile aprire un episodio su una cartella chiusa o archiviata.");
        }

        var episodeResult = ClinicalEpisode.Open(
            ClinicalEpisodeId.New(), profileId, request.Reason, request.OriginAppointmentId);
        if (episodeResult.IsError) return episodeResult.Errors;

        var addResult = await _episodeRepository.AddAsync(episodeResult.Value, cancellationToken);
        if (addResult.IsError) return addResult.Errors;

        // The DTO is built from the value that AddAsync returned, not from the entity that was
        // passed in.
        return ToDto(addResult.Value);
    }

    /// <summary>
    /// The ids become strings, and the status, times, reasons and origin appointment id are passed
    /// on unchanged.
    /// </summary>
    internal static ClinicalEpisodeDto ToDto(ClinicalEpisode e) => new(
        e.Id.ToString(), e.PatientClinicalProfileId.ToString(),
        e.Status, e.OpenedAt, e.ClosedAt, e.OpenReason, e.CloseSummary, e.OriginAppointmentId);
}
