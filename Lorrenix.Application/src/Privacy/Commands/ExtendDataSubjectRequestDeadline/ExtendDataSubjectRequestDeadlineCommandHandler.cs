/*
 * Grants a deadline extension to a data subject request. It loads the request, asks the entity to
 * extend its deadline, saves it and returns a DTO. The first error from any step is returned as it
 * is and stops the sequence.
 */
using ErrorOr;
using Lorrenix.Domain.Privacy.DataSubjectRequests;
using Lorrenix.Application.Privacy.DTOs;
using Synaptrix;

namespace Lorrenix.Application.Privacy.Commands.ExtendDataSubjectRequestDeadline;

/// <summary>
/// Concede una proroga alla scadenza di una richiesta dell'interessato.
/// </summary>
internal sealed class ExtendDataSubjectRequestDeadlineCommandHandler(IDataSubjectRequestRepository repository)
    : IRequestHandler<ExtendDataSubjectRequestDeadlineCommand, ErrorOr<DataSubjectRequestDto>>
{
    public async ValueTask<ErrorOr<DataSubjectRequestDto>> Handle(
        ExtendDataSubjectRequestDeadlineCommand request,
        CancellationToken cancellationToken)
    {
        var existing = await repository.GetByIdAsync(new DataSubjectRequestId(request.Id), cancellationToken);
        if (existing.IsError) return existing.Errors;

        var dsr = existing.Value;
        // Any rule against extending the deadline lives in the entity, and if the entity refuses,
        // nothing is saved.
        var result = dsr.ExtendDeadline();
        if (result.IsError) return result.Errors;

        var updated = await repository.UpdateAsync(dsr, cancellationToken);
        if (updated.IsError) return updated.Errors;

        // Today's UTC date is passed to the DTO mapping as its reference date, and the in-memory
        // entity is mapped rather than the update result.
        return dsr.ToDto(DateOnly.FromDateTime(DateTime.UtcNow));
    }
}
