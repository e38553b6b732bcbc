namespace Lorrenix.Infrastructure.Invoice.Xml.Models
{
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Xml.Serialization;
    
    
    [Serializable()]
    [GeneratedCode("XmlSchemaClassGenerator", "3.0.1270.0")]
    [XmlType("NaturaType", Namespace="http://ivaservizi.agenziaentrate.gov.it/docs/xsd/fatture/v1.2")]
    public enum NaturaType {
        
        /// <summary>
        ///Escluse ex. art. 15 del D.P.R. 633/1972
        ///</summary>
        [Description("Escluse ex. art. 15 del D.P.R. 633/1972")]
        N1,
        
        /// <summary>
        ///Non soggette
        ///</summary>
        [Description("Non soggette")]
        N2,
        
        /// <summary>
        ///Non soggette ad IVA ai sensi degli artt. da 7 a 7-septies del DPR 633/72
        ///</summary>
        [XmlEnum("N2.1")]
        [Description("Non soggette ad IVA ai sensi degli artt. da 7 a 7-septies del DPR 633/72")]
        N21,
        
        /// <summary>
        ///Non soggette - altri casi
        ///</summary>
        [XmlEnum("N2.2")]
        [Description("Non soggette - altri casi")]
        N22,
        
        /// <summary>
        ///Non imponibili
        ///</summary>
        [Description("Non imponibili")]
        N3,
        
        /// <summary>
        ///Non Imponibili - esportazioni
        ///</summary>
        [XmlEnum("N3.1")]
        [Description("Non Imponibili - esportazioni")]
        N31,
        
        /// <summary>
        ///Non Imponibili - cessioni intracomunitarie
        ///</summary>
        [XmlEnum("N3.2")]
        [Description("Non Imponibili - cessioni intracomunitarie")]
        N32,
        
        /// <summary>
        ///Non Imponibili - cessioni verso San Marino
        ///</summary>
        [XmlEnum("N3.3")]
        [Description("Non Imponibili - cessioni verso San Marino")]
        N33,
        
        /// <summary>
        ///Non Imponibili - operazioni assimilate alle cessioni all&apos;esportazione
        ///</summary>
        [XmlEnum("N3.4")]
        [Description("Non Imponibili - operazioni assimilate alle cessioni all\'esportazione")]
        N34,
        
        /// <summary>
        ///Non Imponibili - a seguito di dichiarazioni d&apos;intento
        ///</summary>
        [XmlEnum("N3.5")]
        [Description("Non Imponibili - a seguito di dichiarazioni d\'intento")]
        N35,
        
        /// <summary>
        ///Non Imponibili - altre operazioni che non concorrono alla formazione del plafond
        ///</summary>
        [XmlEnum("N3.6")]
        [Description("Non Imponibili - altre operazioni che non concorrono alla formazione del plafond")]
        N36,
        
        /// <summary>
        ///Esenti
        ///</summary>
        [Description("Esenti")]
        N4,
        
        /// <summary>
        ///Regime del margine/IVA non esposta in fattura
        ///</summary>
        [Description("Regime del margine/IVA non esposta in fattura")]
        N5,
        
        /// <summary>
        ///Inversione contabile (per le operazioni in reverse charge ovvero nei casi di autofatturazione per acquisti extra UE di servizi ovvero per importazioni di beni nei soli casi previsti)
        ///</summary>
        [Description("Inversione contabile (per le operazioni in reverse charge ovvero nei casi di autofatturazione per acquisti extra UE di servizi ovvero per importazioni di beni nei soli casi previsti)")]
        N6,
        
        /// <summary>
        ///Inversione contabile - cessione di rottami e altri materiali di recupero
        ///</summary>
        [XmlEnum("N6.1")]
        [Description("Inversione contabile - cessione di rottami e altri materiali di recupero")]
        N61,
        
        /// <summary>
        ///Inversione contabile - cessione di oro e argento ai sensi della legge 7/2000 nonché di oreficeria usata ad OPO
        ///</summary>
        [XmlEnum("N6.2")]
        [Description("Inversione contabile - cessione di oro e argento ai sensi della legge 7/2000 nonché di oreficeria usata ad OPO")]
        N62,
        
        /// <summary>
        ///Inversione contabile - subappalto nel settore edile
        ///</summary>
        [XmlEnum("N6.3")]
        [Description("Inversione contabile - subappalto nel settore edile")]
        N63,
        
        /// <summary>
        ///Inversione contabile - cessione di fabbricati
        ///</summary>
        [XmlEnum("N6.4")]
        [Description("Inversione contabile - cessione di fabbricati")]
        N64,
        
        /// <summary>
        ///Inversione contabile - cessione di telefoni cellulari
        ///</summary>
        [XmlEnum("N6.5")]
        [Description("Inversione contabile - cessione di telefoni cellulari")]
        N65,
        
        /// <summary>
        ///Inversione contabile - cessione di prodotti elettronici
        ///</summary>
        [XmlEnum("N6.6")]
        [Description("Inversione contabile - cessione di prodotti elettronici")]
        N66,
        
        /// <summary>
        ///Inversione contabile - prestazioni comparto edile e settori connessi
        ///</summary>
        [XmlEnum("N6.7")]
        [Description("Inversione contabile - prestazioni comparto edile e settori connessi")]
        N67,
        
        /// <summary>
        ///Inversione contabile - operazioni settore energetico
        ///</summary>
        [XmlEnum("N6.8")]
        [Description("Inversione contabile - operazioni settore energetico")]
        N68,
        
        /// <summary>
        ///Inversione contabile - altri casi
        ///</summary>
        [XmlEnum("N6.9")]
        [Description("Inversione contabile - altri casi")]
        N69,
        
        /// <summary>
        ///IVA assolta in altro stato UE (prestazione di servizi di telecomunicazioni, tele-radiodiffusione ed elettronici ex art. 7-octies lett. a, b, art. 74-sexies DPR 633/72)
        ///</summary>
        [Description("IVA assolta in altro stato UE (prestazione di servizi di telecomunicazioni, tele-radiodiffusione ed elettronici ex art. 7-octies lett. a, b, art. 74-sexies DPR 633/72)")]
        N7,
    }
}
