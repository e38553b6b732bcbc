namespace Lorrenix.Infrastructure.Invoice.Xml.Models;

using System;
using System.Xml.Serialization;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel;
using System.Xml.Schema;
using System.Diagnostics;
using System.Collections.ObjectModel;


[System.SerializableAttribute()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("XmlSchemaClassGenerator", "3.0.1270.0")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute("DatiDDTType", Namespace="http://ivaservizi.agenziaentrate.gov.it/docs/xsd/fatture/v1.2")]
public class DatiDdtType
{

    [System.Xml.Serialization.XmlIgnoreAttribute()]
    private System.Collections.ObjectModel.Collection<ushort> _riferimentoNumeroLinea;

    [System.Xml.Serialization.XmlElementAttribute("NumeroDDT", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    [System.ComponentModel.DataAnnotations.RequiredAttribute(AllowEmptyStrings=true)]
    [System.ComponentModel.DataAnnotations.RegularExpressionAttribute(@"(\p{IsBasicLatin}{1,20})")]
    public string NumeroDdt { get; set; }

    [System.Xml.Serialization.XmlElementAttribute("DataDDT", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, DataType="date")]
    [System.ComponentModel.DataAnnotations.RequiredAttribute(AllowEmptyStrings=true)]
    public System.DateTime DataDdt { get; set; }

    [System.Xml.Serialization.XmlElementAttribute("RiferimentoNumeroLinea", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public System.Collections.ObjectModel.Collection<ushort> RiferimentoNumeroLinea
    {
        get
        {
            return this._riferimentoNumeroLinea;
        }
        private set
        {
            this._riferimentoNumeroLinea = value;
        }
    }

    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool RiferimentoNumeroLineaSpecified
    {

        get
        {
            return (RiferimentoNumeroLinea.Count != 0);
        }
    }

    public DatiDdtType()
    {
        this._riferimentoNumeroLinea = new System.Collections.ObjectModel.Collection<ushort>();
    }
}
