using System;

namespace Lorrenix.Infrastructure.Invoice.Xml.Models;

[Serializable]
[System.CodeDom.Compiler.GeneratedCodeAttribute("XmlSchemaClassGenerator", "3.0.1270.0")]
[System.Xml.Serialization.XmlTypeAttribute("DatiCassaPrevidenzialeType", Namespace="http://ivaservizi.agenziaentrate.gov.it/docs/xsd/fatture/v1.2")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
public class DatiCassaPrevidenzialeType {
    
    [System.ComponentModel.DataAnnotations.RequiredAttribute(AllowEmptyStrings=true)]
    [System.Xml.Serialization.XmlElementAttribute("TipoCassa", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public TipoCassaType TipoCassa { get; set; }
    
    [System.ComponentModel.DataAnnotations.RequiredAttribute(AllowEmptyStrings=true)]
    [System.ComponentModel.DataAnnotations.RegularExpressionAttribute("[0-9]{1,3}\\.[0-9]{2}")]
    [System.Xml.Serialization.XmlElementAttribute("AlCassa", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public decimal AlCassa { get; set; }
    
    [System.ComponentModel.DataAnnotations.RequiredAttribute(AllowEmptyStrings=true)]
    [System.ComponentModel.DataAnnotations.RegularExpressionAttribute("[\\-]?[0-9]{1,11}\\.[0-9]{2}")]
    [System.Xml.Serialization.XmlElementAttribute("ImportoContributoCassa", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public decimal ImportoContributoCassa { get; set; }
    
    [System.ComponentModel.DataAnnotations.RegularExpressionAttribute("[\\-]?[0-9]{1,11}\\.[0-9]{2}")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    [System.Xml.Serialization.XmlElementAttribute("ImponibileCassa", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public decimal ImponibileCassaValue { get; set; }
    
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    public bool ImponibileCassaValueSpecified { get; set; }
    
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public decimal? ImponibileCassa {
        get {
            if ((this.ImponibileCassaValueSpecified == true)) {
                return this.ImponibileCassaValue;
            }
            else {
                return null;
            }
        }
        set {
            this.ImponibileCassaValue = value.GetValueOrDefault();
            this.ImponibileCassaValueSpecified = value.HasValue;
        }
    }
    
    [System.ComponentModel.DataAnnotations.RequiredAttribute(AllowEmptyStrings=true)]
    [System.ComponentModel.DataAnnotations.RegularExpressionAttribute("[0-9]{1,3}\\.[0-9]{2}")]
    [System.Xml.Serialization.XmlElementAttribute("AliquotaIVA", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public decimal AliquotaIva { get; set; }
    
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    [System.Xml.Serialization.XmlElementAttribute("Ritenuta", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public RitenutaType RitenutaValue { get; set; }
    
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    public bool RitenutaValueSpecified { get; set; }
    
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public RitenutaType? Ritenuta {
        get {
            if ((this.RitenutaValueSpecified == true)) {
                return this.RitenutaValue;
            }
            else {
                return null;
            }
        }
        set {
            this.RitenutaValue = value.GetValueOrDefault();
            this.RitenutaValueSpecified = value.HasValue;
        }
    }
    
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    [System.Xml.Serialization.XmlElementAttribute("Natura", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public NaturaType NaturaValue { get; set; }
    
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    public bool NaturaValueSpecified { get; set; }
    
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public NaturaType? Natura {
        get {
            if ((this.NaturaValueSpecified == true)) {
                return this.NaturaValue;
            }
            else {
                return null;
            }
        }
        set {
            this.NaturaValue = value.GetValueOrDefault();
            this.NaturaValueSpecified = value.HasValue;
        }
    }
    
    [System.ComponentModel.DataAnnotations.RegularExpressionAttribute("(\\p{IsBasicLatin}{1,20})")]
    [System.Xml.Serialization.XmlElementAttribute("RiferimentoAmministrazione", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public string RiferimentoAmministrazione { get; set; }
}
