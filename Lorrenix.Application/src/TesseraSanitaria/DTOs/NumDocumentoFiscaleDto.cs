/*
 * Immutable positional record holding four fields that identify a fiscal document.
 */
namespace Lorrenix.Application.TesseraSanitaria.DTOs;

public sealed record NumDocumentoFiscaleDto(string PIva, DateOnly DataEmissione, int Dispositivo, string NumDocumento);
