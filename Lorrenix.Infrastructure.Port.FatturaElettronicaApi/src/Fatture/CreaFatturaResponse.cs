/*
 * Read-only DTOs that System.Text.Json fills from the dati branch of an invoice response. The root
 * object holds the sender and recipient parties, the document header, the lines, and the counts of
 * attachments and bodies. DocumentoFatturaDto nests the VAT summaries, stamp duty and withholding
 * data. The nested keys are PascalCase and the root keys are snake_case, so every property names
 * its key with JsonPropertyName. Amounts, dates and rates are kept as strings and are not parsed
 * here.
 */
namespace Lorrenix.Infrastructure.Port.FatturaElettronicaApi.Fatture;

using System.Text.Json;
using System.Text.Json.Serialization;

/// <summary>
///     Struttura numerica della fattura applicata server-side (solo nel ramo <c>dati</c> di un'inserimento).
/// </summary>
public sealed class DatiDocumentoFatturaDto
{
    [JsonPropertyName("mittente")]
    public ParteFatturaDto? Mittente { get; init; }

    [JsonPropertyName("destinatario")]
    public ParteFatturaDto? Destinatario { get; init; }

    [JsonPropertyName("documento")]
    public DocumentoFatturaDto? Documento { get; init; }

    /// <summary>
    /// Null when the key is absent, which is not the same as an empty array, so callers must handle
    /// both.
    /// </summary>
    [JsonPropertyName("righe")]
    public IReadOnlyList<RigaFatturaDto>? Righe { get; init; }

    /// <summary>
    /// A plain int that stays 0 when the key is absent, so 0 cannot tell "no attachments" apart
    /// from "field not sent".
    /// </summary>
    [JsonPropertyName("num_allegati")]
    public int NumAllegati { get; init; }

    [JsonPropertyName("num_corpi")]
    public int NumCorpi { get; init; }
}

/// <summary>
/// One type serves both Mittente and Destinatario. Every field is nullable, so a party that has
/// only a PartitaIVA or only a CodiceFiscale still deserializes.
/// </summary>
public sealed class ParteFatturaDto
{
    [JsonPropertyName("PartitaIVA")]
    public string? PartitaIva { get; init; }
    [JsonPropertyName("CodiceFiscale")]
    public string? CodiceFiscale { get; init; }
    [JsonPropertyName("Denominazione")]
    public string? Denominazione { get; init; }
    [JsonPropertyName("Indirizzo")]
    public string? Indirizzo { get; init; }
    [JsonPropertyName("CAP")]
    public string? Cap { get; init; }
    [JsonPropertyName("Comune")]
    public string? Comune { get; init; }
    [JsonPropertyName("Provincia")]
    public string? Provincia { get; init; }
    [JsonPropertyName("Nazione")]
    public string? Nazione { get; init; }
    [JsonPropertyName("Telefono")]
    public string? Telefono { get; init; }
    [JsonPropertyName("Email")]
    public string? Email { get; init; }
}

public sealed class DocumentoFatturaDto
{
    [JsonPropertyName("Tipo")]
    public string? Tipo { get; init; }
    [JsonPropertyName("Data")]
    public string? Data { get; init; }
    [JsonPropertyName("Numero")]
    public string? Numero { get; init; }
    [JsonPropertyName("Causale")]
    public string? Causale { get; init; }
    /// <summary>
    /// Totale and TotaleDaPagare are separate strings, and neither is checked against the other or
    /// against RiepilogoIVA.
    /// </summary>
    [JsonPropertyName("Totale")]
    public string? Totale { get; init; }
    [JsonPropertyName("TotaleDaPagare")]
    public string? TotaleDaPagare { get; init; }
    [JsonPropertyName("RiepilogoIVA")]
    public IReadOnlyList<RiepilogoIvaDto>? RiepilogoIva { get; init; }
    [JsonPropertyName("DatiBollo")]
    public DatiBolloDto? DatiBollo { get; init; }
    [JsonPropertyName("DatiRitenuta")]
    public DatiRitenutaDto? DatiRitenuta { get; init; }
}

public sealed class DatiBolloDto
{
    [JsonPropertyName("BolloVirtuale")]
    public string? BolloVirtuale { get; init; }
    [JsonPropertyName("ImportoBollo")]
    public string? ImportoBollo { get; init; }
}

public sealed class DatiRitenutaDto
{
    [JsonPropertyName("TipoRitenuta")]
    public string? TipoRitenuta { get; init; }
    [JsonPropertyName("ImportoRitenuta")]
    public string? ImportoRitenuta { get; init; }
    [JsonPropertyName("AliquotaRitenuta")]
    public string? AliquotaRitenuta { get; init; }
    [JsonPropertyName("CausalePagamento")]
    public string? CausalePagamento { get; init; }
}

/// <summary>
/// Each entry pairs a rate with its taxable amount and tax, all as text, so any arithmetic needs
/// parsing by the caller.
/// </summary>
public sealed class RiepilogoIvaDto
{
    [JsonPropertyName("AliquotaIVA")]
    public string? AliquotaIva { get; init; }
    [JsonPropertyName("ImponibileImporto")]
    public string? ImponibileImporto { get; init; }
    [JsonPropertyName("Imposta")]
    public string? Imposta { get; init; }
    [JsonPropertyName("Natura")]
    public string? Natura { get; init; }
}

public sealed class RigaFatturaDto
{
    [JsonPropertyName("Descrizione")]
    public string? Descrizione { get; init; }
    [JsonPropertyName("PrezzoUnitario")]
    public string? PrezzoUnitario { get; init; }
    [JsonPropertyName("Quantita")]
    public string? Quantita { get; init; }
    [JsonPropertyName("AliquotaIVA")]
    public string? AliquotaIva { get; init; }
    [JsonPropertyName("PrezzoTotale")]
    public string? PrezzoTotale { get; init; }
    /// <summary>
    /// JsonElement? keeps the raw JSON value whatever its shape, leaving interpretation to the
    /// reader. An absent key leaves it null.
    /// </summary>
    [JsonPropertyName("CodiceArticolo")]
    public JsonElement? CodiceArticolo { get; init; }
}
