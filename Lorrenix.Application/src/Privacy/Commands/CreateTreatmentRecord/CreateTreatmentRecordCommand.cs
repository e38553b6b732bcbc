/*
 * Creates an entry in the register of processing activities. The handler rejects a name already in
 * use, builds the entity through the domain factory with a new id, stores it, and maps the stored
 * entity to a DTO. Only name uniqueness is checked here; the rules for the other fields sit in
 * TreatmentRecord.Create, whose errors are returned unchanged.
 */
using ErrorOr;
using Lorrenix.Application.Privacy.DTOs;
using Lorrenix.Domain.Privacy;
using Synaptrix;
using System;
using System.Threading;
using System.Threading.Tasks;
using Lorrenix.Domain.Privacy.TreatmentRecords;

namespace Lorrenix.Application.Privacy.Commands.CreateTreatmentRecord;

/// <summary>
/// Name, purpose, legal basis and both category strings are required. Recipients, transfers,
/// retention in months and security measures may be null.
/// </summary>
public sealed record CreateTreatmentRecordCommand(
    string Name,
    string Purpose,
    LegalBasis LegalBasis,
    string DataCategories,
    string DataSubjectCategories,
    string? Recipients = null,
    string? ThirdCountryTransfers = null,
    int? RetentionMonths = null,
    string? SecurityMeasures = null)
    : IRequest<ErrorOr<TreatmentRecordDto>>;

internal sealed class CreateTreatmentRecordCommandHandler
    : IRequestHandler<CreateTreatmentRecordCommand, ErrorOr<TreatmentRecordDto>>
{
    private readonly ITreatmentRecordRepository _repository;

    public CreateTreatmentRecordCommandHandler(ITreatmentRecordRepository repository)
    {
        _repository = repository;
    }

    public async ValueTask<ErrorOr<TreatmentRecordDto>> Handle(
        CreateTreatmentRecordCommand request,
        CancellationToken cancellationToken)
    {
        // Controllo duplicato prima della creazione
        if (await _repository.ExistsByNameAsync(request.Name, cancellationToken))
        {
            // A taken name yields a Conflict error, so callers can tell it apart from validation
            // errors raised by the factory.
            return Error.Conflict("TR.DuplicateName", "Esiste già un trattamento con questo nome.");
        }

        var entity = TreatmentRecord.Create(
            TreatmentRecordId.New(),
            request.Name,
            request.Purpose,
            request.LegalBasis,
            request.DataCategories,
            request.DataSubjectCategories,
            request.Recipients,
            request.ThirdCountryTransfers,
            request.RetentionMonths,
            request.SecurityMeasures);

        if (entity.IsError) return entity.Errors;

        var created = await _repository.AddAsync(entity.Value, cancellationToken);
        // Errors from AddAsync are passed back as they are. On success the value returned by the
        // repository, not the local entity, is mapped.
        return created.IsError ? created.Errors : created.Value.ToDto();
    }
}
