namespace Lorrenix.Domain.TesseraSanitaria;

/// <summary>Kind of fiscal document behind a Tessera Sanitaria expense record.</summary>
public enum TipoDocumentoFiscale
{
    Scontrino
}
