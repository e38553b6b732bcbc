/*
 * Sends a named file of health expenses for an owner. A separate call by protocol queries the
 * processing outcome, and another fetches its error details. Each call reports failure as an
 * ErrorOr error rather than a result.
 */
using ErrorOr;
using Lorrenix.Application.TesseraSanitaria.DTOs;

namespace Lorrenix.Application.TesseraSanitaria;

public interface ITesseraSanitariaService
{
    Task<ErrorOr<InvioSpeseSanitarieResult>> InviaSpeseSanitarieAsync(
        string nomeFile,
        ProprietarioDto proprietario,
        IReadOnlyList<SpesaSanitariaDto> spese,
        CancellationToken cancellationToken = default);

    Task<ErrorOr<EsitoElaborazioneResult>> GetEsitoInvioAsync(
        string protocollo,
        CancellationToken cancellationToken = default);

    Task<ErrorOr<DettaglioErroriResult>> GetDettaglioErroriAsync(
        string protocollo,
        CancellationToken cancellationToken = default);
}
