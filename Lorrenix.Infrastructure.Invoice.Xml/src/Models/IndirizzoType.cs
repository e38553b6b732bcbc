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
[XmlType("IndirizzoType", Namespace="http://ivaservizi.agenziaentrate.gov.it/docs/xsd/fatture/v1.2")]
public class IndirizzoType
{
    [XmlElement("Indirizzo", Form=XmlSchemaForm.Unqualified)]
    [Required(AllowEmptyStrings=true)]
    [RegularExpression(@"[\p{IsBasicLatin}\p{IsLatin-1Supplement}]{1,60}")]
    public string Indirizzo { get; set; }

    [XmlElement("NumeroCivico", Form=XmlSchemaForm.Unqualified)]
    [RegularExpression(@"(\p{IsBasicLatin}{1,8})")]
    public string NumeroCivico { get; set; }

    [XmlElement("CAP", Form=XmlSchemaForm.Unqualified)]
    [Required(AllowEmptyStrings=true)]
    [RegularExpression(@"[0-9][0-9][0-9][0-9][0-9]")]
    public string Cap { get; set; }

    [XmlElement("Comune", Form=XmlSchemaForm.Unqualified)]
    [Required(AllowEmptyStrings=true)]
    [RegularExpression(@"[\p{IsBasicLatin}\p{IsLatin-1Supplement}]{1,60}")]
    public string Comune { get; set; }

    [XmlElement("Provincia", Form=XmlSchemaForm.Unqualified)]
    [RegularExpression(@"[A-Z]{2}")]
    public string Provincia { get; set; }

    [XmlElement("Nazione", Form=XmlSchemaForm.Unqualified)]
    [Required(AllowEmptyStrings=true)]
    [RegularExpression(@"[A-Z]{2}")]
    public string Nazione { get; set; }
}
