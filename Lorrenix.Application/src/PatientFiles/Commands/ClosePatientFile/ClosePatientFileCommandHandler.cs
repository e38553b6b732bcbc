/*
 * Closes a patient clinical profile through a module check, id parsing, load, the domain Close
 * transition and an update. A disabled module answers Forbidden before the id is even looked at.
 * Every later failure returns the errors of the step that failed, and nothing is written in that
 * case.
 */
using ErrorOr;
using Lorrenix.Application.Modules;
using Lorrenix.Domain.Modules;
using Lorrenix.Domain.PatientFiles;
using Synaptrix;

namespace Lorrenix.Application.PatientFiles.Commands.ClosePatientFile;

internal sealed class ClosePatientFileCommandHandler
    : IRequestHandler<ClosePatientFileCommand, ErrorOr<Updated>>
{
    private readonly IPatientClinicalProfileRepository _repository;
    private readonly IModuleRegistry _modules;

    public ClosePatientFileCommandHandler(
        IPatientClinicalProfileRepository repository, IModuleRegistry modules)
    {
        _repository = repository;
        _modules = modules;
    }

    public async ValueTask<ErrorOr<Updated>> Handle(
        ClosePatientFileCommand request, CancellationToken cancellationToken)
    {
        if (!_modules.IsEnabled(LorrenixModule.PatientFiles))
        {
            return Error.Forbidden("PatientFiles.ModuleDisabled",
                "Modulo Cartelle Cliniche non attivo.");
        }

        PatientClinicalProfileId profileId;
        try
        {
            // Only FormatException is mapped to a Validation error. Other exceptions thrown by
            // Parse propagate to the caller.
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

        // Close takes no arguments here. If it reports errors, UpdateAsync is skipped, so the
        // change is never persisted.
        ErrorOr<Updated> transition = existing.Value.Close();
        if (transition.IsError)
        {
            return transition.Errors;
        }

        return await _repository.UpdateAsync(existing.Value, cancellationToken);
    }
}
