/*
 * Answers the settings query by awaiting the store's get-or-create call and returning its result,
 * with no validation or error path of its own.
 */
using ErrorOr;
using Synaptrix;

namespace Lorrenix.Application.Commercialista.Queries.GetAccountantSettings;

internal sealed class GetAccountantSettingsQueryHandler(IAccountantSettingsStore store)
    : IRequestHandler<GetAccountantSettingsQuery, ErrorOr<AccountantSettingsDto>>
{
    public async ValueTask<ErrorOr<AccountantSettingsDto>> Handle(
        GetAccountantSettingsQuery request,
        CancellationToken cancellationToken)
        => await store.GetOrCreateAsync(cancellationToken);
}
