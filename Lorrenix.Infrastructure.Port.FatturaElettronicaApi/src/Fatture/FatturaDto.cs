/*
 * One invoice entry from the invoice list, bound by explicit snake_case JSON names with init-only
 * setters. The importer reads the id, the document number and date, the creation date and the two
 * XML fields.
 */
using System.Text.Json.Serialization;

namespace Lorrenix.Infrastructure.Port.FatturaElettronicaApi.Fatture;

public sealed class FatturaDto
{
    /// <summary>
    /// Accepts the id both as a JSON number and as a quoted numeric string.
    /// </summary>
    [JsonPropertyName("id")]
    [JsonNumberHandling(JsonNumberHandling.AllowReadingFromString)]
    public long Id { get; init; }

    [JsonPropertyName("partita_iva")]
    public string? PartitaIva { get; init; }

    /// <summary>
    /// Bound to the JSON field data, not data_creazione; the importer parses its first ten
    /// characters as the receipt date.
    /// </summary>
    [JsonPropertyName("data")]
    public string? DataCreazione { get; init; }

    [JsonPropertyName("data_documento")]
    public string? DataDocumento { get; init; }

    [JsonPropertyName("tipo_documento")]
    public string? TipoDocumento { get; init; }

    [JsonPropertyName("numero_documento")]
    public string? NumeroDocumento { get; init; }

    [JsonPropertyName("ricezione")]
    public string? Ricezione { get; init; }

    [JsonPropertyName("sdi_identificativo")]
    public string? SdiIdentificativo { get; init; }

    [JsonPropertyName("sdi_stato")]
    public SdiStato? SdiStato { get; init; }

    [JsonPropertyName("sdi_nome_file")]
    public string? SdiNomeFile { get; init; }

    /// <summary>
    /// The importer falls back to this field only when sdi_fattura_xml is null.
    /// </summary>
    [JsonPropertyName("sdi_fattura")]
    public string? SdiFattura { get; init; }

    [JsonPropertyName("sdi_fattura_xml")]
    public string? SdiFatturaXml { get; init; }

    [JsonPropertyName("sdi_data_aggiornamento")]
    public string? SdiDataAggiornamento { get; init; }

    [JsonPropertyName("sdi_messaggio")]
    public string? SdiMessaggio { get; init; }

    [JsonPropertyName("sdi_file_notifica")]
    public string? SdiFileNotifica { get; init; }

    [JsonPropertyName("origine")]
    public FatturaOrigine? Origine { get; init; }

    [JsonPropertyName("test")]
    public string? Test { get; init; }

    [JsonPropertyName("sdi_fattura_base64")]
    public string? SdiFatturaBase64 { get; init; }

    [JsonPropertyName("dati_documento")]
    public DatiDocumentoFatturaDto? DatiDocumento { get; init; }
}
