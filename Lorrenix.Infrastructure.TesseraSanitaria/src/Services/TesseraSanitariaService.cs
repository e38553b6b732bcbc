/*
 * Implements ITesseraSanitariaService by reading settings from the store on every call and
 * delegating to one client. A submission is first turned into a payload by the XML builder, then
 * sent by the SOAP client. Outcome and error-detail queries go straight to their clients with the
 * protocollo. Results and failures from the clients are returned unchanged.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using ErrorOr;
using Lorrenix.Application.TesseraSanitaria;
using Lorrenix.Application.TesseraSanitaria.DTOs;

namespace Lorrenix.Infrastructure.TesseraSanitaria.Services;

internal sealed class TesseraSanitariaService(
    TesseraSanitariaXmlBuilder builder,
    TesseraSanitariaSoapClient soapClient,
    EsitoInvioClient esitoClient,
    DettaglioErroriClient dettaglioClient,
    ITesseraSanitariaSettingsStore settingsStore) : ITesseraSanitariaService
{
    public async Task<ErrorOr<InvioSpeseSanitarieResult>> InviaSpeseSanitarieAsync(
        string nomeFile,
        ProprietarioDto proprietario,
        IReadOnlyList<SpesaSanitariaDto> spese,
        CancellationToken cancellationToken = default)
    {
        var settings = await settingsStore.GetAsync(cancellationToken);
        // Settings are loaded before the payload is built; the builder runs synchronously, and its
        // output is sent under the same nomeFile.
        var zip      = builder.Build(nomeFile, proprietario, spese);
        return await soapClient.InviaAsync(nomeFile, zip, settings, cancellationToken);
    }

    public async Task<ErrorOr<EsitoElaborazioneResult>> GetEsitoInvioAsync(
        string protocollo,
        CancellationToken cancellationToken = default)
    {
        var settings = await settingsStore.GetAsync(cancellationToken);
        return await esitoClient.GetEsitoAsync(protocollo, settings, cancellationToken);
    }

    public async Task<ErrorOr<DettaglioErroriResult>> GetDettaglioErroriAsync(
        string protocollo,
        CancellationToken cancellationToken = default)
    {
        var settings = await settingsStore.GetAsync(cancellationToken);
        return await dettaglioClient.GetDettaglioAsync(protocollo, settings, cancellationToken);
    }
}
