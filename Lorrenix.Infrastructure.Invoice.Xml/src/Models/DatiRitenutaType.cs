using System;

namespace Lorrenix.Infrastructure.Invoice.Xml.Models;

[Serializable]
[System.CodeDom.Compiler.GeneratedCodeAttribute("XmlSchemaClassGenerator", "3.0.1270.0")]
[System.Xml.Serialization.XmlTypeAttribute("DatiRitenutaType", Namespace="http://ivaservizi.agenziaentrate.gov.it/docs/xsd/fatture/v1.2")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
public class DatiRitenutaType {
    
    [System.ComponentModel.DataAnnotations.RequiredAttribute(AllowEmptyStrings=true)]
    [System.Xml.Serialization.XmlElementAttribute("TipoRitenuta", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public TipoRitenutaType TipoRitenuta { get; set; }
    
    [System.ComponentModel.DataAnnotations.RequiredAttribute(AllowEmptyStrings=true)]
    [System.ComponentModel.DataAnnotations.RegularExpressionAttribute("[\\-]?[0-9]{1,11}\\.[0-9]{2}")]
    [System.Xml.Serialization.XmlElementAttribute("ImportoRitenuta", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public decimal ImportoRitenuta { get; set; }
    
    [System.ComponentModel.DataAnnotations.RequiredAttribute(AllowEmptyStrings=true)]
    [System.ComponentModel.DataAnnotations.RegularExpressionAttribute("[0-9]{1,3}\\.[0-9]{2}")]
    [System.Xml.Serialization.XmlElementAttribute("AliquotaRitenuta", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public decimal AliquotaRitenuta { get; set; }
    
    [System.ComponentModel.DataAnnotations.RequiredAttribute(AllowEmptyStrings=true)]
    [System.Xml.Serialization.XmlElementAttribute("CausalePagamento", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public CausalePagamentoType CausalePagamento { get; set; }
}
