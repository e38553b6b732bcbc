using System;

namespace Lorrenix.Infrastructure.Invoice.Xml.Models;

[Serializable]
[System.CodeDom.Compiler.GeneratedCodeAttribute("XmlSchemaClassGenerator", "3.0.1270.0")]
[System.Xml.Serialization.XmlTypeAttribute("DatiBolloType", Namespace="http://ivaservizi.agenziaentrate.gov.it/docs/xsd/fatture/v1.2")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
public class DatiBolloType {
    
    [System.ComponentModel.DataAnnotations.RequiredAttribute(AllowEmptyStrings=true)]
    [System.Xml.Serialization.XmlElementAttribute("BolloVirtuale", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public BolloVirtualeType BolloVirtuale { get; set; }
    
    [System.ComponentModel.DataAnnotations.RegularExpressionAttribute("[\\-]?[0-9]{1,11}\\.[0-9]{2}")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    [System.Xml.Serialization.XmlElementAttribute("ImportoBollo", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public decimal ImportoBolloValue { get; set; }
    
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    public bool ImportoBolloValueSpecified { get; set; }
    
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public decimal? ImportoBollo {
        get {
            if ((this.ImportoBolloValueSpecified == true)) {
                return this.ImportoBolloValue;
            }
            else {
                return null;
            }
        }
        set {
            this.ImportoBolloValue = value.GetValueOrDefault();
            this.ImportoBolloValueSpecified = value.HasValue;
        }
    }
}
