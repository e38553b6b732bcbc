namespace Lorrenix.Infrastructure.Invoice.Xml.Models;

using System;
using System.Xml.Serialization;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel;
using System.Xml.Schema;
using System.Diagnostics;
using System.Collections.ObjectModel;


[System.SerializableAttribute()]
[System.ComponentModel.DescriptionAttribute("Blocco relativo ai dati di Beni Servizi della Fattura Elettronica")]
[System.CodeDom.Compiler.GeneratedCodeAttribute("XmlSchemaClassGenerator", "3.0.1270.0")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute("DatiBeniServiziType", Namespace="http://ivaservizi.agenziaentrate.gov.it/docs/xsd/fatture/v1.2")]
public class DatiBeniServiziType
{

    [System.Xml.Serialization.XmlIgnoreAttribute()]
    private System.Collections.ObjectModel.Collection<DettaglioLineeType> _dettaglioLinee;

    [System.Xml.Serialization.XmlIgnoreAttribute()]
    private System.Collections.ObjectModel.Collection<DatiRiepilogoType> _datiRiepilogo;

    [System.Xml.Serialization.XmlElementAttribute("DettaglioLinee", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    [System.ComponentModel.DataAnnotations.RequiredAttribute(AllowEmptyStrings=true)]
    public System.Collections.ObjectModel.Collection<DettaglioLineeType> DettaglioLinee
    {
        get
        {
            return this._dettaglioLinee;
        }
        private set
        {
            this._dettaglioLinee = value;
        }
    }

    public DatiBeniServiziType()
    {
        this._dettaglioLinee = new System.Collections.ObjectModel.Collection<DettaglioLineeType>();
        this._datiRiepilogo = new System.Collections.ObjectModel.Collection<DatiRiepilogoType>();
    }

    [System.Xml.Serialization.XmlElementAttribute("DatiRiepilogo", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    [System.ComponentModel.DataAnnotations.RequiredAttribute(AllowEmptyStrings=true)]
    public System.Collections.ObjectModel.Collection<DatiRiepilogoType> DatiRiepilogo
    {
        get
        {
            return this._datiRiepilogo;
        }
        private set
        {
            this._datiRiepilogo = value;
        }
    }
}
