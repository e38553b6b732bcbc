namespace Lorrenix.Infrastructure.Invoice.Xml.Models;

using System.CodeDom.Compiler;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Diagnostics;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

/// <remarks/>
[GeneratedCode("XmlSchemaClassGenerator", "3.0.1270.0")]
[Serializable()]
[DebuggerStepThrough()]
[DesignerCategory("code")]
[XmlType(Namespace="http://ivaservizi.agenziaentrate.gov.it/docs/xsd/fatture/v1.2")]
public class FatturaElettronicaHeaderType {
    /// <remarks/>
    [XmlElement("DatiTrasmissione", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    [Required(AllowEmptyStrings=true)]
    public DatiTrasmissioneType DatiTrasmissione { get; set; }

    /// <remarks/>
    [XmlElement("CedentePrestatore", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    [Required(AllowEmptyStrings=true)]
    public CedentePrestatoreType CedentePrestatore { get; set; }

    /// <remarks/>
    [XmlElement("RappresentanteFiscale", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public RappresentanteFiscaleType RappresentanteFiscale { get; set; }

    /// <remarks/>
    [XmlElement("CessionarioCommittente", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    [Required(AllowEmptyStrings=true)]
    public CessionarioCommittenteType CessionarioCommittente { get; set; }

    /// <remarks/>
    [XmlElement("TerzoIntermediarioOSoggettoEmittente", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public TerzoIntermediarioSoggettoEmittenteType TerzoIntermediarioOSoggettoEmittente { get; set; }

    /// <remarks/>
    [EditorBrowsable(EditorBrowsableState.Never)]
    [XmlElement("SoggettoEmittente", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public SoggettoEmittenteType SoggettoEmittenteValue { get; set; }

    /// <remarks/>
    [XmlIgnore]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool SoggettoEmittenteValueSpecified { get; set; }

    [XmlIgnore()]
    public SoggettoEmittenteType? SoggettoEmittente {
        get {
            if (this.SoggettoEmittenteValueSpecified) {
                return this.SoggettoEmittenteValue;
            }
            else {
                return null;
            }
        }
        set {
            this.SoggettoEmittenteValue = value.GetValueOrDefault();
            this.SoggettoEmittenteValueSpecified = value.HasValue;
        }
    }
}
