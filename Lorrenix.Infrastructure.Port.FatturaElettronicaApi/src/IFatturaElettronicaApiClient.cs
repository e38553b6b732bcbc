using ErrorOr;

using Lorrenix.Infrastructure.Port.FatturaElettronicaApi.Aziende;
using Lorrenix.Infrastructure.Port.FatturaElettronicaApi.Fatture;

namespace Lorrenix.Infrastructure.Port.FatturaElettronicaApi;

/// <summary>
///     Client per l'API di Fatturazione Elettronica Semplice (FES).
/// </summary>
public interface IFatturaElettronicaApiClient
{
    /// <summary>
    ///     Rigenera il token di autenticazione via <c>POST /auth</c>.
    ///     Il nuovo token e` conservato nelle impostazioni ed e` immediatamente disponibile per le chiamate successive.
    /// </summary>
    Task<ErrorOr<Success>> AuthenticateAsync(CancellationToken cancellationToken = default);

    // ------------------------------------------------------------------
    // Fatture
    // ------------------------------------------------------------------

    /// <summary>
    ///     Crea una fattura da un XML in formato <c>FatturaPA</c> con <c>esito=true</c>.
    /// </summary>
    Task<ErrorOr<FatturaDto>> CreaFatturaXmlAsync(string xml, CancellationToken cancellationToken = default);

    /// <summary>
    ///     Crea una fattura da una struttura numerica in formato JSON con <c>esito=true</c>.
    /// </summary>
    Task<ErrorOr<FatturaDto>> CreaFatturaAsync(
        CreaFatturaRequest request,
        CancellationToken cancellationToken = default);

    /// <summary>
    ///     Elenco delle fatture dell'identificativo fiscale indicato nell'header; i filtri sono tutti opzionali.
    /// </summary>
    Task<ErrorOr<ListaFattureDto>> ListaFattureAsync(
        ListaFattureRequest? filtri = null,
        CancellationToken cancellationToken = default);

    /// <summary>
    ///     Struttura numerica della fattura con l'identificativo interno indicato.
    /// </summary>
    Task<ErrorOr<FatturaDto>> EstraiFatturaAsync(
        long idFattura,
        CancellationToken cancellationToken = default);

    /// <summary>
    ///     PDF della rappresentazione visuale della fattura, <c>base64Decode</c>-ato in <c>byte[]</c>.
    /// </summary>
    Task<ErrorOr<byte[]>> EstraiFatturaPdfAsync(
        long idFattura,
        CancellationToken cancellationToken = default);

    /// <summary>
    ///     Allegati della fattura con l'identificativo interno indicato.
    /// </summary>
    Task<ErrorOr<IReadOnlyList<AllegatoDto>>> EstraiAllegatiAsync(
        long idFattura,
        CancellationToken cancellationToken = default);

    // ------------------------------------------------------------------
    // Aziende
    // ------------------------------------------------------------------

    Task<ErrorOr<AziendaDto>> CreaAziendaAsync(
        CreaAziendaRequest request,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Returns the updated company as the service sends it back; fields left null in the request
    /// are not described as cleared or kept.
    /// </summary>
    Task<ErrorOr<AziendaDto>> AggiornaAziendaAsync(
        long idAzienda,
        AggiornaAziendaRequest request,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Pages are requested as numbered from 1 by default; no lower bound is checked in this
    /// contract.
    /// </summary>
    Task<ErrorOr<ListaAziendeDto>> ListaAziendeAsync(
        int page = 1,
        int perPage = 10,
        CancellationToken cancellationToken = default);

    Task<ErrorOr<AziendaDto>> EstraiAziendaAsync(
        long idAzienda,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Deleted carries no data; a failure shows up only in the error branch.
    /// </summary>
    Task<ErrorOr<Deleted>> CancellaAziendaAsync(
        long idAzienda,
        CancellationToken cancellationToken = default);
}
