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
[XmlType("DatiTrasmissioneType", Namespace="http://ivaservizi.agenziaentrate.gov.it/docs/xsd/fatture/v1.2")]
[Description("Blocco relativo ai dati di trasmissione della Fattura Elettronica")]
public class DatiTrasmissioneType
{
    [XmlElement("IdTrasmittente", Form=XmlSchemaForm.Unqualified)]
    [Required(AllowEmptyStrings=true)]
    public IdFiscaleType IdTrasmittente { get; set; }

    [XmlElement("ProgressivoInvio", Form=XmlSchemaForm.Unqualified)]
    [Required(AllowEmptyStrings=true)]
    [RegularExpression(@"(\p{IsBasicLatin}{1,10})")]
    public string ProgressivoInvio { get; set; }

    [XmlElement("FormatoTrasmissione", Form=XmlSchemaForm.Unqualified)]
    [Required(AllowEmptyStrings=true)]
    public FormatoTrasmissioneType FormatoTrasmissione { get; set; }

    [XmlElement("CodiceDestinatario", Form=XmlSchemaForm.Unqualified)]
    [Required(AllowEmptyStrings=true)]
    [RegularExpression(@"[A-Z0-9]{6,7}")]
    public string CodiceDestinatario { get; set; }

    [XmlElement("PECDestinatario", Form=XmlSchemaForm.Unqualified)]
    [RegularExpression(@".+@.+[.]+.+")]
    public string PecDestinatario { get; set; }
}
