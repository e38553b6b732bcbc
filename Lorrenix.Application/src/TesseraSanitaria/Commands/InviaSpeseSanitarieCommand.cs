/*
 * Carries a named batch of healthcare expenses and its owner to the Tessera Sanitaria service
 * through a request handler. The handler rejects an empty batch with a validation error. Otherwise
 * it passes the file name, owner, expenses and cancellation token unchanged to the service and
 * returns whatever result or error the service gives.
 */
using ErrorOr;
using Lorrenix.Application.TesseraSanitaria.DTOs;
using Synaptrix;

namespace Lorrenix.Application.TesseraSanitaria.Commands;

/// <summary>
/// Commands the sending of a batch of healthcare expenses to the Tessera Sanitaria STS service.
/// </summary>
public sealed record InviaSpeseSanitarieCommand(
    string NomeFile,
    ProprietarioDto Proprietario,
    IReadOnlyList<SpesaSanitariaDto> Spese) : IRequest<ErrorOr<InvioSpeseSanitarieResult>>;

internal sealed class InviaSpeseSanitarieCommandHandler(ITesseraSanitariaService service)
    : IRequestHandler<InviaSpeseSanitarieCommand, ErrorOr<InvioSpeseSanitarieResult>>
{
    private readonly ITesseraSanitariaService _service = service;

    public async ValueTask<ErrorOr<InvioSpeseSanitarieResult>> Handle(
        InviaSpeseSanitarieCommand request,
        CancellationToken cancellationToken)
    {
        // Only the count is checked here; the file name and owner are passed on as given.
        if (request.Spese.Count == 0)
        {
            return Error.Validation(
                code: "TesseraSanitaria.Spese",
                description: "L'elenco delle spese non può essere vuoto.");
        }

        return await _service.InviaSpeseSanitarieAsync(
            request.NomeFile,
            request.Proprietario,
            request.Spese,
            cancellationToken);
    }
}
