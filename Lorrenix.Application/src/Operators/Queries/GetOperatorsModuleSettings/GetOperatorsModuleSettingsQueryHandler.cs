/*
 * Answers GetOperatorsModuleSettingsQuery by handing it straight to the settings store with the
 * cancellation token. Whatever ErrorOr the store returns, value or errors, goes back unchanged.
 */
using ErrorOr;
using Lorrenix.Application.Operators.DTOs;
using Synaptrix;

namespace Lorrenix.Application.Operators.Queries.GetOperatorsModuleSettings;

internal sealed class GetOperatorsModuleSettingsQueryHandler
    : IRequestHandler<GetOperatorsModuleSettingsQuery, ErrorOr<OperatorsModuleSettingsDto>>
{
    private readonly IOperatorsModuleSettingsStore _store;

    public GetOperatorsModuleSettingsQueryHandler(IOperatorsModuleSettingsStore store)
    {
        _store = store;
    }

    public async ValueTask<ErrorOr<OperatorsModuleSettingsDto>> Handle(
        GetOperatorsModuleSettingsQuery request, CancellationToken cancellationToken) =>
        await _store.GetAsync(cancellationToken);
}
