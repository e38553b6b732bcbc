using System;

namespace Lorrenix.Infrastructure.Invoice.Xml.Models;

[Serializable]
[System.CodeDom.Compiler.GeneratedCodeAttribute("XmlSchemaClassGenerator", "3.0.1270.0")]
[System.Xml.Serialization.XmlTypeAttribute("ScontoMaggiorazioneType", Namespace="http://ivaservizi.agenziaentrate.gov.it/docs/xsd/fatture/v1.2")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
public class ScontoMaggiorazioneType {
    
    [System.ComponentModel.DataAnnotations.RequiredAttribute(AllowEmptyStrings=true)]
    [System.Xml.Serialization.XmlElementAttribute("Tipo", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public TipoScontoMaggiorazioneType Tipo { get; set; }
    
    [System.ComponentModel.DataAnnotations.RegularExpressionAttribute("[0-9]{1,3}\\.[0-9]{2}")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    [System.Xml.Serialization.XmlElementAttribute("Percentuale", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public decimal PercentualeValue { get; set; }
    
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    public bool PercentualeValueSpecified { get; set; }
    
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public decimal? Percentuale {
        get {
            if ((this.PercentualeValueSpecified == true)) {
                return this.PercentualeValue;
            }
            else {
                return null;
            }
        }
        set {
            this.PercentualeValue = value.GetValueOrDefault();
            this.PercentualeValueSpecified = value.HasValue;
        }
    }
    
    [System.ComponentModel.DataAnnotations.RegularExpressionAttribute("[\\-]?[0-9]{1,11}\\.[0-9]{2,8}")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    [System.Xml.Serialization.XmlElementAttribute("Importo", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public decimal ImportoValue { get; set; }
    
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    public bool ImportoValueSpecified { get; set; }
    
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public decimal? Importo {
        get {
            if ((this.ImportoValueSpecified == true)) {
                return this.ImportoValue;
            }
            else {
                return null;
            }
        }
        set {
            this.ImportoValue = value.GetValueOrDefault();
            this.ImportoValueSpecified = value.HasValue;
        }
    }
}
