using ErrorOr;
using Synaptrix;

namespace Lorrenix.Application.TesseraSanitaria.Commands.SendStsSubmissions;

/// <summary>
/// Sends the healthcare expense submissions that are still to be sent to the Tessera Sanitaria service.
/// </summary>
/// <param name="SubmissionIds">
/// The submissions to send. When omitted, the submissions are picked up automatically.
/// </param>
public sealed record SendStsSubmissionsCommand(IReadOnlyList<string>? SubmissionIds = null)
    : IRequest<ErrorOr<SendStsSubmissionsResult>>;
