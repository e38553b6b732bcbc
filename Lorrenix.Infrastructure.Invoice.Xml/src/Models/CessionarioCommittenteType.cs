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
[XmlType("CessionarioCommittenteType", Namespace="http://ivaservizi.agenziaentrate.gov.it/docs/xsd/fatture/v1.2")]
[Description("Blocco relativo ai dati del Cessionario / Committente")]
public class CessionarioCommittenteType
{
    [XmlElement("DatiAnagrafici", Form=XmlSchemaForm.Unqualified)]
    [Required(AllowEmptyStrings=true)]
    public DatiAnagraficiCessionarioType DatiAnagrafici { get; set; }

    [XmlElement("Sede", Form=XmlSchemaForm.Unqualified)]
    [Required(AllowEmptyStrings=true)]
    public IndirizzoType Sede { get; set; }

    [XmlElement("StabileOrganizzazione", Form=XmlSchemaForm.Unqualified)]
    public IndirizzoType StabileOrganizzazione { get; set; }
}
