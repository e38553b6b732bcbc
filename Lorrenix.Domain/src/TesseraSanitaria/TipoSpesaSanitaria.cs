namespace Lorrenix.Domain.TesseraSanitaria;

/// <summary>Kind of healthcare expense of a Tessera Sanitaria expense line.</summary>
public enum TipoSpesaSanitaria
{
    PrestazioneSanitaria
}
