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
[System.Xml.Serialization.XmlTypeAttribute("DatiSALType", Namespace="http://ivaservizi.agenziaentrate.gov.it/docs/xsd/fatture/v1.2")]
public class DatiSalType
{

    [System.Xml.Serialization.XmlElementAttribute("RiferimentoFase", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    [System.ComponentModel.DataAnnotations.RequiredAttribute(AllowEmptyStrings=true)]
    [System.ComponentModel.DataAnnotations.RangeAttribute(typeof(ushort), "1", "999")]
    public ushort RiferimentoFase { get; set; }
}
