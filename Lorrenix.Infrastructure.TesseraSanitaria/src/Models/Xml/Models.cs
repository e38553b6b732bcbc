/*
 * Data classes that XmlSerializer turns into one document with root element precompilata, holding
 * one owner block and a sequence of expense documents, each with its own sequence of expense
 * items. Every value is already a string or int in its final text form: TesseraSanitariaXmlBuilder
 * formats the dates, amounts and enum names and encrypts the tax codes before filling these
 * objects. Properties left null are omitted from the output, so optional elements appear only when
 * the builder sets them.
 */
using System.Xml.Serialization;

namespace Lorrenix.Infrastructure.TesseraSanitaria.Models.Xml;

// -------------------------------------------------------------
// Modelli XML per il tracciato della precompilata del Sistema TS.
// Le annotazioni `[XmlElement]` riportano i nomi degli elementi
// dello schema.
// -------------------------------------------------------------

[XmlRoot("precompilata")]
public sealed class PrecompilataXml
{
    [XmlElement("opzionale1")]
    public string? Opzionale1 { get; set; }
    [XmlElement("opzionale2")]
    public string? Opzionale2 { get; set; }
    [XmlElement("opzionale3")]
    public string? Opzionale3 { get; set; }

    [XmlElement("proprietario")]
    public required ProprietarioXml Proprietario { get; set; }

    /// <summary>
    /// Because this uses XmlElement rather than XmlArray, each list item is written as its own
    /// documentoSpesa element directly under the root, with no wrapper element; an empty list
    /// writes none.
    /// </summary>
    [XmlElement("documentoSpesa")]
    public required List<DocumentoSpesaXml> DocumentiSpesa { get; set; }
}

public sealed class ProprietarioXml
{
    [XmlElement("codiceRegione")]
    public string? CodiceRegione { get; set; }

    [XmlElement("codiceAsl")]
    public string? CodiceAsl { get; set; }

    [XmlElement("codiceSSA")]
    public string? CodiceSSA { get; set; }

    /// <summary>
    /// Holds the Base64 ciphertext from SanitelCifraturaService, not the plain tax code; null
    /// leaves the element out.
    /// </summary>
    [XmlElement("cfProprietario")]
    public string? CfProprietario { get; set; } // Base64(RSA(SanitelCF.cer))
}

public sealed class DocumentoSpesaXml
{
    [XmlElement("idSpesa")]
    public required IdDocumentoFiscaleXml IdSpesa { get; set; }

    [XmlElement("idRimborso")]
    public IdDocumentoFiscaleXml? IdRimborso { get; set; }

    [XmlElement("dataPagamento")]
    public required string DataPagamento { get; set; } // YYYY-MM-DD

    /// <summary>
    /// The builder maps false to null, so the element is either "1" or absent, never "0".
    /// </summary>
    [XmlElement("flagPagamentoAnticipato")]
    public string? FlagPagamentoAnticipato { get; set; } // "1" oppure null

    [XmlElement("flagOperazione")]
    public required string FlagOperazione { get; set; }

    [XmlElement("cfCittadino")]
    public string? CfCittadino { get; set; } // Base64(RSA(SanitelCF.cer))

    [XmlElement("pagamentoTracciato")]
    public string? PagamentoTracciato { get; set; }

    [XmlElement("tipoDocumento")]
    public string? TipoDocumento { get; set; } // TipoDocumentoFiscale.ToString()

    /// <summary>
    /// Unlike the other flag, this one is always written, as "1" or "0".
    /// </summary>
    [XmlElement("flagOpposizione")]
    public string? FlagOpposizione { get; set; } // "1" oppure "0"

    /// <summary>
    /// Written as repeated voceSpesa elements inside the documentoSpesa, with no wrapper element.
    /// </summary>
    [XmlElement("voceSpesa")]
    public required List<VoceSpesaXml> VociSpesa { get; set; }
}

public sealed class IdDocumentoFiscaleXml
{
    [XmlElement("pIva")]
    public required string PIva { get; set; }

    [XmlElement("dataEmissione")]
    public required string DataEmissione { get; set; } // YYYY-MM-DD

    [XmlElement("numDocumentoFiscale")]
    public required NumDocumentoFiscaleXml NumDocumentoFiscale { get; set; }
}

public sealed class NumDocumentoFiscaleXml
{
    /// <summary>
    /// A value type, so it is always serialized; an unset value appears as 0.
    /// </summary>
    [XmlElement("dispositivo")]
    public int Dispositivo { get; set; }

    [XmlElement("numDocumento")]
    public required string NumDocumento { get; set; }
}

public sealed class VoceSpesaXml
{
    // TipoSpesaSanitaria.ToString().
    [XmlElement("tipoSpesa")]
    public required string TipoSpesa { get; set; }

    [XmlElement("flagTipoSpesa")]
    public string? FlagTipoSpesa { get; set; }

    /// <summary>
    /// For example, an amount of 12.5 becomes "12.50", with a dot as the decimal separator and no
    /// grouping.
    /// </summary>
    [XmlElement("importo")]
    public required string Importo { get; set; } // formattato "F2" invariant

    [XmlElement("aliquotaIVA")]
    public string? AliquotaIva { get; set; }

    [XmlElement("naturaIVA")]
    public string? NaturaIva { get; set; }
}
