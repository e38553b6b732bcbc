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
[XmlType("AnagraficaType", Namespace="http://ivaservizi.agenziaentrate.gov.it/docs/xsd/fatture/v1.2")]
public class AnagraficaType
{
    [XmlElement("Denominazione", Form=XmlSchemaForm.Unqualified)]
    [RegularExpression(@"[\p{IsBasicLatin}\p{IsLatin-1Supplement}]{1,80}")]
    public string Denominazione { get; set; }

    [XmlElement("Nome", Form=XmlSchemaForm.Unqualified)]
    [RegularExpression(@"[\p{IsBasicLatin}\p{IsLatin-1Supplement}]{1,60}")]
    public string Nome { get; set; }

    [XmlElement("Cognome", Form=XmlSchemaForm.Unqualified)]
    [RegularExpression(@"[\p{IsBasicLatin}\p{IsLatin-1Supplement}]{1,60}")]
    public string Cognome { get; set; }

    [XmlElement("Titolo", Form=XmlSchemaForm.Unqualified)]
    [RegularExpression(@"(\p{IsBasicLatin}{2,10})")]
    public string Titolo { get; set; }

    [XmlElement("CodEORI", Form=XmlSchemaForm.Unqualified)]
    [RegularExpression(@"(\p{IsBasicLatin}{13,17})")]
    public string CodEori { get; set; }
}
