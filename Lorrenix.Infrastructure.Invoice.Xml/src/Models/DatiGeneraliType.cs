using System;

namespace Lorrenix.Infrastructure.Invoice.Xml.Models;

[System.ComponentModel.DescriptionAttribute("Blocco relativo ai Dati Generali della Fattura Elettronica")]
[Serializable]
[System.CodeDom.Compiler.GeneratedCodeAttribute("XmlSchemaClassGenerator", "3.0.1270.0")]
[System.Xml.Serialization.XmlTypeAttribute("DatiGeneraliType", Namespace="http://ivaservizi.agenziaentrate.gov.it/docs/xsd/fatture/v1.2")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
public class DatiGeneraliType {
    
    [System.ComponentModel.DataAnnotations.RequiredAttribute(AllowEmptyStrings=true)]
    [System.Xml.Serialization.XmlElementAttribute("DatiGeneraliDocumento", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public DatiGeneraliDocumentoType DatiGeneraliDocumento { get; set; }
    
    [System.Xml.Serialization.XmlElementAttribute("DatiOrdineAcquisto", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public System.Collections.ObjectModel.Collection<DatiDocumentiCorrelatiType> DatiOrdineAcquisto {
        get {
            return this._datiOrdineAcquisto;
        }
        private set {
            this._datiOrdineAcquisto = value;
        }
    }
    
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool DatiOrdineAcquistoSpecified {
        get {
            return (this.DatiOrdineAcquisto.Count != 0);
        }
    }
    
    [System.Xml.Serialization.XmlElementAttribute("DatiContratto", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public System.Collections.ObjectModel.Collection<DatiDocumentiCorrelatiType> DatiContratto {
        get {
            return this._datiContratto;
        }
        private set {
            this._datiContratto = value;
        }
    }
    
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool DatiContrattoSpecified {
        get {
            return (this.DatiContratto.Count != 0);
        }
    }
    
    [System.Xml.Serialization.XmlElementAttribute("DatiConvenzione", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public System.Collections.ObjectModel.Collection<DatiDocumentiCorrelatiType> DatiConvenzione {
        get {
            return this._datiConvenzione;
        }
        private set {
            this._datiConvenzione = value;
        }
    }
    
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool DatiConvenzioneSpecified {
        get {
            return (this.DatiConvenzione.Count != 0);
        }
    }
    
    [System.Xml.Serialization.XmlElementAttribute("DatiRicezione", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public System.Collections.ObjectModel.Collection<DatiDocumentiCorrelatiType> DatiRicezione {
        get {
            return this._datiRicezione;
        }
        private set {
            this._datiRicezione = value;
        }
    }
    
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool DatiRicezioneSpecified {
        get {
            return (this.DatiRicezione.Count != 0);
        }
    }
    
    [System.Xml.Serialization.XmlElementAttribute("DatiFattureCollegate", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public System.Collections.ObjectModel.Collection<DatiDocumentiCorrelatiType> DatiFattureCollegate {
        get {
            return this._datiFattureCollegate;
        }
        private set {
            this._datiFattureCollegate = value;
        }
    }
    
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool DatiFattureCollegateSpecified {
        get {
            return (this.DatiFattureCollegate.Count != 0);
        }
    }
    
    [System.Xml.Serialization.XmlElementAttribute("DatiSAL", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public System.Collections.ObjectModel.Collection<DatiSalType> DatiSal {
        get {
            return this._datiSal;
        }
        private set {
            this._datiSal = value;
        }
    }
    
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool DatiSalSpecified {
        get {
            return (this.DatiSal.Count != 0);
        }
    }
    
    [System.Xml.Serialization.XmlElementAttribute("DatiDDT", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public System.Collections.ObjectModel.Collection<DatiDdtType> DatiDdt {
        get {
            return this._datiDdt;
        }
        private set {
            this._datiDdt = value;
        }
    }
    
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool DatiDdtSpecified {
        get {
            return (this.DatiDdt.Count != 0);
        }
    }
    
    [System.Xml.Serialization.XmlElementAttribute("DatiTrasporto", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public DatiTrasportoType DatiTrasporto { get; set; }
    
    [System.Xml.Serialization.XmlElementAttribute("FatturaPrincipale", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public FatturaPrincipaleType FatturaPrincipale { get; set; }
    
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    private System.Collections.ObjectModel.Collection<DatiDocumentiCorrelatiType> _datiOrdineAcquisto;
    
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    private System.Collections.ObjectModel.Collection<DatiDocumentiCorrelatiType> _datiContratto;
    
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    private System.Collections.ObjectModel.Collection<DatiDocumentiCorrelatiType> _datiConvenzione;
    
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    private System.Collections.ObjectModel.Collection<DatiDocumentiCorrelatiType> _datiRicezione;
    
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    private System.Collections.ObjectModel.Collection<DatiDocumentiCorrelatiType> _datiFattureCollegate;
    
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    private System.Collections.ObjectModel.Collection<DatiSalType> _datiSal;
    
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    private System.Collections.ObjectModel.Collection<DatiDdtType> _datiDdt;
    
    public DatiGeneraliType() {
        this._datiOrdineAcquisto = new System.Collections.ObjectModel.Collection<DatiDocumentiCorrelatiType>();
        this._datiContratto = new System.Collections.ObjectModel.Collection<DatiDocumentiCorrelatiType>();
        this._datiConvenzione = new System.Collections.ObjectModel.Collection<DatiDocumentiCorrelatiType>();
        this._datiRicezione = new System.Collections.ObjectModel.Collection<DatiDocumentiCorrelatiType>();
        this._datiFattureCollegate = new System.Collections.ObjectModel.Collection<DatiDocumentiCorrelatiType>();
        this._datiSal = new System.Collections.ObjectModel.Collection<DatiSalType>();
        this._datiDdt = new System.Collections.ObjectModel.Collection<DatiDdtType>();
    }
}
