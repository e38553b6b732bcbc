using System;

namespace Lorrenix.Infrastructure.Invoice.Xml.Models;

[Serializable]
[System.CodeDom.Compiler.GeneratedCodeAttribute("XmlSchemaClassGenerator", "3.0.1270.0")]
[System.Xml.Serialization.XmlTypeAttribute("DatiGeneraliDocumentoType", Namespace="http://ivaservizi.agenziaentrate.gov.it/docs/xsd/fatture/v1.2")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
public class DatiGeneraliDocumentoType {
    
    [System.ComponentModel.DataAnnotations.RequiredAttribute(AllowEmptyStrings=true)]
    [System.Xml.Serialization.XmlElementAttribute("TipoDocumento", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public TipoDocumentoType TipoDocumento { get; set; }
    
    [System.ComponentModel.DataAnnotations.RequiredAttribute(AllowEmptyStrings=true)]
    [System.ComponentModel.DataAnnotations.RegularExpressionAttribute("[A-Z]{3}")]
    [System.Xml.Serialization.XmlElementAttribute("Divisa", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public string Divisa { get; set; }
    
    [System.ComponentModel.DataAnnotations.RequiredAttribute(AllowEmptyStrings=true)]
    [System.Xml.Serialization.XmlElementAttribute("Data", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, DataType="date")]
    public System.DateTime Data { get; set; }
    
    [System.ComponentModel.DataAnnotations.RequiredAttribute(AllowEmptyStrings=true)]
    [System.ComponentModel.DataAnnotations.RegularExpressionAttribute("(\\p{IsBasicLatin}{1,20})")]
    [System.Xml.Serialization.XmlElementAttribute("Numero", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public string Numero { get; set; }
    
    [System.Xml.Serialization.XmlElementAttribute("DatiRitenuta", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public System.Collections.ObjectModel.Collection<DatiRitenutaType> DatiRitenuta {
        get {
            return this._datiRitenuta;
        }
        private set {
            this._datiRitenuta = value;
        }
    }
    
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool DatiRitenutaSpecified {
        get {
            return (this.DatiRitenuta.Count != 0);
        }
    }
    
    [System.Xml.Serialization.XmlElementAttribute("DatiBollo", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public DatiBolloType DatiBollo { get; set; }
    
    [System.Xml.Serialization.XmlElementAttribute("DatiCassaPrevidenziale", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public System.Collections.ObjectModel.Collection<DatiCassaPrevidenzialeType> DatiCassaPrevidenziale {
        get {
            return this._datiCassaPrevidenziale;
        }
        private set {
            this._datiCassaPrevidenziale = value;
        }
    }
    
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool DatiCassaPrevidenzialeSpecified {
        get {
            return (this.DatiCassaPrevidenziale.Count != 0);
        }
    }
    
    [System.Xml.Serialization.XmlElementAttribute("ScontoMaggiorazione", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public System.Collections.ObjectModel.Collection<ScontoMaggiorazioneType> ScontoMaggiorazione {
        get {
            return this._scontoMaggiorazione;
        }
        private set {
            this._scontoMaggiorazione = value;
        }
    }
    
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool ScontoMaggiorazioneSpecified {
        get {
            return (this.ScontoMaggiorazione.Count != 0);
        }
    }
    
    [System.ComponentModel.DataAnnotations.RegularExpressionAttribute("[\\-]?[0-9]{1,11}\\.[0-9]{2}")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    [System.Xml.Serialization.XmlElementAttribute("ImportoTotaleDocumento", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public decimal ImportoTotaleDocumentoValue { get; set; }
    
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    public bool ImportoTotaleDocumentoValueSpecified { get; set; }
    
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public decimal? ImportoTotaleDocumento {
        get {
            if ((this.ImportoTotaleDocumentoValueSpecified == true)) {
                return this.ImportoTotaleDocumentoValue;
            }
            else {
                return null;
            }
        }
        set {
            this.ImportoTotaleDocumentoValue = value.GetValueOrDefault();
            this.ImportoTotaleDocumentoValueSpecified = value.HasValue;
        }
    }
    
    [System.ComponentModel.DataAnnotations.RegularExpressionAttribute("[\\-]?[0-9]{1,11}\\.[0-9]{2}")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    [System.Xml.Serialization.XmlElementAttribute("Arrotondamento", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public decimal ArrotondamentoValue { get; set; }
    
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    public bool ArrotondamentoValueSpecified { get; set; }
    
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public decimal? Arrotondamento {
        get {
            if ((this.ArrotondamentoValueSpecified == true)) {
                return this.ArrotondamentoValue;
            }
            else {
                return null;
            }
        }
        set {
            this.ArrotondamentoValue = value.GetValueOrDefault();
            this.ArrotondamentoValueSpecified = value.HasValue;
        }
    }
    
    [System.Xml.Serialization.XmlElementAttribute("Causale", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public System.Collections.ObjectModel.Collection<string> Causale {
        get {
            return this._causale;
        }
        private set {
            this._causale = value;
        }
    }
    
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool CausaleSpecified {
        get {
            return (this.Causale.Count != 0);
        }
    }
    
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    [System.Xml.Serialization.XmlElementAttribute("Art73", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public Art73Type Art73Value { get; set; }
    
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    public bool Art73ValueSpecified { get; set; }
    
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public Art73Type? Art73 {
        get {
            if ((this.Art73ValueSpecified == true)) {
                return this.Art73Value;
            }
            else {
                return null;
            }
        }
        set {
            this.Art73Value = value.GetValueOrDefault();
            this.Art73ValueSpecified = value.HasValue;
        }
    }
    
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    private System.Collections.ObjectModel.Collection<DatiRitenutaType> _datiRitenuta;
    
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    private System.Collections.ObjectModel.Collection<DatiCassaPrevidenzialeType> _datiCassaPrevidenziale;
    
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    private System.Collections.ObjectModel.Collection<ScontoMaggiorazioneType> _scontoMaggiorazione;
    
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    private System.Collections.ObjectModel.Collection<string> _causale;
    
    public DatiGeneraliDocumentoType() {
        this._datiRitenuta = new System.Collections.ObjectModel.Collection<DatiRitenutaType>();
        this._datiCassaPrevidenziale = new System.Collections.ObjectModel.Collection<DatiCassaPrevidenzialeType>();
        this._scontoMaggiorazione = new System.Collections.ObjectModel.Collection<ScontoMaggiorazioneType>();
        this._causale = new System.Collections.ObjectModel.Collection<string>();
    }
}
