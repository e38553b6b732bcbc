namespace Lorrenix.Infrastructure.Invoice.Xml.Models
{
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Xml.Serialization;
    
    
    [Serializable()]
    [GeneratedCode("XmlSchemaClassGenerator", "3.0.1270.0")]
    [XmlType("CondizioniPagamentoType", Namespace="http://ivaservizi.agenziaentrate.gov.it/docs/xsd/fatture/v1.2")]
    public enum CondizioniPagamentoType {
        
        /// <summary>
        ///pagamento a rate
        ///</summary>
        [XmlEnum("TP01")]
        [Description("pagamento a rate")]
        Tp01,
        
        /// <summary>
        ///pagamento completo
        ///</summary>
        [XmlEnum("TP02")]
        [Description("pagamento completo")]
        Tp02,
        
        /// <summary>
        ///anticipo
        ///</summary>
        [XmlEnum("TP03")]
        [Description("anticipo")]
        Tp03,
    }
}
