/*
 * Outcome of a batch send: the counts of sent and unsent submissions, and the unsent ids.
 */
namespace Lorrenix.Application.TesseraSanitaria.Commands.SendStsSubmissions;

public sealed record SendStsSubmissionsResult(int Sent, int Failed, IReadOnlyList<string> FailedSubmissionIds);
