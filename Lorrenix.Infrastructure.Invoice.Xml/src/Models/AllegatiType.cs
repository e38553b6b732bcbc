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
[XmlType("AllegatiType", Namespace="http://ivaservizi.agenziaentrate.gov.it/docs/xsd/fatture/v1.2")]
[Description("Blocco relativo ai dati di eventuali allegati")]
public class AllegatiType
{
    [XmlElement("NomeAttachment", Form=XmlSchemaForm.Unqualified)]
    [Required(AllowEmptyStrings=true)]
    [RegularExpression(@"[\p{IsBasicLatin}\p{IsLatin-1Supplement}]{1,60}")]
    public string NomeAttachment { get; set; }

    [XmlElement("AlgoritmoCompressione", Form=XmlSchemaForm.Unqualified)]
    [RegularExpression(@"(\p{IsBasicLatin}{1,10})")]
    public string AlgoritmoCompressione { get; set; }

    [XmlElement("FormatoAttachment", Form=XmlSchemaForm.Unqualified)]
    [RegularExpression(@"(\p{IsBasicLatin}{1,10})")]
    public string FormatoAttachment { get; set; }

    [XmlElement("DescrizioneAttachment", Form=XmlSchemaForm.Unqualified)]
    [RegularExpression(@"[\p{IsBasicLatin}\p{IsLatin-1Supplement}]{1,100}")]
    public string DescrizioneAttachment { get; set; }

    [XmlElement("Attachment", Form=XmlSchemaForm.Unqualified, DataType="base64Binary")]
    [Required(AllowEmptyStrings=true)]
    public byte[] Attachment { get; set; }
}
