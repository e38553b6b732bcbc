namespace Lorrenix.Infrastructure.Invoice.Xml.Models;

using System.CodeDom.Compiler;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

/// <remarks/>
[GeneratedCode("XmlSchemaClassGenerator", "3.0.1270.0")]
[Serializable()]
[DebuggerStepThrough()]
[DesignerCategory("code")]
[XmlType(Namespace="http://ivaservizi.agenziaentrate.gov.it/docs/xsd/fatture/v1.2")]
[XmlRoot("FatturaElettronica", Namespace="http://ivaservizi.agenziaentrate.gov.it/docs/xsd/fatture/v1.2")]
[Description("XML schema fatture destinate a PA e privati in forma ordinaria 1.2.3")]
public class FatturaElettronicaType {

    /// <remarks/>
    [XmlElement("FatturaElettronicaHeader", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    [Required(AllowEmptyStrings=true)]
    public FatturaElettronicaHeaderType FatturaElettronicaHeader { get; set; }

    [XmlIgnore()]
    private System.Collections.ObjectModel.Collection<FatturaElettronicaBodyType> _fatturaElettronicaBody;

    /// <remarks/>
    [XmlElement("FatturaElettronicaBody", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    [Required(AllowEmptyStrings=true)]
    public System.Collections.ObjectModel.Collection<FatturaElettronicaBodyType> FatturaElettronicaBody {
        get {
            return this._fatturaElettronicaBody;
        }
        private set {
            this._fatturaElettronicaBody = value;
        }
    }

    public FatturaElettronicaType() {
        this._fatturaElettronicaBody = new System.Collections.ObjectModel.Collection<FatturaElettronicaBodyType>();
    }

    /// <remarks/>
    [XmlAttribute("versione")]
    [Required(AllowEmptyStrings=true)]
    public FormatoTrasmissioneType Versione { get; set; }

    /// <remarks/>
    [XmlAttribute("SistemaEmittente")]
    [RegularExpressionAttribute("(\\p{IsBasicLatin}{1,10})")]
    public string SistemaEmittente { get; set; }
}
