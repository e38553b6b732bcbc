namespace Lorrenix.Infrastructure.Invoice.Xml.Models;

using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel;
using System.Xml.Schema;
using System.Diagnostics;
using System.Collections.ObjectModel;


[System.SerializableAttribute()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("XmlSchemaClassGenerator", "3.0.1270.0")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute("DatiDocumentiCorrelatiType", Namespace="http://ivaservizi.agenziaentrate.gov.it/docs/xsd/fatture/v1.2")]
public class DatiDocumentiCorrelatiType
{

    [System.Xml.Serialization.XmlIgnoreAttribute()]
    private System.Collections.ObjectModel.Collection<ushort> _riferimentoNumeroLinea;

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

    public DatiDocumentiCorrelatiType()
    {
        this._riferimentoNumeroLinea = new System.Collections.ObjectModel.Collection<ushort>();
    }

    [System.Xml.Serialization.XmlElementAttribute("IdDocumento", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    [System.ComponentModel.DataAnnotations.RequiredAttribute(AllowEmptyStrings=true)]
    [System.ComponentModel.DataAnnotations.RegularExpressionAttribute(@"(\p{IsBasicLatin}{1,20})")]
    public string IdDocumento { get; set; }

    [System.Xml.Serialization.XmlElementAttribute("Data", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, DataType="date")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    public System.DateTime DataValue { get; set; }

    [System.Xml.Serialization.XmlIgnoreAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    public bool DataValueSpecified { get; set; }

    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public System.Nullable<System.DateTime> Data
    {
        get
        {
            if ((this.DataValueSpecified == true))
            {
                return this.DataValue;
            }
            else
            {
                return new System.Nullable<System.DateTime>();
            }
        }
        set
        {
            this.DataValue = value.GetValueOrDefault();
            this.DataValueSpecified = value.HasValue;
        }
    }

    [System.Xml.Serialization.XmlElementAttribute("NumItem", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    [System.ComponentModel.DataAnnotations.RegularExpressionAttribute(@"(\p{IsBasicLatin}{1,20})")]
    public string NumItem { get; set; }

    [System.Xml.Serialization.XmlElementAttribute("CodiceCommessaConvenzione", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    [System.ComponentModel.DataAnnotations.RegularExpressionAttribute(@"[\p{IsBasicLatin}\p{IsLatin-1Supplement}]{1,100}")]
    public string CodiceCommessaConvenzione { get; set; }

    [System.Xml.Serialization.XmlElementAttribute("CodiceCUP", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    [System.ComponentModel.DataAnnotations.RegularExpressionAttribute(@"(\p{IsBasicLatin}{1,15})")]
    public string CodiceCup { get; set; }

    [System.Xml.Serialization.XmlElementAttribute("CodiceCIG", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    [System.ComponentModel.DataAnnotations.RegularExpressionAttribute(@"(\p{IsBasicLatin}{1,15})")]
    public string CodiceCig { get; set; }
}
