namespace Lorrenix.Domain.TesseraSanitaria;

/// <summary>Kind of operation a Tessera Sanitaria expense record carries.</summary>
public enum FlagOperazione
{
    Registrazione
}
