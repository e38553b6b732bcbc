/*
 * Opens a patient's clinical file for one professional profile. If the repository finds a stored
 * file for that patient and profile, that file is returned; otherwise a new one is built and
 * persisted. Action and ResolveTarget supply the audit data, and GetPatientCustomerId parses the
 * same patient id that the handler parses. The handler checks the module, then the operator, then
 * the id, before it touches the repository. It maps whichever aggregate it ends with to
 * PatientFileDto.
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

namespace Lorrenix.Application.PatientFiles.Commands.OpenPatientFile;

/// <summary>
/// Apre (o riapre) la cartella clinica di un paziente per una data tipologia professionale.
/// Se esiste già una cartella aperta per quella combinazione paziente/tipologia la restituisce,
/// altrimenti ne crea una nuova.
/// </summary>
public sealed record OpenPatientFileCommand(
    string PatientCustomerId,
    ProfessionalProfile Profile)
    : IRequest<ErrorOr<PatientFileDto>>, IAuditableRequest<ErrorOr<PatientFileDto>>, IRequiresClinicalConsent
{
    /// <summary>Azione auditata.</summary>
    public AuditActionType Action => AuditActionType.PatientFileOpened;

    /// <summary>Risolve il target dell'audit.</summary>
    public AuditTarget? ResolveTarget(ErrorOr<PatientFileDto> response)
    {
        if (response.IsError)
            return null;
        // The audit target takes the patient id from the returned DTO, not from the request, so
        // the logged customer is the owner of the file actually returned. Notes stores the file's
        // own Id under the ProfileId key.
        if (!Ulid.TryParse(response.Value.PatientCustomerId, out var ulid))
            return null;
        return new AuditTarget(new CustomerId(ulid), RelatedEntityType: "PatientClinicalProfile",
            Notes: $"ProfileId={response.Value.Id};Profile={response.Value.Profile}");
    }

    /// <inheritdoc />
    public CustomerId? GetPatientCustomerId()
    {
        // Returns null for an id that is not a valid ULID. The handler rejects the same input with
        // a validation error.
        if (!Ulid.TryParse(PatientCustomerId, out var ulid))
            return null;
        return new CustomerId(ulid);
    }
}

internal sealed class OpenPatientFileCommandHandler(
    IPatientClinicalProfileRepository repository,
    ICurrentOperatorContext currentOperator,
    IModuleRegistry modules)
    : IRequestHandler<OpenPatientFileCommand, ErrorOr<PatientFileDto>>
{
    private readonly IPatientClinicalProfileRepository _repository = repository;
    private readonly ICurrentOperatorContext _operator = currentOperator;
    private readonly IModuleRegistry _modules = modules;

    public async ValueTask<ErrorOr<PatientFileDto>> Handle(
        OpenPatientFileCommand request,
        CancellationToken cancellationToken)
    {
        // The module check runs first, so a disabled module answers Forbidden even when no
        // operator is authenticated or the id is malformed.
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
        var customerId = new CustomerId(customerUlid);

        // Restituisce la cartella esistente per quella tipologia professionale
        var existing = await _repository.GetByCustomerAndProfileAsync(
            customerId, request.Profile, cancellationToken);
        // Any lookup error, not only a not-found one, leads on to creating a new file. A
        // successful lookup returns the stored file unchanged, so a repeated call does not add a
        // second file.
        if (!existing.IsError)
        {
            return PatientFileMapper.ToDto(existing.Value);
        }

        // Crea una nuova cartella
        var openResult = PatientClinicalProfile.Open(
            PatientClinicalProfileId.New(),
            customerId,
            new OperatorId(op.Id),
            request.Profile);

        // Open can reject the new file under its domain rules. Its errors are returned as they
        // are, and nothing is stored.
        if (openResult.IsError)
        {
            return openResult.Errors;
        }

        var persistResult = await _repository.AddAsync(openResult.Value, cancellationToken);
        if (persistResult.IsError)
        {
            return persistResult.Errors;
        }

        // The DTO is mapped from the aggregate that AddAsync returns, not from the in-memory one
        // passed to it.
        return PatientFileMapper.ToDto(persistResult.Value);
    }
}
