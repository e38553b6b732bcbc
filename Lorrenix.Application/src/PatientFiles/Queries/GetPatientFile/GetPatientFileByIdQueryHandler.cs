/*
 * Loads one clinical profile by id and returns it as a DTO only when the PatientFiles module is on
 * and the profile belongs to the customer named in the query. The checks run in order: module
 * switch, profile id format, repository lookup, then ownership. The first failure is returned.
 */
using ErrorOr;
using Lorrenix.Application.Modules;
using Lorrenix.Application.PatientFiles.DTOs;
using Lorrenix.Domain.Modules;
using Lorrenix.Domain.PatientFiles;
using Synaptrix;

namespace Lorrenix.Application.PatientFiles.Queries.GetPatientFile;

internal sealed class GetPatientFileByIdQueryHandler
    : IRequestHandler<GetPatientFileByIdQuery, ErrorOr<PatientFileDto>>
{
    private readonly IPatientClinicalProfileRepository _repository;
    private readonly IModuleRegistry _modules;

    public GetPatientFileByIdQueryHandler(
        IPatientClinicalProfileRepository repository,
        IModuleRegistry modules)
    {
        _repository = repository;
        _modules = modules;
    }

    public async ValueTask<ErrorOr<PatientFileDto>> Handle(
        GetPatientFileByIdQuery request, CancellationToken cancellationToken)
    {
        if (!_modules.IsEnabled(LorrenixModule.PatientFiles))
        {
            return Error.Forbidden("PatientFiles.ModuleDisabled", "Modulo Cartelle Cliniche non attivo.");
        }

        // Only FormatException becomes a validation error; any other exception from Parse
        // propagates to the caller.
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

        var profile = await _repository.GetByIdAsync(id, cancellationToken);
        if (profile.IsError)
        {
            return profile.Errors;
        }

        var dto = PatientFileMapper.ToDto(profile.Value);
        // Both ids are parsed as ULIDs and compared as values. A malformed requested id, a
        // malformed stored id or a different owner all give the same NotFound as a missing
        // profile. So the response never shows that the profile exists under another customer.
        if (!Ulid.TryParse(request.PatientCustomerId, out var requestedCustomerId)
            || !Ulid.TryParse(dto.PatientCustomerId, out var ownerCustomerId)
            || !ownerCustomerId.Equals(requestedCustomerId))
        {
            return Error.NotFound(
                "PatientFiles.NotFound",
                "Cartella clinica non trovata.");
        }

        return dto;
    }
}
