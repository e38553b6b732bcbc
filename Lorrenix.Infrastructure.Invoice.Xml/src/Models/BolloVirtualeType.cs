namespace Lorrenix.Infrastructure.Invoice.Xml.Models
{
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Xml.Serialization;
    
    
    [Serializable()]
    [GeneratedCode("XmlSchemaClassGenerator", "3.0.1270.0")]
    [XmlType("BolloVirtualeType", Namespace="http://ivaservizi.agenziaentrate.gov.it/docs/xsd/fatture/v1.2")]
    public enum BolloVirtualeType {
        
        /// <summary>
        ///SI = bollo assolto ai sensi del decreto MEF 17 giugno 2014 (art. 6)
        ///</summary>
        [XmlEnum("SI")]
        [Description("SI = bollo assolto ai sensi del decreto MEF 17 giugno 2014 (art. 6)")]
        Si,
    }
}
