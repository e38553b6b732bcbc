namespace Lorrenix.Infrastructure.Invoice.Xml.Models
{
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Xml.Serialization;

    
    [Serializable()]
    [GeneratedCode("XmlSchemaClassGenerator", "3.0.1270.0")]
    [XmlType("RitenutaType", Namespace="http://ivaservizi.agenziaentrate.gov.it/docs/xsd/fatture/v1.2")]
    public enum RitenutaType {
        
        /// <summary>
        ///SI = Cessione / Prestazione soggetta a ritenuta
        ///</summary>
        [XmlEnum("SI")]
        [Description("SI = Cessione / Prestazione soggetta a ritenuta")]
        Si,
    }
}
