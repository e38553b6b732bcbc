namespace Lorrenix.Application.TesseraSanitaria.DTOs;

/// <summary>Result of <c>GetEsitoElaborazione</c> — processing status of a previously submitted file.</summary>
public sealed record EsitoElaborazioneResult(
    string Protocollo,
    string DataInvio,
    int Stato,
    string Descrizione,
    long NInviati,
    long NAccolti,
    long NWarnings,
    long NErrori);

/// <summary>Result of <c>DettaglioErrori</c> — CSV file (Base64-decoded bytes) with error details. <see langword="null"/> if no errors.</summary>
public sealed record DettaglioErroriResult(byte[]? Csv);

/// <summary>Result of <c>InvioSpese</c> — acknowledgement from the AdE service.</summary>
public sealed record InvioSpeseSanitarieResult(
    string Protocollo,
    string DataAccoglienza,
    string CodiceEsito,
    string DescrizioneEsito,
    long DimensioneFileAllegato)
{
    /// <summary>
    /// Init-only and outside the positional parameters, so it stays null unless set.
    /// </summary>
    public string? IdErrore { get; init; }

    /// <summary>
    /// Only the exact strings "000" and "00" count as accepted. Padded or other codes mean
    /// rejection.
    /// </summary>
    public bool IsAccepted => CodiceEsito is "000" or "00";
}
