namespace Lorrenix.Infrastructure.Invoice.Xml.Models;

[System.CodeDom.Compiler.GeneratedCodeAttribute("XmlSchemaClassGenerator", "3.0.1270.0")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute("CodiceArticoloType", Namespace="http://ivaservizi.agenziaentrate.gov.it/docs/xsd/fatture/v1.2")]
public class CodiceArticoloType
{
    //<xsd:element name="CodiceTipo">
    //  <xsd:simpleType>
    //    <xsd:restriction base="xsd:string">
    //      <xsd:pattern value="(\p{IsBasicLatin}{1,35})" />
    //    </xsd:restriction>
    //  </xsd:simpleType>
    //</xsd:element>
    [System.ComponentModel.DataAnnotations.RegularExpression(@"(\p{IsBasicLatin}{1,35})")]
    [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
    [System.Xml.Serialization.XmlElementAttribute("CodiceTipo", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public string CodiceTipo { get; set; }

    //<xsd:element name="CodiceValore">
    //  <xsd:simpleType>
    //    <xsd:restriction base="xsd:string">
    //      <xsd:minLength value="1" />
    //      <xsd:maxLength value="35" />
    //    </xsd:restriction>
    //  </xsd:simpleType>
    //</xsd:element>
    [System.ComponentModel.DataAnnotations.MinLength(1)]
    [System.ComponentModel.DataAnnotations.MaxLength(35)]
    [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = false)]
    [System.Xml.Serialization.XmlElementAttribute("CodiceValore", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public string CodiceValore { get; set; }
}
