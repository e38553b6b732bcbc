namespace Lorrenix.Infrastructure.Port.FatturaElettronicaApi.Fatture;

using System.Text.Json.Serialization;

/// <summary>
///     Filtri di ricerca per <c>GET /api/{versione}/fatture/lista</c>.
///     Tutti i campi sono opzionali; quelli vuoti vengono esclusi dalla query string.
/// </summary>
public sealed class ListaFattureRequest
{
    /// <summary>
    /// A null value means the filter is not sent at all; no range or sign check is done on these
    /// values here.
    /// </summary>
    public int? PerPage { get; init; }
    public int? Page { get; init; }
    public long? IdFrom { get; init; }
    public long? IdTo { get; init; }
    public long? SdiIdFrom { get; init; }
    public long? SdiIdTo { get; init; }
    public long? SdiId { get; init; }
    /// <summary>
    /// DateOnly carries no time or offset, so a date filter is by calendar day only.
    /// </summary>
    public DateOnly? DateFrom { get; init; }
    public DateOnly? DateTo { get; init; }
    public bool? Unread { get; init; }
    /// <summary>
    /// Both flags can be set at once; no check here stops SoloRicezioni and SoloTrasmissioni from
    /// both being true.
    /// </summary>
    public bool? SoloRicezioni { get; init; }
    public bool? SoloTrasmissioni { get; init; }
    /// <summary>
    /// The one-letter code sent for each member comes from JsonStringEnumMemberName; renaming a
    /// member does not change what is sent.
    /// </summary>
    public FatturaOrigine? Origine { get; init; }
    public string? PartitaIva { get; init; }
    public string? PartitaIvaControparte { get; init; }
    public string? NumeroDocumento { get; init; }
    /// <summary>
    /// Taken as a string, so the year is passed on unparsed and unchecked.
    /// </summary>
    public string? AnnoDocumento { get; init; }
    public string? TipoDocumento { get; init; }
}

/// <summary>
///     Origine della fattura de FES: <c>A</c> creata da Api, <c>M</c> manuale, <c>S</c> ricevuta da SDI,
///     <c>R</c> richiesta massiva.
/// </summary>
[JsonConverter(typeof(JsonStringEnumConverter<FatturaOrigine>))]
public enum FatturaOrigine
{
    [JsonStringEnumMemberName("A")] Api,
    [JsonStringEnumMemberName("M")] Manuale,
    [JsonStringEnumMemberName("S")] Sdi,
    [JsonStringEnumMemberName("R")] RichiestaMassiva
}

/// <summary>
///     Stato SDI della fattura: <c>INVI</c> inviata, <c>PREN</c> prenotata, <c>ERRO</c> errore,
///     <c>CONS</c> consegnata, <c>NONC</c> non consegnata, <c>ACCE</c> accettata, <c>RIFI</c> rifiutata,
///     <c>DECO</c> decorrenza termini.
/// </summary>
[JsonConverter(typeof(JsonStringEnumConverter<SdiStato>))]
public enum SdiStato
{
    /// <summary>
    /// Member order sets the underlying integers; any persisted numeric values depend on it staying
    /// the same.
    /// </summary>
    [JsonStringEnumMemberName("INVI")] Inviato,
    [JsonStringEnumMemberName("PREN")] Prenotato,
    [JsonStringEnumMemberName("ERRO")] Errore,
    [JsonStringEnumMemberName("CONS")] Consegnato,
    [JsonStringEnumMemberName("NONC")] NonConsegnato,
    [JsonStringEnumMemberName("ACCE")] Accettato,
    [JsonStringEnumMemberName("RIFI")] Rifiutato,
    [JsonStringEnumMemberName("DECO")] DecorrenzaTermini
}

/// <summary>
///     Estensioni per serializzare l'enum <see cref="SdiStato" /> nel codice atteso da FES.
/// </summary>
public static class SdiStatoExtensions
{
    /// <summary>
    /// Must stay in step with the JsonStringEnumMemberName attributes above, since query strings
    /// are built from this mapping and not from the JSON converter. An undefined numeric value
    /// falls back to its number as text.
    /// </summary>
    public static string ToCode(this SdiStato stato) =>
        stato switch
        {
            SdiStato.Inviato => "INVI",
            SdiStato.Prenotato => "PREN",
            SdiStato.Errore => "ERRO",
            SdiStato.Consegnato => "CONS",
            SdiStato.NonConsegnato => "NONC",
            SdiStato.Accettato => "ACCE",
            SdiStato.Rifiutato => "RIFI",
            SdiStato.DecorrenzaTermini => "DECO",
            _ => stato.ToString()
        };
}
