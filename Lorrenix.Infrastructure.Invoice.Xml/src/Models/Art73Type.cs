namespace Lorrenix.Infrastructure.Invoice.Xml.Models
{
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Xml.Serialization;
    
    
    [Serializable()]
    [GeneratedCode("XmlSchemaClassGenerator", "3.0.1270.0")]
    [XmlType("Art73Type", Namespace="http://ivaservizi.agenziaentrate.gov.it/docs/xsd/fatture/v1.2")]
    public enum Art73Type {
        
        /// <summary>
        ///SI = Documento emesso secondo modalità e termini stabiliti con DM ai sensi dell'art. 73 DPR 633/72
        ///</summary>
        [XmlEnum("SI")]
        [Description("SI = Documento emesso secondo modalità e termini stabiliti con DM ai sensi dell'art. 73 DPR 633/72")]
        Si,
    }
}
