/*
 * Applies clinical component changes to an existing patient file and writes the file back only
 * when something changed. The handler checks, in order, that the module is enabled, that an
 * operator is authenticated, and that the patient id and file id are valid. It then loads the
 * file, confirms it belongs to the requested patient, and lets ApplyChanges record the edits under
 * the current operator. ResolveTarget builds the audit summary from the history in the returned
 * DTO.
 */
using ErrorOr;
using Lorrenix.Application.Operators;
using Lorrenix.Application.Privacy;
using Lorrenix.Application.Modules;
using Lorrenix.Application.PatientFiles.DTOs;
using Lorrenix.Domain.Customers;
using Lorrenix.Domain.Modules;
using Lorrenix.Domain.Operators;
using Lorrenix.Domain.PatientFiles;
using Lorrenix.Domain.Privacy;
using Synaptrix;

namespace Lorrenix.Application.PatientFiles.Commands.UpdatePatientFile;

/// <summary>
/// Aggiorna i componenti clinici modificabili della cartella di un paziente.
/// I componenti non forniti nella richiesta vengono mantenuti.
/// </summary>
public sealed record UpdatePatientFileCommand(
    string PatientCustomerId,
    string ProfileId,
    ClinicalComponents Components)
    : IRequest<ErrorOr<PatientFileDto>>, IAuditableRequest<ErrorOr<PatientFileDto>>, IRequiresClinicalConsent
{
    /// <summary>Azione auditata.</summary>
    public AuditActionType Action => AuditActionType.PatientFileUpdated;

    /// <summary>Risolve il target dell'audit.</summary>
    public AuditTarget? ResolveTarget(ErrorOr<PatientFileDto> response)
    {
        if (response.IsError)
            return null;
        if (!Ulid.TryParse(PatientCustomerId, out var ulid))
            return null;

        // History entries whose ChangedAt exactly equals LastUpdatedAt are taken to be those
        // written by the latest update. Example: entries (T1, X), (T2, Y), (T2, Z), (T2, Y) with
        // LastUpdatedAt T2 give Changed=Y,Z after Distinct.
        var changed = response.Value.History
            .Where(h => h.ChangedAt == response.Value.LastUpdatedAt)
            .Select(h => h.ComponentCode)
            .Distinct()
            .ToList();
        // When no entry matches, the note says NoChanges instead of carrying an empty Changed
        // list.
        var summary = changed.Count == 0
            ? $"ProfileId={ProfileId};NoChanges"
            : $"ProfileId={ProfileId};Changed={string.Join(',', changed)}";

        return new AuditTarget(new CustomerId(ulid), RelatedEntityType: "PatientClinicalProfile", Notes: summary);
    }

    /// <inheritdoc />
    public CustomerId? GetPatientCustomerId()
    {
        if (!Ulid.TryParse(PatientCustomerId, out var ulid))
            return null;
        return new CustomerId(ulid);
    }
}

internal sealed class UpdatePatientFileCommandHandler(
    IPatientClinicalProfileRepository repository,
    ICurrentOperatorContext currentOperator,
    IModuleRegistry modules)
    : IRequestHandler<UpdatePatientFileCommand, ErrorOr<PatientFileDto>>
{
    private readonly IPatientClinicalProfileRepository _repository = repository;
    private readonly ICurrentOperatorContext _operator = currentOperator;
    private readonly IModuleRegistry _modules = modules;

    public async ValueTask<ErrorOr<PatientFileDto>> Handle(
        UpdatePatientFileCommand request,
        CancellationToken cancellationToken)
    {
        if (!_modules.IsEnabled(LorrenixModule.PatientFiles))
        {
            return Error.Forbidden(
                code: "PatientFiles.ModuleDisabled",
                description: "Modulo Cartelle Cliniche non attivo.");
        }

        var op = _operator.Current;
        if (op is null)
        {
            return Error.Unauthorized(
                code: "PatientFiles.NoOperator",
                description: "Nessun operatore autenticato.");
        }

        if (!Ulid.TryParse(request.PatientCustomerId, out var customerUlid))
        {
            return Error.Validation(
                code: "PatientFiles.InvalidCustomerId",
                description: "Identificativo paziente non valido.");
        }

        // Parsing dell'id cartella
        PatientClinicalProfileId profileId;
        // Only a FormatException becomes a validation error; any other exception thrown by Parse
        // propagates out of Handle.
        try
        {
            profileId = PatientClinicalProfileId.Parse(request.ProfileId);
        }
        catch (FormatException)
        {
            return Error.Validation(
                code: "PatientFiles.InvalidId",
                description: "Identificativo cartella non valido.");
        }

        // Recupero della cartella
        var profileResult = await _repository.GetByIdAsync(profileId, cancellationToken);
        if (profileResult.IsError)
        {
            return profileResult.Errors;
        }
        var profile = profileResult.Value;

        // La cartella deve appartenere al paziente indicato nella richiesta
        var currentDto = PatientFileMapper.ToDto(profile);
        // Ownership is checked by mapping the aggregate to its DTO and parsing the customer id
        // back. An owner id that does not parse and a different patient both give the same
        // NotFound error, so a file of another patient is answered like a missing one.
        if (!Ulid.TryParse(currentDto.PatientCustomerId, out var ownerUlid) || !ownerUlid.Equals(customerUlid))
        {
            return Error.NotFound(
                code: "PatientFiles.NotFound",
                description: "Cartella clinica non trovata per il paziente indicato.");
        }

        // Applicazione delle modifiche (logging storico incluso)
        var updateResult = profile.ApplyChanges(
            request.Components ?? ClinicalComponents.Empty,
            new OperatorId(op.Id));

        // A null Components is treated as ClinicalComponents.Empty. ApplyChanges returns the
        // changes it made, and its errors are passed back before anything is saved.
        if (updateResult.IsError)
        {
            return updateResult.Errors;
        }

        // Persistenza solo se almeno un componente è stato modificato
        if (updateResult.Value.Count > 0)
        {
            // This runs only when ApplyChanges reported at least one change, so an update that
            // alters nothing makes no repository write.
            var persistResult = await _repository.UpdateAsync(profile, cancellationToken);
            if (persistResult.IsError)
            {
                return persistResult.Errors;
            }
        }

        // The response is mapped from the in-memory profile and is not reloaded. It shows the
        // applied changes even when nothing needed saving, and ResolveTarget reads its History and
        // LastUpdatedAt.
        return PatientFileMapper.ToDto(profile);
    }
}
