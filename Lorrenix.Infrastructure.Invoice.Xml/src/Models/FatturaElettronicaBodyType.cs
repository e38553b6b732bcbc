using System;

namespace Lorrenix.Infrastructure.Invoice.Xml.Models;

[Serializable]
[System.CodeDom.Compiler.GeneratedCodeAttribute("XmlSchemaClassGenerator", "3.0.1270.0")]
[System.Xml.Serialization.XmlTypeAttribute("FatturaElettronicaBodyType", Namespace="http://ivaservizi.agenziaentrate.gov.it/docs/xsd/fatture/v1.2")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
public class FatturaElettronicaBodyType {
    
    [System.ComponentModel.DataAnnotations.RequiredAttribute(AllowEmptyStrings=true)]
    [System.Xml.Serialization.XmlElementAttribute("DatiGenerali", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public DatiGeneraliType DatiGenerali { get; set; }
    
    [System.ComponentModel.DataAnnotations.RequiredAttribute(AllowEmptyStrings=true)]
    [System.Xml.Serialization.XmlElementAttribute("DatiBeniServizi", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public DatiBeniServiziType DatiBeniServizi { get; set; }
    
    [System.Xml.Serialization.XmlElementAttribute("DatiVeicoli", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public DatiVeicoliType DatiVeicoli { get; set; }
    
    [System.Xml.Serialization.XmlElementAttribute("DatiPagamento", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public System.Collections.ObjectModel.Collection<DatiPagamentoType> DatiPagamento {
        get {
            return this._datiPagamento;
        }
        private set {
            this._datiPagamento = value;
        }
    }
    
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool DatiPagamentoSpecified {
        get {
            return (this.DatiPagamento.Count != 0);
        }
    }
    
    [System.Xml.Serialization.XmlElementAttribute("Allegati", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public System.Collections.ObjectModel.Collection<AllegatiType> Allegati {
        get {
            return this._allegati;
        }
        private set {
            this._allegati = value;
        }
    }
    
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool AllegatiSpecified {
        get {
            return (this.Allegati.Count != 0);
        }
    }
    
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    private System.Collections.ObjectModel.Collection<DatiPagamentoType> _datiPagamento;
    
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    private System.Collections.ObjectModel.Collection<AllegatiType> _allegati;
    
    public FatturaElettronicaBodyType() {
        this._datiPagamento = new System.Collections.ObjectModel.Collection<DatiPagamentoType>();
        this._allegati = new System.Collections.ObjectModel.Collection<AllegatiType>();
    }
}
