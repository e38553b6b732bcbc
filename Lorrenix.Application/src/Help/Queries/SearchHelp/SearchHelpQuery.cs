/*
 * Handles a help search request: a blank query or a not-ready search service yields an error, and
 * otherwise the search service's result is returned.
 */
using ErrorOr;
using Synaptrix;

namespace Lorrenix.Application.Help.Queries.SearchHelp;

public sealed record SearchHelpQuery(string Query, int K = 5)
    : IRequest<ErrorOr<IReadOnlyList<HelpResultDto>>>;

internal sealed class SearchHelpQueryHandler(IHelpSearchService searchService)
    : IRequestHandler<SearchHelpQuery, ErrorOr<IReadOnlyList<HelpResultDto>>>
{
    public async ValueTask<ErrorOr<IReadOnlyList<HelpResultDto>>> Handle(SearchHelpQuery request, CancellationToken cancellationToken)
    {
        if (string.IsNullOrWhiteSpace(request.Query))
            return Error.Validation("Help.EmptyQuery", "La domanda non può essere vuota.");

        // Blank input is rejected first, so it reports a validation error even while the service
        // is not ready.
        if (!searchService.IsReady)
            return Error.Failure("Help.NotReady", "Servizio guida non disponibile. Riprova fra qualche istante.");

        return await searchService.SearchAsync(request.Query, request.K, cancellationToken);
    }
}
