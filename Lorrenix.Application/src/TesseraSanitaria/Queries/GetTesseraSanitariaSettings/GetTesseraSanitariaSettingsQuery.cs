/*
 * Returns the Tessera Sanitaria settings by delegating to the settings store. The awaited store
 * result becomes the ErrorOr value without any mapping or validation.
 */
using ErrorOr;
using Synaptrix;
using Lorrenix.Application.TesseraSanitaria.DTOs;

namespace Lorrenix.Application.TesseraSanitaria.Queries.GetTesseraSanitariaSettings;

/// <summary>Returns the current Tessera Sanitaria settings. Never fails.</summary>
public sealed record GetTesseraSanitariaSettingsQuery : IRequest<ErrorOr<TesseraSanitaria.DTOs.TesseraSanitariaSettingsDto>>;

internal sealed class GetTesseraSanitariaSettingsQueryHandler(ITesseraSanitariaSettingsStore store)
    : IRequestHandler<GetTesseraSanitariaSettingsQuery, ErrorOr<TesseraSanitaria.DTOs.TesseraSanitariaSettingsDto>>
{
    /// <summary>
    /// Store exceptions propagate to the caller rather than being turned into ErrorOr errors.
    /// </summary>
    public async ValueTask<ErrorOr<TesseraSanitaria.DTOs.TesseraSanitariaSettingsDto>> Handle(
        GetTesseraSanitariaSettingsQuery query,
        CancellationToken cancellationToken) =>
        await store.GetAsync(cancellationToken);
}
