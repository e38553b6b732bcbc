namespace Lorrenix.Infrastructure.Invoice.Xml.Models
{
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Xml.Serialization;
    
    
    [Serializable()]
    [GeneratedCode("XmlSchemaClassGenerator", "3.0.1270.0")]
    [XmlType("FormatoTrasmissioneType", Namespace="http://ivaservizi.agenziaentrate.gov.it/docs/xsd/fatture/v1.2")]
    public enum FormatoTrasmissioneType {
        
        /// <summary>
        ///Fattura verso PA
        ///</summary>
        [XmlEnum("FPA12")]
        [Description("Fattura verso PA")]
        Fpa12,
        
        /// <summary>
        ///Fattura verso privati
        ///</summary>
        [XmlEnum("FPR12")]
        [Description("Fattura verso privati")]
        Fpr12,
    }
}
