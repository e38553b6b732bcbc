/*
 * Immutable record of four optional string codes, all nullable and settable only during
 * initialization.
 */
namespace Lorrenix.Application.TesseraSanitaria.DTOs;

public sealed record ProprietarioDto
{
    public string? CodiceRegione { get; init; }
    public string? CodiceAsl { get; init; }
    public string? CodiceSSA { get; init; }
    public string? CfProprietario { get; init; }
}
