namespace Lorrenix.Infrastructure.Invoice.Xml.Models;

[System.CodeDom.Compiler.GeneratedCodeAttribute("XmlSchemaClassGenerator", "3.0.1270.0")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute("DettaglioLineeType", Namespace="http://ivaservizi.agenziaentrate.gov.it/docs/xsd/fatture/v1.2")]
public class DettaglioLineeType
{
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    private System.Collections.ObjectModel.Collection<CodiceArticoloType> _codiceArticolo;

    [System.Xml.Serialization.XmlIgnoreAttribute()]
    private System.Collections.ObjectModel.Collection<ScontoMaggiorazioneType> _scontoMaggiorazione;

    [System.Xml.Serialization.XmlIgnoreAttribute()]
    private System.Collections.ObjectModel.Collection<AltriDatiGestionaliType> _altriDatiGestionali;

    //<xsd:element name="NumeroLinea">
    //  <xsd:simpleType>
    //    <xsd:restriction base="xsd:int">
    //      <xsd:minInclusive value="1"/>
    //      <xsd:maxInclusive value="9999"/>
    //    </xsd:restriction>
    //  </xsd:simpleType>
    //</xsd:element>
    [System.ComponentModel.DataAnnotations.Range(typeof(ushort), "1", "9999")]
    [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
    [System.Xml.Serialization.XmlElementAttribute("NumeroLinea", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public ushort NumeroLinea { get; set; }

    //<xsd:element name="TipoCessionePrestazione" minOccurs="0" maxOccurs="1">
    //  <xsd:simpleType>
    //    <xsd:restriction base="xsd:string">
    //      <xsd:enumeration value="SC" />
    //      <xsd:enumeration value="PR" />
    //      <xsd:enumeration value="AB" />
    //      <xsd:enumeration value="AC" />
    //    </xsd:restriction>
    //  </xsd:simpleType>
    //</xsd:element>
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    [System.Xml.Serialization.XmlElementAttribute("TipoCessionePrestazione", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public TipoCessionePrestazioneType TipoCessionePrestazioneValue { get; set; }

    [System.Xml.Serialization.XmlIgnoreAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    public bool TipoCessionePrestazioneValueSpecified { get; set; }

    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public TipoCessionePrestazioneType? TipoCessionePrestazione
    {
        get { return TipoCessionePrestazioneValueSpecified ? TipoCessionePrestazioneValue : (TipoCessionePrestazioneType?)null; }
        set
        {
            TipoCessionePrestazioneValue = value.GetValueOrDefault();
            TipoCessionePrestazioneValueSpecified = value.HasValue;
        }
    }

    //<xsd:element name="CodiceArticolo" minOccurs="0" maxOccurs="99">
    //  <xsd:complexType>
    //    <xsd:all>
    //      <xsd:element name="CodiceTipo">
    //        <xsd:simpleType>
    //          <xsd:restriction base="xsd:string">
    //            <xsd:pattern value="(\p{IsBasicLatin}{1,35})" />
    //          </xsd:restriction>
    //        </xsd:simpleType>
    //      </xsd:element>
    //      <xsd:element name="CodiceValore">
    //        <xsd:simpleType>
    //          <xsd:restriction base="xsd:string">
    //            <xsd:minLength value="1" />
    //            <xsd:maxLength value="35" />
    //          </xsd:restriction>
    //        </xsd:simpleType>
    //      </xsd:element>
    //    </xsd:all>
    //  </xsd:complexType>
    //</xsd:element>
    [System.Xml.Serialization.XmlElementAttribute("CodiceArticolo", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public System.Collections.ObjectModel.Collection<CodiceArticoloType> CodiceArticolo
    {
        get
        {
            return this._codiceArticolo;
        }
        private set
        {
            this._codiceArticolo = value;
        }
    }

    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool CodiceArticoloSpecified => this.CodiceArticolo.Count != 0;

    public DettaglioLineeType()
    {
        this._codiceArticolo = new System.Collections.ObjectModel.Collection<CodiceArticoloType>();
        this._scontoMaggiorazione = new System.Collections.ObjectModel.Collection<ScontoMaggiorazioneType>();
        this._altriDatiGestionali = new System.Collections.ObjectModel.Collection<AltriDatiGestionaliType>();
    }

    //<xsd:element name="Descrizione">
    //  <xsd:simpleType>
    //    <xsd:restriction base="xsd:string">
    //      <xsd:pattern value="[\p{IsBasicLatin}\p{IsLatin-1Supplement}]{1,1000}" />
    //    </xsd:restriction>
    //  </xsd:simpleType>
    //</xsd:element>
    [System.ComponentModel.DataAnnotations.RegularExpression(@"[\p{IsBasicLatin}\p{IsLatin-1Supplement}]{1,1000}")]
    [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
    [System.Xml.Serialization.XmlElementAttribute("Descrizione", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public string Descrizione { get; set; }

    //<xsd:element name="Quantita" minOccurs="0">
    //  <xsd:simpleType>
    //    <xsd:restriction base="xsd:decimal">
    //      <xsd:pattern value="[0-9]{1,12}\.[0-9]{2,8}" />
    //    </xsd:restriction>
    //  </xsd:simpleType>
    //</xsd:element>
    [System.ComponentModel.DataAnnotations.RegularExpression(@"[0-9]{1,12}\.[0-9]{2,8}")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    [System.Xml.Serialization.XmlElementAttribute("Quantita", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public decimal QuantitaValue { get; set; }

    [System.Xml.Serialization.XmlIgnoreAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    public bool QuantitaValueSpecified { get; set; }

    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public decimal? Quantita
    {
        get { return QuantitaValueSpecified ? QuantitaValue : (decimal?)null; }
        set
        {
            QuantitaValue = value.GetValueOrDefault();
            QuantitaValueSpecified = value.HasValue;
        }
    }

    //<xsd:element name="UnitaMisura" minOccurs="0">
    //  <xsd:simpleType>
    //    <xsd:restriction base="xsd:string">
    //      <xsd:pattern value="(\p{IsBasicLatin}{1,10})" />
    //    </xsd:restriction>
    //  </xsd:simpleType>
    //</xsd:element>
    [System.ComponentModel.DataAnnotations.RegularExpression(@"(\p{IsBasicLatin}{1,10})")]
    [System.Xml.Serialization.XmlElementAttribute("UnitaMisura", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public string UnitaMisura { get; set; }

    //<xsd:element name="DataInizioPeriodo" minOccurs="0">
    //  <xsd:simpleType>
    //    <xsd:restriction base="xsd:date" />
    //  </xsd:simpleType>
    //</xsd:element>
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    [System.Xml.Serialization.XmlElementAttribute("DataInizioPeriodo", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, DataType="date")]
    public System.DateTime DataInizioPeriodoValue { get; set; }

    [System.Xml.Serialization.XmlIgnoreAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    public bool DataInizioPeriodoValueSpecified { get; set; }

    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public System.DateTime? DataInizioPeriodo
    {
        get { return DataInizioPeriodoValueSpecified ? DataInizioPeriodoValue : (System.DateTime?)null; }
        set
        {
            DataInizioPeriodoValue = value.GetValueOrDefault();
            DataInizioPeriodoValueSpecified = value.HasValue;
        }
    }

    //<xsd:element name="DataFinePeriodo" minOccurs="0">
    //  <xsd:simpleType>
    //    <xsd:restriction base="xsd:date" />
    //  </xsd:simpleType>
    //</xsd:element>
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    [System.Xml.Serialization.XmlElementAttribute("DataFinePeriodo", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, DataType="date")]
    public System.DateTime DataFinePeriodoValue { get; set; }

    [System.Xml.Serialization.XmlIgnoreAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    public bool DataFinePeriodoValueSpecified { get; set; }

    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public System.DateTime? DataFinePeriodo
    {
        get { return DataFinePeriodoValueSpecified ? DataFinePeriodoValue : (System.DateTime?)null; }
        set
        {
            DataFinePeriodoValue = value.GetValueOrDefault();
            DataFinePeriodoValueSpecified = value.HasValue;
        }
    }

    //<xsd:element name="PrezzoUnitario">
    //  <xsd:simpleType>
    //    <xsd:restriction base="xsd:decimal">
    //      <xsd:pattern value="[\-]?[0-9]{1,11}\.[0-9]{2,8}" />
    //    </xsd:restriction>
    //  </xsd:simpleType>
    //</xsd:element>
    [System.ComponentModel.DataAnnotations.RegularExpression(@"[\-]?[0-9]{1,11}\.[0-9]{2,8}")]
    [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
    [System.Xml.Serialization.XmlElementAttribute("PrezzoUnitario", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public decimal PrezzoUnitario { get; set; }

    [System.Xml.Serialization.XmlElementAttribute("ScontoMaggiorazione", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public System.Collections.ObjectModel.Collection<ScontoMaggiorazioneType> ScontoMaggiorazione
    {
        get
        {
            return this._scontoMaggiorazione;
        }
        private set
        {
            this._scontoMaggiorazione = value;
        }
    }

    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool ScontoMaggiorazioneSpecified => this.ScontoMaggiorazione.Count != 0;

    //<xsd:element name="PrezzoTotale">
    //  <xsd:simpleType>
    //    <xsd:restriction base="xsd:decimal">
    //      <xsd:pattern value="[\-]?[0-9]{1,11}\.[0-9]{2,8}" />
    //    </xsd:restriction>
    //  </xsd:simpleType>
    //</xsd:element>
    [System.ComponentModel.DataAnnotations.RegularExpression(@"[\-]?[0-9]{1,11}\.[0-9]{2,8}")]
    [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
    [System.Xml.Serialization.XmlElementAttribute("PrezzoTotale", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public decimal PrezzoTotale { get; set; }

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

    //<xsd:element name="Ritenuta" minOccurs="0">
    //  <xsd:simpleType>
    //    <xsd:restriction base="xsd:string">
    //      <xsd:length value="2" />
    //    </xsd:restriction>
    //  </xsd:simpleType>
    //</xsd:element>
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    [System.Xml.Serialization.XmlElementAttribute("Ritenuta", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public RitenutaType RitenutaValue { get; set; }

    [System.Xml.Serialization.XmlIgnoreAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    public bool RitenutaValueSpecified { get; set; }

    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public RitenutaType? Ritenuta
    {
        get { return RitenutaValueSpecified ? RitenutaValue : (RitenutaType?)null; }
        set
        {
            RitenutaValue = value.GetValueOrDefault();
            RitenutaValueSpecified = value.HasValue;
        }
    }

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

    //<xsd:element name="RiferimentoAmministrazione" minOccurs="0">
    //  <xsd:simpleType>
    //    <xsd:restriction base="xsd:string">
    //      <xsd:pattern value="(\p{IsBasicLatin}{1,20})" />
    //    </xsd:restriction>
    //  </xsd:simpleType>
    //</xsd:element>
    [System.ComponentModel.DataAnnotations.RegularExpression(@"(\p{IsBasicLatin}{1,20})")]
    [System.Xml.Serialization.XmlElementAttribute("RiferimentoAmministrazione", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public string RiferimentoAmministrazione { get; set; }

    [System.Xml.Serialization.XmlElementAttribute("AltriDatiGestionali", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public System.Collections.ObjectModel.Collection<AltriDatiGestionaliType> AltriDatiGestionali
    {
        get
        {
            return this._altriDatiGestionali;
        }
        private set
        {
            this._altriDatiGestionali = value;
        }
    }

    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool AltriDatiGestionaliSpecified => this.AltriDatiGestionali.Count != 0;
}
