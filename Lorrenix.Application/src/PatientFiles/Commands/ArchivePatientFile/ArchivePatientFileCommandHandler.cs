/*
 * Archives a patient clinical profile in this order: module check, profile id parse, load, the
 * domain Archive transition, then persist. Each step returns early with its own error, so a
 * failure never reaches the repository update. The module check comes first, so a disabled module
 * answers Forbidden even when the id is malformed.
 */
using ErrorOr;
using Lorrenix.Application.Modules;
using Lorrenix.Domain.Modules;
using Lorrenix.Domain.PatientFiles;
using Synaptrix;

namespace Lorrenix.Application.PatientFiles.Commands.ArchivePatientFile;

internal sealed class ArchivePatientFileCommandHandler
    : IRequestHandler<ArchivePatientFileCommand, ErrorOr<Updated>>
{
    private readonly IPatientClinicalProfileRepository _repository;
    private readonly IModuleRegistry _modules;

    public ArchivePatientFileCommandHandler(
        IPatientClinicalProfileRepository repository, IModuleRegistry modules)
    {
        _repository = repository;
        _modules = modules;
    }

    public async ValueTask<ErrorOr<Updated>> Handle(
        ArchivePatientFileCommand request, CancellationToken cancellationToken)
    {
        if (!_modules.IsEnabled(LorrenixModule.PatientFiles))
        {
            return Error.Forbidden("PatientFiles.ModuleDisabled",
                "Modulo Cartelle Cliniche non attivo.");
        }

        PatientClinicalProfileId profileId;
        try
        {
            // Only FormatException is turned into a Validation error. Any other exception from
            // Parse propagates to the caller.
            profileId = PatientClinicalProfileId.Parse(request.ProfileId);
        }
        catch (FormatException)
        {
            return Error.Validation("PatientFiles.InvalidProfileId",
                "Identificativo cartella non valido.");
        }

        ErrorOr<PatientClinicalProfile> existing =
            await _repository.GetByIdAsync(profileId, cancellationToken);
        if (existing.IsError)
        {
            return existing.Errors;
        }

        // The state rule lives in Archive. The entity is changed in memory and saved only when the
        // transition succeeds.
        ErrorOr<Updated> transition = existing.Value.Archive();
        if (transition.IsError)
        {
            return transition.Errors;
        }

        return await _repository.UpdateAsync(existing.Value, cancellationToken);
    }
}
