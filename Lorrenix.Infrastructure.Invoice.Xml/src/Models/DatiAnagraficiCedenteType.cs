namespace Lorrenix.Infrastructure.Invoice.Xml.Models;

using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics;
using System.Xml.Schema;
using System.Xml.Serialization;

[Serializable]
[GeneratedCode("XmlSchemaClassGenerator", "3.0.1270.0")]
[DebuggerStepThrough]
[DesignerCategory("code")]
[XmlType("DatiAnagraficiCedenteType", Namespace="http://ivaservizi.agenziaentrate.gov.it/docs/xsd/fatture/v1.2")]
public class DatiAnagraficiCedenteType
{
    [XmlElement("IdFiscaleIVA", Form=XmlSchemaForm.Unqualified)]
    [Required(AllowEmptyStrings=true)]
    public IdFiscaleType IdFiscaleIva { get; set; }

    [XmlElement("CodiceFiscale", Form=XmlSchemaForm.Unqualified)]
    [RegularExpression(@"[A-Z0-9]{11,16}")]
    public string CodiceFiscale { get; set; }

    [XmlElement("Anagrafica", Form=XmlSchemaForm.Unqualified)]
    [Required(AllowEmptyStrings=true)]
    public AnagraficaType Anagrafica { get; set; }

    [XmlElement("AlboProfessionale", Form=XmlSchemaForm.Unqualified)]
    [RegularExpression(@"[\p{IsBasicLatin}\p{IsLatin-1Supplement}]{1,60}")]
    public string AlboProfessionale { get; set; }

    [XmlElement("ProvinciaAlbo", Form=XmlSchemaForm.Unqualified)]
    [RegularExpression(@"[A-Z]{2}")]
    public string ProvinciaAlbo { get; set; }

    [XmlElement("NumeroIscrizioneAlbo", Form=XmlSchemaForm.Unqualified)]
    [RegularExpression(@"(\p{IsBasicLatin}{1,60})")]
    public string NumeroIscrizioneAlbo { get; set; }

    [XmlElement("DataIscrizioneAlbo", Form=XmlSchemaForm.Unqualified, DataType="date")]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public DateTime DataIscrizioneAlboValue { get; set; }

    [XmlIgnore]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool DataIscrizioneAlboValueSpecified { get; set; }

    [XmlIgnore]
    public DateTime? DataIscrizioneAlbo
    {
        get { return DataIscrizioneAlboValueSpecified ? DataIscrizioneAlboValue : null; }
        set
        {
            DataIscrizioneAlboValue = value.GetValueOrDefault();
            DataIscrizioneAlboValueSpecified = value.HasValue;
        }
    }

    [XmlElement("RegimeFiscale", Form=XmlSchemaForm.Unqualified)]
    [Required(AllowEmptyStrings=true)]
    public RegimeFiscaleType RegimeFiscale { get; set; }
}
