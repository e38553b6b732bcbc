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
[XmlType("TerzoIntermediarioSoggettoEmittenteType", Namespace="http://ivaservizi.agenziaentrate.gov.it/docs/xsd/fatture/v1.2")]
[Description("Blocco relativo ai dati del Terzo Intermediario che emette fattura elettronica per conto del Cedente/Prestatore")]
public class TerzoIntermediarioSoggettoEmittenteType
{
    [XmlElement("DatiAnagrafici", Form=XmlSchemaForm.Unqualified)]
    [Required(AllowEmptyStrings=true)]
    public DatiAnagraficiTerzoIntermediarioType DatiAnagrafici { get; set; }
}
