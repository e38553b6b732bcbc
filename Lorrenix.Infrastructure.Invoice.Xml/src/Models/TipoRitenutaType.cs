namespace Lorrenix.Infrastructure.Invoice.Xml.Models
{
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Xml.Serialization;

    
    [Serializable()]
    [GeneratedCode("XmlSchemaClassGenerator", "3.0.1270.0")]
    [XmlType("TipoRitenutaType", Namespace="http://ivaservizi.agenziaentrate.gov.it/docs/xsd/fatture/v1.2")]
    public enum TipoRitenutaType {
        
        /// <summary>
        ///Ritenuta di acconto persone fisiche
        ///</summary>
        [XmlEnum("RT01")]
        [Description("Ritenuta di acconto persone fisiche")]
        Rt01,
        
        /// <summary>
        ///Ritenuta di acconto persone giuridiche
        ///</summary>
        [XmlEnum("RT02")]
        [Description("Ritenuta di acconto persone giuridiche")]
        Rt02,
        
        /// <summary>
        ///Contributo INPS
        ///</summary>
        [XmlEnum("RT03")]
        [Description("Contributo INPS")]
        Rt03,
        
        /// <summary>
        ///Contributo ENASARCO
        ///</summary>
        [XmlEnum("RT04")]
        [Description("Contributo ENASARCO")]
        Rt04,
        
        /// <summary>
        ///Contributo ENPAM
        ///</summary>
        [XmlEnum("RT05")]
        [Description("Contributo ENPAM")]
        Rt05,
        
        /// <summary>
        ///Altro contributo previdenziale
        ///</summary>
        [XmlEnum("RT06")]
        [Description("Altro contributo previdenziale")]
        Rt06,
    }
}
