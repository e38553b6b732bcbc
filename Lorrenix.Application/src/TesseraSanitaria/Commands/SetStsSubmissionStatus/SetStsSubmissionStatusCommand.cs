/*
 * Lets a caller change a queued submission's status by hand, after checking that an id is given
 * and that the target status is neither Sent nor Failed. Any other status goes straight to the
 * queue with both extra arguments null. The handler then reports Updated without reading anything
 * back.
 */
using ErrorOr;
using Lorrenix.Domain.TesseraSanitaria;
using Synaptrix;

namespace Lorrenix.Application.TesseraSanitaria.Commands.SetStsSubmissionStatus;

/// <summary>
/// Sets the status of an <see cref="StsSubmission"/> by hand. The Sent and Failed statuses
/// are left to the send command.
/// </summary>
public sealed record SetStsSubmissionStatusCommand(
    string SubmissionId,
    StsSubmissionStatus NewStatus) : IRequest<ErrorOr<Updated>>;

internal sealed class SetStsSubmissionStatusCommandHandler(IStsSubmissionQueue queue)
    : IRequestHandler<SetStsSubmissionStatusCommand, ErrorOr<Updated>>
{
    private readonly IStsSubmissionQueue _queue = queue;

    public async ValueTask<ErrorOr<Updated>> Handle(
        SetStsSubmissionStatusCommand command,
        CancellationToken cancellationToken)
    {
        if (string.IsNullOrWhiteSpace(command.SubmissionId))
        {
            return Error.Validation(
                code: "StsSubmission.Id",
                description: "L'identificativo non può essere vuoto.");
        }

        if (command.NewStatus is StsSubmissionStatus.Sent or StsSubmissionStatus.Failed)
        {
            return Error.Validation(
                code: "StsSubmission.Status",
                description: "Lo stato Sent e Failed possono essere impostati solo tramite il comando di invio.");
        }

        // The id is passed untrimmed, and nothing here checks that it exists; that is left to the
        // queue.
        await _queue.UpdateStatusAsync(command.SubmissionId, command.NewStatus, null, null, cancellationToken);

        return Result.Updated;
    }
}
