using ErrorOr;
using Synaptrix;

namespace Lorrenix.Application.TesseraSanitaria.Commands.SendStsSubmissions;

/// <summary>
/// Batch-sends all Idle STS submissions (or a subset by Id) to Tessera Sanitaria.
/// </summary>
public sealed record SendStsSubmissionsCommand(IReadOnlyList<string>? SubmissionIds = null)
    : IRequest<ErrorOr<SendStsSubmissionsResult>>;
