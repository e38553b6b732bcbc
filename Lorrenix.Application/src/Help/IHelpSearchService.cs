/*
 * Searches help content, with k defaulting to 5, and fetches guide documents by path; both return
 * ErrorOr results.
 */
using ErrorOr;

namespace Lorrenix.Application.Help;

public interface IHelpSearchService
{
    bool IsReady { get; }

    ValueTask<ErrorOr<IReadOnlyList<HelpResultDto>>> SearchAsync(
        string query,
        int k = 5,
        CancellationToken cancellationToken = default);

    ValueTask<ErrorOr<GuideDocumentDto>> GetDocumentAsync(
        string path,
        CancellationToken cancellationToken = default);
}
