/*
 * Deletes one entry from the treatment register by id. It loads the entry and returns a conflict
 * error if the entry is flagged as system-defined; otherwise it returns the repository's delete
 * result directly.
 */
using ErrorOr;
using Lorrenix.Domain.Privacy.TreatmentRecords;
using Synaptrix;

namespace Lorrenix.Application.Privacy.Commands.DeleteTreatmentRecord;

/// <summary>
/// Elimina una voce dal Registro dei Trattamenti. I trattamenti predefiniti dal sistema
/// non si possono eliminare.
/// </summary>
internal sealed class DeleteTreatmentRecordCommandHandler(ITreatmentRecordRepository repository)
    : IRequestHandler<DeleteTreatmentRecordCommand, ErrorOr<Deleted>>
{
    public async ValueTask<ErrorOr<Deleted>> Handle(
        DeleteTreatmentRecordCommand request,
        CancellationToken cancellationToken)
    {
        var id = new TreatmentRecordId(request.Id);
        var existing = await repository.GetByIdAsync(id, cancellationToken);
        if (existing.IsError) return existing.Errors;
        // The flag is read from the loaded entry, so an unknown id returns the lookup error before
        // this rule is checked.
        if (existing.Value.IsSystemDefined)
            return Error.Conflict(
                "TR.SystemDefined",
                "I trattamenti predefiniti dal sistema non possono essere eliminati.");

        return await repository.DeleteAsync(id, cancellationToken);
    }
}
