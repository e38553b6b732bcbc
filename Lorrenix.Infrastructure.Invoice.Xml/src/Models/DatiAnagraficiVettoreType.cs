namespace Lorrenix.Infrastructure.Invoice.Xml.Models;

using System;
using System.Xml.Serialization;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel;
using System.Xml.Schema;
using System.Diagnostics;


[System.SerializableAttribute()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("XmlSchemaClassGenerator", "3.0.1270.0")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute("DatiAnagraficiVettoreType", Namespace="http://ivaservizi.agenziaentrate.gov.it/docs/xsd/fatture/v1.2")]
public class DatiAnagraficiVettoreType
{

    [System.Xml.Serialization.XmlElementAttribute("IdFiscaleIVA", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    [System.ComponentModel.DataAnnotations.RequiredAttribute(AllowEmptyStrings=true)]
    public IdFiscaleType IdFiscaleIva { get; set; }

    [System.Xml.Serialization.XmlElementAttribute("CodiceFiscale", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    [System.ComponentModel.DataAnnotations.RegularExpressionAttribute(@"[A-Z0-9]{11,16}")]
    public string CodiceFiscale { get; set; }

    [System.Xml.Serialization.XmlElementAttribute("Anagrafica", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    [System.ComponentModel.DataAnnotations.RequiredAttribute(AllowEmptyStrings=true)]
    public AnagraficaType Anagrafica { get; set; }

    [System.Xml.Serialization.XmlElementAttribute("NumeroLicenzaGuida", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    [System.ComponentModel.DataAnnotations.RegularExpressionAttribute(@"(\p{IsBasicLatin}{1,20})")]
    public string NumeroLicenzaGuida { get; set; }
}
