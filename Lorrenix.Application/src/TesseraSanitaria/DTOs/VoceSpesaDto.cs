/*
 * One expense item: its type and amount, plus an optional flag, VAT rate and VAT nature.
 */
using Lorrenix.Domain.TesseraSanitaria;

namespace Lorrenix.Application.TesseraSanitaria.DTOs;

public sealed record VoceSpesaDto(
    TipoSpesaSanitaria TipoSpesa,
    decimal Importo)
{
    public string? FlagTipoSpesa { get; init; }

    public decimal? AliquotaIva { get; init; }

    public string? NaturaIva { get; init; }
}
