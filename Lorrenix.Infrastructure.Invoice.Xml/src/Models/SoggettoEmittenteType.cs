namespace Lorrenix.Infrastructure.Invoice.Xml.Models
{
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Xml.Serialization;
    
    
    [Serializable()]
    [GeneratedCode("XmlSchemaClassGenerator", "3.0.1270.0")]
    [XmlType("SoggettoEmittenteType", Namespace="http://ivaservizi.agenziaentrate.gov.it/docs/xsd/fatture/v1.2")]
    public enum SoggettoEmittenteType {
        
        /// <summary>
        ///Cessionario / Committente
        ///</summary>
        [XmlEnum("CC")]
        [Description("Cessionario / Committente")]
        Cc,
        
        /// <summary>
        ///Terzo
        ///</summary>
        [XmlEnum("TZ")]
        [Description("Terzo")]
        Tz,
    }
}
