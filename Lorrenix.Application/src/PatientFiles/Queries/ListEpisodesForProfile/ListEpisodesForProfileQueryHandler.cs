/*
 * Returns the clinical episodes of one profile as DTOs, provided the PatientFiles module is
 * enabled and the profile id parses. The status filter goes unchanged to the repository. Each
 * domain episode is copied into a ClinicalEpisodeDto.
 */
using ErrorOr;
using Lorrenix.Application.Modules;
using Lorrenix.Application.PatientFiles.DTOs;
using Lorrenix.Domain.Modules;
using Lorrenix.Domain.PatientFiles;
using Synaptrix;

namespace Lorrenix.Application.PatientFiles.Queries.ListEpisodesForProfile;

internal sealed class ListEpisodesForProfileQueryHandler
    : IRequestHandler<ListEpisodesForProfileQuery, ErrorOr<IReadOnlyList<ClinicalEpisodeDto>>>
{
    private readonly IClinicalEpisodeRepository _repository;
    private readonly IModuleRegistry _modules;

    public ListEpisodesForProfileQueryHandler(
        IClinicalEpisodeRepository repository,
        IModuleRegistry modules)
    {
        _repository = repository;
        _modules = modules;
    }

    public async ValueTask<ErrorOr<IReadOnlyList<ClinicalEpisodeDto>>> Handle(
        ListEpisodesForProfileQuery request, CancellationToken cancellationToken)
    {
        if (!_modules.IsEnabled(LorrenixModule.PatientFiles))
        {
            return Error.Forbidden("PatientFiles.ModuleDisabled", "Modulo Cartelle Cliniche non attivo.");
        }

        // A FormatException becomes a validation error before any repository call; other
        // exceptions from Parse propagate.
        PatientClinicalProfileId id;
        try
        {
            id = PatientClinicalProfileId.Parse(request.ProfileId);
        }
        catch (FormatException)
        {
            return Error.Validation(
                "PatientFiles.InvalidProfileId",
                "Identificativo cartella non valido.");
        }

        var items = await _repository.ListByProfileAsync(id, request.Status, cancellationToken);
        if (items.IsError)
        {
            return items.Errors;
        }

        // Episode and profile ids become strings through ToString, and the remaining fields are
        // copied as they are, in the DTO's positional order. An empty repository result yields an
        // empty list, not an error.
        return items.Value
            .Select(e => new ClinicalEpisodeDto(
                e.Id.ToString(),
                e.PatientClinicalProfileId.ToString(),
                e.Status,
                e.OpenedAt,
                e.ClosedAt,
                e.OpenReason,
                e.CloseSummary,
                e.OriginAppointmentId))
            .ToList();
    }
}
