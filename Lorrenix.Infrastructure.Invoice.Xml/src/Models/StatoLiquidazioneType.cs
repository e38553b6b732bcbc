namespace Lorrenix.Infrastructure.Invoice.Xml.Models
{
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Xml.Serialization;
    
    
    [Serializable()]
    [GeneratedCode("XmlSchemaClassGenerator", "3.0.1270.0")]
    [XmlType("StatoLiquidazioneType", Namespace="http://ivaservizi.agenziaentrate.gov.it/docs/xsd/fatture/v1.2")]
    public enum StatoLiquidazioneType {
        
        /// <summary>
        ///in liquidazione
        ///</summary>
        [XmlEnum("LS")]
        [Description("in liquidazione")]
        Ls,
        
        /// <summary>
        ///non in liquidazione
        ///</summary>
        [XmlEnum("LN")]
        [Description("non in liquidazione")]
        Ln,
    }
}
