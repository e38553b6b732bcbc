namespace Lorrenix.Infrastructure.Invoice.Xml.Models
{
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Xml.Serialization;
    
    
    [Serializable()]
    [GeneratedCode("XmlSchemaClassGenerator", "3.0.1270.0")]
    [XmlType("TipoScontoMaggiorazioneType", Namespace="http://ivaservizi.agenziaentrate.gov.it/docs/xsd/fatture/v1.2")]
    public enum TipoScontoMaggiorazioneType {
        
        /// <summary>
        ///SC = Sconto
        ///</summary>
        [XmlEnum("SC")]
        [Description("SC = Sconto")]
        Sc,
        
        /// <summary>
        ///MG = Maggiorazione
        ///</summary>
        [XmlEnum("MG")]
        [Description("MG = Maggiorazione")]
        Mg,
    }
}
