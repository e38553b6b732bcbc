namespace Lorrenix.Infrastructure.Invoice.Xml.Models;

[System.CodeDom.Compiler.GeneratedCodeAttribute("XmlSchemaClassGenerator", "3.0.1270.0")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute("DatiVeicoliType", Namespace="http://ivaservizi.agenziaentrate.gov.it/docs/xsd/fatture/v1.2")]
[System.ComponentModel.DescriptionAttribute("Blocco relativo ai dati dei Veicoli della Fattura Elettronica (da indicare nei casi di cessioni tra Paesi membri di mezzi di trasporto nuovi, in base all\'art. 38, comma 4 del dl 331 del 1993)")]
public class DatiVeicoliType
{
    //<xsd:element name="Data">
    //  <xsd:simpleType>
    //    <xsd:restriction base="xsd:date" />
    //  </xsd:simpleType>
    //</xsd:element>
    [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
    [System.Xml.Serialization.XmlElementAttribute("Data", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, DataType="date")]
    public System.DateTime Data { get; set; }

    //<xsd:element name="TotalePercorso">
    //  <xsd:simpleType>
    //    <xsd:restriction base="xsd:string">
    //      <xsd:pattern value="(\p{IsBasicLatin}{1,15})" />
    //    </xsd:restriction>
    //  </xsd:simpleType>
    //</xsd:element>
    [System.ComponentModel.DataAnnotations.RegularExpression(@"(\p{IsBasicLatin}{1,15})")]
    [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
    [System.Xml.Serialization.XmlElementAttribute("TotalePercorso", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public string TotalePercorso { get; set; }
}
