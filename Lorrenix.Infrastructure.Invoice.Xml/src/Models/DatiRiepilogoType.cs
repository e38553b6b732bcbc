namespace Lorrenix.Infrastructure.Invoice.Xml.Models;

[System.CodeDom.Compiler.GeneratedCodeAttribute("XmlSchemaClassGenerator", "3.0.1270.0")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute("DatiRiepilogoType", Namespace="http://ivaservizi.agenziaentrate.gov.it/docs/xsd/fatture/v1.2")]
public class DatiRiepilogoType
{
    //<xsd:element name="AliquotaIVA">
    //  <xsd:simpleType>
    //    <xsd:restriction base="xsd:decimal">
    //      <xsd:pattern value="[0-9]{1,3}\.[0-9]{2}" />
    //    </xsd:restriction>
    //  </xsd:simpleType>
    //</xsd:element>
    [System.ComponentModel.DataAnnotations.RegularExpression(@"[0-9]{1,3}\.[0-9]{2}")]
    [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
    [System.Xml.Serialization.XmlElementAttribute("AliquotaIVA", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public decimal AliquotaIva { get; set; }

    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    [System.Xml.Serialization.XmlElementAttribute("Natura", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public NaturaType NaturaValue { get; set; }

    [System.Xml.Serialization.XmlIgnoreAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    public bool NaturaValueSpecified { get; set; }

    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public NaturaType? Natura
    {
        get { return NaturaValueSpecified ? NaturaValue : (NaturaType?)null; }
        set
        {
            NaturaValue = value.GetValueOrDefault();
            NaturaValueSpecified = value.HasValue;
        }
    }

    //<xsd:element name="SpeseAccessorie" minOccurs="0">
    //  <xsd:simpleType>
    //    <xsd:restriction base="xsd:decimal">
    //      <xsd:pattern value="[\-]?[0-9]{1,11}\.[0-9]{2}" />
    //    </xsd:restriction>
    //  </xsd:simpleType>
    //</xsd:element>
    [System.ComponentModel.DataAnnotations.RegularExpression(@"[\-]?[0-9]{1,11}\.[0-9]{2}")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    [System.Xml.Serialization.XmlElementAttribute("SpeseAccessorie", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public decimal SpeseAccessorieValue { get; set; }

    [System.Xml.Serialization.XmlIgnoreAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    public bool SpeseAccessorieValueSpecified { get; set; }

    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public decimal? SpeseAccessorie
    {
        get { return SpeseAccessorieValueSpecified ? SpeseAccessorieValue : (decimal?)null; }
        set
        {
            SpeseAccessorieValue = value.GetValueOrDefault();
            SpeseAccessorieValueSpecified = value.HasValue;
        }
    }

    //<xsd:element name="Arrotondamento" minOccurs="0">
    //  <xsd:simpleType>
    //    <xsd:restriction base="xsd:decimal">
    //      <xsd:pattern value="[\-]?[0-9]{1,11}\.[0-9]{2,8}" />
    //    </xsd:restriction>
    //  </xsd:simpleType>
    //</xsd:element>
    [System.ComponentModel.DataAnnotations.RegularExpression(@"[\-]?[0-9]{1,11}\.[0-9]{2,8}")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    [System.Xml.Serialization.XmlElementAttribute("Arrotondamento", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public decimal ArrotondamentoValue { get; set; }

    [System.Xml.Serialization.XmlIgnoreAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    public bool ArrotondamentoValueSpecified { get; set; }

    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public decimal? Arrotondamento
    {
        get { return ArrotondamentoValueSpecified ? ArrotondamentoValue : (decimal?)null; }
        set
        {
            ArrotondamentoValue = value.GetValueOrDefault();
            ArrotondamentoValueSpecified = value.HasValue;
        }
    }

    //<xsd:element name="ImponibileImporto">
    //  <xsd:simpleType>
    //    <xsd:restriction base="xsd:decimal">
    //      <xsd:pattern value="[\-]?[0-9]{1,11}\.[0-9]{2}" />
    //    </xsd:restriction>
    //  </xsd:simpleType>
    //</xsd:element>
    [System.ComponentModel.DataAnnotations.RegularExpression(@"[\-]?[0-9]{1,11}\.[0-9]{2}")]
    [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
    [System.Xml.Serialization.XmlElementAttribute("ImponibileImporto", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public decimal ImponibileImporto { get; set; }

    //<xsd:element name="Imposta">
    //  <xsd:simpleType>
    //    <xsd:restriction base="xsd:decimal">
    //      <xsd:pattern value="[\-]?[0-9]{1,11}\.[0-9]{2}" />
    //    </xsd:restriction>
    //  </xsd:simpleType>
    //</xsd:element>
    [System.ComponentModel.DataAnnotations.RegularExpression(@"[\-]?[0-9]{1,11}\.[0-9]{2}")]
    [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
    [System.Xml.Serialization.XmlElementAttribute("Imposta", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public decimal Imposta { get; set; }

    //<xsd:element name="EsigibilitaIVA" minOccurs="0">
    //  <xsd:simpleType>
    //    <xsd:restriction base="xsd:string">
    //      <xsd:length value="1" />
    //    </xsd:restriction>
    //  </xsd:simpleType>
    //</xsd:element>
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    [System.Xml.Serialization.XmlElementAttribute("EsigibilitaIVA", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public EsigibilitaIvaType EsigibilitaIvaValue { get; set; }

    [System.Xml.Serialization.XmlIgnoreAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    public bool EsigibilitaIvaValueSpecified { get; set; }

    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public EsigibilitaIvaType? EsigibilitaIva
    {
        get { return EsigibilitaIvaValueSpecified ? EsigibilitaIvaValue : (EsigibilitaIvaType?)null; }
        set
        {
            EsigibilitaIvaValue = value.GetValueOrDefault();
            EsigibilitaIvaValueSpecified = value.HasValue;
        }
    }

    //<xsd:element name="RiferimentoNormativo" minOccurs="0">
    //  <xsd:simpleType>
    //    <xsd:restriction base="xsd:string">
    //      <xsd:pattern value="[\p{IsBasicLatin}\p{IsLatin-1Supplement}]{1,100}" />
    //    </xsd:restriction>
    //  </xsd:simpleType>
    //</xsd:element>
    [System.ComponentModel.DataAnnotations.RegularExpression(@"[\p{IsBasicLatin}\p{IsLatin-1Supplement}]{1,100}")]
    [System.Xml.Serialization.XmlElementAttribute("RiferimentoNormativo", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public string RiferimentoNormativo { get; set; }
}
