/*
 * Answers the settings query by reading the store once and wrapping either the stored DTO or a
 * not-found error in an already completed ValueTask. The handler itself does no asynchronous work.
 */
using ErrorOr;
using Synaptrix;

namespace Lorrenix.Application.Settings.Queries;

internal sealed class GetFatturaElettronicaApiSettingsQueryHandler
    : IRequestHandler<GetFatturaElettronicaApiSettingsQuery, ErrorOr<FatturaElettronicaApiSettingsDto>>
{
    private readonly IFatturaElettronicaApiSettingsStore _store;

    public GetFatturaElettronicaApiSettingsQueryHandler(IFatturaElettronicaApiSettingsStore store)
    {
        _store = store;
    }

    public ValueTask<ErrorOr<FatturaElettronicaApiSettingsDto>> Handle(
        GetFatturaElettronicaApiSettingsQuery request,
        CancellationToken cancellationToken)
    {
        var settings = _store.GetSettings();
        // A null from the store means no settings have been saved yet, so the caller gets a
        // NotFound error instead of a DTO.
        if (settings is null)
            return ValueTask.FromResult<ErrorOr<FatturaElettronicaApiSettingsDto>>(
                Error.NotFound("ApiSettings.NotFound", "Impostazioni API non ancora configurate."));

        // The DTO converts implicitly to ErrorOr. Its URL and credential fields may still be null,
        // because the record allows it.
        return ValueTask.FromResult<ErrorOr<FatturaElettronicaApiSettingsDto>>(settings);
    }
}
