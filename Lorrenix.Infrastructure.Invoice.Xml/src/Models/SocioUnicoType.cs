namespace Lorrenix.Infrastructure.Invoice.Xml.Models
{
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Xml.Serialization;
    
    
    [Serializable()]
    [GeneratedCode("XmlSchemaClassGenerator", "3.0.1270.0")]
    [XmlType("SocioUnicoType", Namespace="http://ivaservizi.agenziaentrate.gov.it/docs/xsd/fatture/v1.2")]
    public enum SocioUnicoType {
        
        /// <summary>
        ///socio unico
        ///</summary>
        [XmlEnum("SU")]
        [Description("socio unico")]
        Su,
        
        /// <summary>
        ///più soci
        ///</summary>
        [XmlEnum("SM")]
        [Description("più soci")]
        Sm,
    }
}
