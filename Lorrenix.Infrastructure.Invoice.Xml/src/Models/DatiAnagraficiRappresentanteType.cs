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
[XmlType("DatiAnagraficiRappresentanteType", Namespace="http://ivaservizi.agenziaentrate.gov.it/docs/xsd/fatture/v1.2")]
public class DatiAnagraficiRappresentanteType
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
}
