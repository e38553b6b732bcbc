namespace Lorrenix.Infrastructure.Invoice.Xml.Models;

using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel;
using System.Xml.Schema;
using System.Diagnostics;


[System.SerializableAttribute()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("XmlSchemaClassGenerator", "3.0.1270.0")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute("DatiTrasportoType", Namespace="http://ivaservizi.agenziaentrate.gov.it/docs/xsd/fatture/v1.2")]
public class DatiTrasportoType
{

    [System.Xml.Serialization.XmlElementAttribute("DatiAnagraficiVettore", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public DatiAnagraficiVettoreType DatiAnagraficiVettore { get; set; }

    [System.Xml.Serialization.XmlElementAttribute("MezzoTrasporto", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    [System.ComponentModel.DataAnnotations.RegularExpressionAttribute(@"[\p{IsBasicLatin}\p{IsLatin-1Supplement}]{1,80}")]
    public string MezzoTrasporto { get; set; }

    [System.Xml.Serialization.XmlElementAttribute("CausaleTrasporto", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    [System.ComponentModel.DataAnnotations.RegularExpressionAttribute(@"[\p{IsBasicLatin}\p{IsLatin-1Supplement}]{1,100}")]
    public string CausaleTrasporto { get; set; }

    [System.Xml.Serialization.XmlElementAttribute("NumeroColli", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    [System.ComponentModel.DataAnnotations.RangeAttribute(typeof(ushort), "1", "9999")]
    public ushort NumeroColliValue { get; set; }

    [System.Xml.Serialization.XmlIgnoreAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    public bool NumeroColliValueSpecified { get; set; }

    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public System.Nullable<ushort> NumeroColli
    {
        get
        {
            if ((this.NumeroColliValueSpecified == true))
            {
                return this.NumeroColliValue;
            }
            else
            {
                return new System.Nullable<ushort>();
            }
        }
        set
        {
            this.NumeroColliValue = value.GetValueOrDefault();
            this.NumeroColliValueSpecified = value.HasValue;
        }
    }

    [System.Xml.Serialization.XmlElementAttribute("Descrizione", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    [System.ComponentModel.DataAnnotations.RegularExpressionAttribute(@"[\p{IsBasicLatin}\p{IsLatin-1Supplement}]{1,100}")]
    public string Descrizione { get; set; }

    [System.Xml.Serialization.XmlElementAttribute("UnitaMisuraPeso", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    [System.ComponentModel.DataAnnotations.RegularExpressionAttribute(@"(\p{IsBasicLatin}{1,10})")]
    public string UnitaMisuraPeso { get; set; }

    [System.Xml.Serialization.XmlElementAttribute("PesoLordo", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    [System.ComponentModel.DataAnnotations.RegularExpressionAttribute(@"[0-9]{1,4}\.[0-9]{1,2}")]
    public decimal PesoLordoValue { get; set; }

    [System.Xml.Serialization.XmlIgnoreAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    public bool PesoLordoValueSpecified { get; set; }

    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public System.Nullable<decimal> PesoLordo
    {
        get
        {
            if ((this.PesoLordoValueSpecified == true))
            {
                return this.PesoLordoValue;
            }
            else
            {
                return new System.Nullable<decimal>();
            }
        }
        set
        {
            this.PesoLordoValue = value.GetValueOrDefault();
            this.PesoLordoValueSpecified = value.HasValue;
        }
    }

    [System.Xml.Serialization.XmlElementAttribute("PesoNetto", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    [System.ComponentModel.DataAnnotations.RegularExpressionAttribute(@"[0-9]{1,4}\.[0-9]{1,2}")]
    public decimal PesoNettoValue { get; set; }

    [System.Xml.Serialization.XmlIgnoreAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    public bool PesoNettoValueSpecified { get; set; }

    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public System.Nullable<decimal> PesoNetto
    {
        get
        {
            if ((this.PesoNettoValueSpecified == true))
            {
                return this.PesoNettoValue;
            }
            else
            {
                return new System.Nullable<decimal>();
            }
        }
        set
        {
            this.PesoNettoValue = value.GetValueOrDefault();
            this.PesoNettoValueSpecified = value.HasValue;
        }
    }

    [System.Xml.Serialization.XmlElementAttribute("DataOraRitiro", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, DataType="dateTime")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    public System.DateTime DataOraRitiroValue { get; set; }

    [System.Xml.Serialization.XmlIgnoreAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    public bool DataOraRitiroValueSpecified { get; set; }

    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public System.Nullable<System.DateTime> DataOraRitiro
    {
        get
        {
            if ((this.DataOraRitiroValueSpecified == true))
            {
                return this.DataOraRitiroValue;
            }
            else
            {
                return new System.Nullable<System.DateTime>();
            }
        }
        set
        {
            this.DataOraRitiroValue = value.GetValueOrDefault();
            this.DataOraRitiroValueSpecified = value.HasValue;
        }
    }

    [System.Xml.Serialization.XmlElementAttribute("DataInizioTrasporto", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, DataType="date")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    public System.DateTime DataInizioTrasportoValue { get; set; }

    [System.Xml.Serialization.XmlIgnoreAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    public bool DataInizioTrasportoValueSpecified { get; set; }

    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public System.Nullable<System.DateTime> DataInizioTrasporto
    {
        get
        {
            if ((this.DataInizioTrasportoValueSpecified == true))
            {
                return this.DataInizioTrasportoValue;
            }
            else
            {
                return new System.Nullable<System.DateTime>();
            }
        }
        set
        {
            this.DataInizioTrasportoValue = value.GetValueOrDefault();
            this.DataInizioTrasportoValueSpecified = value.HasValue;
        }
    }

    [System.Xml.Serialization.XmlElementAttribute("TipoResa", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    [System.ComponentModel.DataAnnotations.RegularExpressionAttribute(@"[A-Z]{3}")]
    public string TipoResa { get; set; }

    [System.Xml.Serialization.XmlElementAttribute("IndirizzoResa", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public IndirizzoType IndirizzoResa { get; set; }

    [System.Xml.Serialization.XmlElementAttribute("DataOraConsegna", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, DataType="dateTime")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    public System.DateTime DataOraConsegnaValue { get; set; }

    [System.Xml.Serialization.XmlIgnoreAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    public bool DataOraConsegnaValueSpecified { get; set; }

    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public System.Nullable<System.DateTime> DataOraConsegna
    {
        get
        {
            if ((this.DataOraConsegnaValueSpecified == true))
            {
                return this.DataOraConsegnaValue;
            }
            else
            {
                return new System.Nullable<System.DateTime>();
            }
        }
        set
        {
            this.DataOraConsegnaValue = value.GetValueOrDefault();
            this.DataOraConsegnaValueSpecified = value.HasValue;
        }
    }
}
