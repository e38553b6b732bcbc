namespace Lorrenix.Infrastructure.Invoice.Xml.Models
{
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Xml.Serialization;
    
    
    [Serializable()]
    [GeneratedCode("XmlSchemaClassGenerator", "3.0.1270.0")]
    [XmlType("RegimeFiscaleType", Namespace="http://ivaservizi.agenziaentrate.gov.it/docs/xsd/fatture/v1.2")]
    public enum RegimeFiscaleType {
        
        /// <summary>
        ///Regime ordinario
        ///</summary>
        [XmlEnum("RF01")]
        [Description("Regime ordinario")]
        Rf01,
        
        /// <summary>
        ///Regime dei contribuenti minimi (art. 1,c.96-117, L. 244/2007)
        ///</summary>
        [XmlEnum("RF02")]
        [Description("Regime dei contribuenti minimi (art. 1,c.96-117, L. 244/2007)")]
        Rf02,
        
        /// <summary>
        ///Agricoltura e attività connesse e pesca (artt. 34 e 34-bis, D.P.R. 633/1972)
        ///</summary>
        [XmlEnum("RF04")]
        [Description("Agricoltura e attività connesse e pesca (artt. 34 e 34-bis, D.P.R. 633/1972)")]
        Rf04,
        
        /// <summary>
        ///Vendita sali e tabacchi (art. 74, c.1, D.P.R. 633/1972)
        ///</summary>
        [XmlEnum("RF05")]
        [Description("Vendita sali e tabacchi (art. 74, c.1, D.P.R. 633/1972)")]
        Rf05,
        
        /// <summary>
        ///Commercio dei fiammiferi (art. 74, c.1, D.P.R. 633/1972)
        ///</summary>
        [XmlEnum("RF06")]
        [Description("Commercio dei fiammiferi (art. 74, c.1, D.P.R. 633/1972)")]
        Rf06,
        
        /// <summary>
        ///Editoria (art. 74, c.1, D.P.R. 633/1972)
        ///</summary>
        [XmlEnum("RF07")]
        [Description("Editoria (art. 74, c.1, D.P.R. 633/1972)")]
        Rf07,
        
        /// <summary>
        ///Gestione di servizi di telefonia pubblica (art. 74, c.1, D.P.R. 633/1972)
        ///</summary>
        [XmlEnum("RF08")]
        [Description("Gestione di servizi di telefonia pubblica (art. 74, c.1, D.P.R. 633/1972)")]
        Rf08,
        
        /// <summary>
        ///Rivendita di documenti di trasporto pubblico e di sosta (art. 74, c.1, D.P.R. 633/1972)
        ///</summary>
        [XmlEnum("RF09")]
        [Description("Rivendita di documenti di trasporto pubblico e di sosta (art. 74, c.1, D.P.R. 633/1972)")]
        Rf09,
        
        /// <summary>
        ///Intrattenimenti, giochi e altre attività di cui alla tariffa allegata al D.P.R. 640/72 (art. 74, c.6, D.P.R. 633/1972)
        ///</summary>
        [XmlEnum("RF10")]
        [Description("Intrattenimenti, giochi e altre attività di cui alla tariffa allegata al D.P.R. 640/72 (art. 74, c.6, D.P.R. 633/1972)")]
        Rf10,
        
        /// <summary>
        ///Agenzie di viaggi e turismo (art. 74-ter, D.P.R. 633/1972)
        ///</summary>
        [XmlEnum("RF11")]
        [Description("Agenzie di viaggi e turismo (art. 74-ter, D.P.R. 633/1972)")]
        Rf11,
        
        /// <summary>
        ///Agriturismo (art. 5, c.2, L. 413/1991)
        ///</summary>
        [XmlEnum("RF12")]
        [Description("Agriturismo (art. 5, c.2, L. 413/1991)")]
        Rf12,
        
        /// <summary>
        ///Vendite a domicilio (art. 25-bis, c.6, D.P.R. 600/1973)
        ///</summary>
        [XmlEnum("RF13")]
        [Description("Vendite a domicilio (art. 25-bis, c.6, D.P.R. 600/1973)")]
        Rf13,
        
        /// <summary>
        ///Rivendita di beni usati, di oggetti d’arte, d’antiquariato o da collezione (art. 36, D.L. 41/1995)
        ///</summary>
        [XmlEnum("RF14")]
        [Description("Rivendita di beni usati, di oggetti d’arte, d’antiquariato o da collezione (art. 36, D.L. 41/1995)")]
        Rf14,
        
        /// <summary>
        ///Agenzie di vendite all’asta di oggetti d’arte, antiquariato o da collezione (art. 40-bis, D.L. 41/1995)
        ///</summary>
        [XmlEnum("RF15")]
        [Description("Agenzie di vendite all’asta di oggetti d’arte, antiquariato o da collezione (art. 40-bis, D.L. 41/1995)")]
        Rf15,
        
        /// <summary>
        ///IVA per cassa P.A. (art. 6, c.5, D.P.R. 633/1972)
        ///</summary>
        [XmlEnum("RF16")]
        [Description("IVA per cassa P.A. (art. 6, c.5, D.P.R. 633/1972)")]
        Rf16,
        
        /// <summary>
        ///IVA per cassa (art. 32-bis, D.L. 83/2012)
        ///</summary>
        [XmlEnum("RF17")]
        [Description("IVA per cassa (art. 32-bis, D.L. 83/2012)")]
        Rf17,
        
        /// <summary>
        ///Altro
        ///</summary>
        [XmlEnum("RF18")]
        [Description("Altro")]
        Rf18,
        
        /// <summary>
        ///Regime forfettario
        ///</summary>
        [XmlEnum("RF19")]
        [Description("Regime forfettario")]
        Rf19,
        
        /// <summary>
        ///Regime transfrontaliero di Franchigia IVA (Direttiva UE 2020/285)
        ///</summary>
        [XmlEnum("RF20")]
        [Description("Regime transfrontaliero di Franchigia IVA (Direttiva UE 2020/285)")]
        Rf20,
    }
}
