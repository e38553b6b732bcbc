namespace Lorrenix.Infrastructure.Invoice.Xml.Models
{
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Xml.Serialization;
    
    
    [Serializable()]
    [GeneratedCode("XmlSchemaClassGenerator", "3.0.1270.0")]
    [XmlType("TipoCessionePrestazioneType", Namespace="http://ivaservizi.agenziaentrate.gov.it/docs/xsd/fatture/v1.2")]
    public enum TipoCessionePrestazioneType {
        
        /// <summary>
        ///Sconto
        ///</summary>
        [XmlEnum("SC")]
        [Description("Sconto")]
        Sc,
        
        /// <summary>
        ///Premio
        ///</summary>
        [XmlEnum("PR")]
        [Description("Premio")]
        Pr,
        
        /// <summary>
        ///Abbuono
        ///</summary>
        [XmlEnum("AB")]
        [Description("Abbuono")]
        Ab,
        
        /// <summary>
        ///Spesa accessoria
        ///</summary>
        [XmlEnum("AC")]
        [Description("Spesa accessoria")]
        Ac,
    }
}
