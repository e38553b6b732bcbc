namespace Lorrenix.Infrastructure.Invoice.Xml.Models;

[System.CodeDom.Compiler.GeneratedCodeAttribute("XmlSchemaClassGenerator", "3.0.1270.0")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute("AltriDatiGestionaliType", Namespace="http://ivaservizi.agenziaentrate.gov.it/docs/xsd/fatture/v1.2")]
public class AltriDatiGestionaliType
{
    //<xsd:element name="TipoDato">
    //  <xsd:simpleType>
    //    <xsd:restriction base="xsd:string">
    //      <xsd:pattern value="(\p{IsBasicLatin}{1,10})" />
    //    </xsd:restriction>
    //  </xsd:simpleType>
    //</xsd:element>
    [System.ComponentModel.DataAnnotations.RegularExpression(@"(\p{IsBasicLatin}{1,10})")]
    [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
    [System.Xml.Serialization.XmlElementAttribute("TipoDato", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public string TipoDato { get; set; }

    //<xsd:element name="RiferimentoTesto" minOccurs="0">
    //  <xsd:simpleType>
    //    <xsd:restriction base="xsd:string">
    //      <xsd:pattern value="[\p{IsBasicLatin}\p{IsLatin-1Supplement}]{1,60}" />
    //    </xsd:restriction>
    //  </xsd:simpleType>
    //</xsd:element>
    [System.ComponentModel.DataAnnotations.RegularExpression(@"[\p{IsBasicLatin}\p{IsLatin-1Supplement}]{1,60}")]
    [System.Xml.Serialization.XmlElementAttribute("RiferimentoTesto", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public string RiferimentoTesto { get; set; }

    //<xsd:element name="RiferimentoNumero" minOccurs="0">
    //  <xsd:simpleType>
    //    <xsd:restriction base="xsd:decimal">
    //      <xsd:pattern value="[\-]?[0-9]{1,11}\.[0-9]{2,8}" />
    //    </xsd:restriction>
    //  </xsd:simpleType>
    //</xsd:element>
    [System.ComponentModel.DataAnnotations.RegularExpression(@"[\-]?[0-9]{1,11}\.[0-9]{2,8}")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    [System.Xml.Serialization.XmlElementAttribute("RiferimentoNumero", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public decimal RiferimentoNumeroValue { get; set; }

    [System.Xml.Serialization.XmlIgnoreAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    public bool RiferimentoNumeroValueSpecified { get; set; }

    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public decimal? RiferimentoNumero
    {
        get { return RiferimentoNumeroValueSpecified ? RiferimentoNumeroValue : (decimal?)null; }
        set
        {
            RiferimentoNumeroValue = value.GetValueOrDefault();
            RiferimentoNumeroValueSpecified = value.HasValue;
        }
    }

    //<xsd:element name="RiferimentoData" minOccurs="0">
    //  <xsd:simpleType>
    //    <xsd:restriction base="xsd:date" />
    //  </xsd:simpleType>
    //</xsd:element>
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    [System.Xml.Serialization.XmlElementAttribute("RiferimentoData", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, DataType="date")]
    public System.DateTime RiferimentoDataValue { get; set; }

    [System.Xml.Serialization.XmlIgnoreAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    public bool RiferimentoDataValueSpecified { get; set; }

    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public System.DateTime? RiferimentoData
    {
        get { return RiferimentoDataValueSpecified ? RiferimentoDataValue : (System.DateTime?)null; }
        set
        {
            RiferimentoDataValue = value.GetValueOrDefault();
            RiferimentoDataValueSpecified = value.HasValue;
        }
    }
}
