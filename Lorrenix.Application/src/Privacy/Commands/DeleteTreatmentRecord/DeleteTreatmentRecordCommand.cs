using ErrorOr;
using Synaptrix;

namespace Lorrenix.Application.Privacy.Commands.DeleteTreatmentRecord;

/// <summary>
/// Elimina una voce dal Registro dei Trattamenti. I trattamenti predefiniti dal sistema
/// non si possono eliminare.
/// </summary>
public sealed record DeleteTreatmentRecordCommand(Guid Id) : IRequest<ErrorOr<Deleted>>;
