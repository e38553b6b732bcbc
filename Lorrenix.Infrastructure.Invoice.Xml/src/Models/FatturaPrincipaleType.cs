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
[XmlType("FatturaPrincipaleType", Namespace="http://ivaservizi.agenziaentrate.gov.it/docs/xsd/fatture/v1.2")]
public class FatturaPrincipaleType
{
    [XmlElement("NumeroFatturaPrincipale", Form=XmlSchemaForm.Unqualified)]
    [Required(AllowEmptyStrings=true)]
    [RegularExpression(@"(\p{IsBasicLatin}{1,20})")]
    public string NumeroFatturaPrincipale { get; set; }

    [XmlElement("DataFatturaPrincipale", Form=XmlSchemaForm.Unqualified, DataType="date")]
    [Required(AllowEmptyStrings=true)]
    public DateTime DataFatturaPrincipale { get; set; }
}
