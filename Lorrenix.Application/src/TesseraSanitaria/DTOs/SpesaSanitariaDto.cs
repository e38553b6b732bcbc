/*
 * Immutable record describing one expense entry: its required members must be assigned in the
 * object initializer, while the remaining flags default to false and optional values to null.
 */
using Lorrenix.Domain.TesseraSanitaria;

namespace Lorrenix.Application.TesseraSanitaria.DTOs;

public sealed record SpesaSanitariaDto
{
    public required NumDocumentoFiscaleDto IdSpesa { get; init; }
    public NumDocumentoFiscaleDto? IdRimborso { get; init; }
    public required DateOnly DataPagamento { get; init; }
    public bool FlagPagamentoAnticipato { get; init; }
    public required FlagOperazione FlagOperazione { get; init; }
    public string? CfCittadino { get; init; }
    public string? PagamentoTracciato { get; init; }
    public TipoDocumentoFiscale? TipoDocumento { get; init; }
    public bool FlagOpposizione { get; init; }
    /// <summary>
    /// Required only means it must be assigned, so an empty list is still accepted.
    /// </summary>
    public required IReadOnlyList<VoceSpesaDto> VociSpesa { get; init; }
}
