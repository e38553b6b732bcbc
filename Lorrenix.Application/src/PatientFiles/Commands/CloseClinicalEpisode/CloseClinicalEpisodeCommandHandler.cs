/*
 * Closes a clinical episode in the same order as the file handlers: module check, id parse, load,
 * domain transition, save. Errors from the repository or from the transition are passed back as
 * they are. The update is reached only when every earlier step has succeeded.
 */
using ErrorOr;
using Lorrenix.Application.Modules;
using Lorrenix.Domain.Modules;
using Lorrenix.Domain.PatientFiles;
using Synaptrix;

namespace Lorrenix.Application.PatientFiles.Commands.CloseClinicalEpisode;

internal sealed class CloseClinicalEpisodeCommandHandler
    : IRequestHandler<CloseClinicalEpisodeCommand, ErrorOr<Updated>>
{
    private readonly IClinicalEpisodeRepository _repository;
    private readonly IModuleRegistry _modules;

    public CloseClinicalEpisodeCommandHandler(
        IClinicalEpisodeRepository repository, IModuleRegistry modules)
    {
        _repository = repository;
        _modules = modules;
    }

    public async ValueTask<ErrorOr<Updated>> Handle(
        CloseClinicalEpisodeCommand request, CancellationToken cancellationToken)
    {
        if (!_modules.IsEnabled(LorrenixModule.PatientFiles))
        {
            return Error.Forbidden("PatientFiles.ModuleDisabled",
                "Modulo Cartelle Cliniche non attivo.");
        }

        ClinicalEpisodeId episodeId;
        try
        {
            // A malformed EpisodeId caught here yields a Validation error. Exceptions other than
            // FormatException are not caught.
            episodeId = ClinicalEpisodeId.Parse(request.EpisodeId);
        }
        catch (FormatException)
        {
            return Error.Validation("PatientFiles.InvalidEpisodeId",
                "Identificativo episodio non valido.");
        }

        ErrorOr<ClinicalEpisode> existing =
            await _repository.GetByIdAsync(episodeId, cancellationToken);
        if (existing.IsError)
        {
            return existing.Errors;
        }

        // Summary may be null because it is optional on the command. It is passed to Close
        // unchanged.
        ErrorOr<Updated> transition = existing.Value.Close(request.Summary);
        if (transition.IsError)
        {
            return transition.Errors;
        }

        return await _repository.UpdateAsync(existing.Value, cancellationToken);
    }
}
