namespace Lorrenix.Infrastructure.Invoice.Xml.Models
{
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Xml.Serialization;
    
    
    [Serializable()]
    [GeneratedCode("XmlSchemaClassGenerator", "3.0.1270.0")]
    [XmlType("EsigibilitaIVAType", Namespace="http://ivaservizi.agenziaentrate.gov.it/docs/xsd/fatture/v1.2")]
    public enum EsigibilitaIvaType {
        
        /// <summary>
        ///esigibilità differita
        ///</summary>
        [XmlEnum("D")]
        [Description("esigibilità differita")]
        D,
        
        /// <summary>
        ///esigibilità immediata
        ///</summary>
        [XmlEnum("I")]
        [Description("esigibilità immediata")]
        I,
        
        /// <summary>
        ///scissione dei pagamenti
        ///</summary>
        [XmlEnum("S")]
        [Description("scissione dei pagamenti")]
        S,
    }
}
