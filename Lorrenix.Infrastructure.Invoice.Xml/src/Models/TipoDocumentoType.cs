namespace Lorrenix.Infrastructure.Invoice.Xml.Models
{
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Xml.Serialization;
    
    
    [Serializable()]
    [GeneratedCode("XmlSchemaClassGenerator", "3.0.1270.0")]
    [XmlType("TipoDocumentoType", Namespace="http://ivaservizi.agenziaentrate.gov.it/docs/xsd/fatture/v1.2")]
    public enum TipoDocumentoType {
        
        /// <summary>
        ///Fattura
        ///</summary>
        [XmlEnum("TD01")]
        [Description("Fattura")]
        Td01,
        
        /// <summary>
        ///Acconto / anticipo su fattura
        ///</summary>
        [XmlEnum("TD02")]
        [Description("Acconto / anticipo su fattura")]
        Td02,
        
        /// <summary>
        ///Acconto / anticipo su parcella
        ///</summary>
        [XmlEnum("TD03")]
        [Description("Acconto / anticipo su parcella")]
        Td03,
        
        /// <summary>
        ///Nota di credito
        ///</summary>
        [XmlEnum("TD04")]
        [Description("Nota di credito")]
        Td04,
        
        /// <summary>
        ///Nota di debito
        ///</summary>
        [XmlEnum("TD05")]
        [Description("Nota di debito")]
        Td05,
        
        /// <summary>
        ///Parcella
        ///</summary>
        [XmlEnum("TD06")]
        [Description("Parcella")]
        Td06,
        
        /// <summary>
        ///Integrazione fattura reverse charge interno
        ///</summary>
        [XmlEnum("TD16")]
        [Description("Integrazione fattura reverse charge interno")]
        Td16,
        
        /// <summary>
        ///Integrazione/autofattura per acquisto servizi dall&apos;estero
        ///</summary>
        [XmlEnum("TD17")]
        [Description("Integrazione/autofattura per acquisto servizi dall\'estero")]
        Td17,
        
        /// <summary>
        ///Integrazione per acquisto di beni intracomunitari
        ///</summary>
        [XmlEnum("TD18")]
        [Description("Integrazione per acquisto di beni intracomunitari")]
        Td18,
        
        /// <summary>
        ///Integrazione/autofattura per acquisto di beni ex art.17 c.2 DPR 633/72
        ///</summary>
        [XmlEnum("TD19")]
        [Description("Integrazione/autofattura per acquisto di beni ex art.17 c.2 DPR 633/72")]
        Td19,
        
        /// <summary>
        ///Autofattura per regolarizzazione e integrazione delle fatture (ex art. 6 c.9-bis d.lgs. 471/97 o art.46 c.5 D.L. 331/93)
        ///</summary>
        [XmlEnum("TD20")]
        [Description("Autofattura per regolarizzazione e integrazione delle fatture (ex art. 6 c.9-bis d.lgs. 471/97 o art.46 c.5 D.L. 331/93)")]
        Td20,
        
        /// <summary>
        ///Autofattura per splafonamento
        ///</summary>
        [XmlEnum("TD21")]
        [Description("Autofattura per splafonamento")]
        Td21,
        
        /// <summary>
        ///Estrazione benida Deposito IVA
        ///</summary>
        [XmlEnum("TD22")]
        [Description("Estrazione benida Deposito IVA")]
        Td22,
        
        /// <summary>
        ///Estrazione beni da Deposito IVA con versamento dell&apos;IVA
        ///</summary>
        [XmlEnum("TD23")]
        [Description("Estrazione beni da Deposito IVA con versamento dell\'IVA")]
        Td23,
        
        /// <summary>
        ///Fattura differita di cui all&apos;art.21, comma 4, terzo periodo lett. a) DPR 633/72
        ///</summary>
        [XmlEnum("TD24")]
        [Description("Fattura differita di cui all\'art.21, comma 4, terzo periodo lett. a) DPR 633/72")]
        Td24,
        
        /// <summary>
        ///Fattura differita di cui all&apos;art.21, comma 4, terzo periodo lett. b) DPR 633/72
        ///</summary>
        [XmlEnum("TD25")]
        [Description("Fattura differita di cui all\'art.21, comma 4, terzo periodo lett. b) DPR 633/72")]
        Td25,
        
        /// <summary>
        ///Cessione di beni ammortizzabili e per passaggi interni (ex art.36 DPR 633/72)
        ///</summary>
        [XmlEnum("TD26")]
        [Description("Cessione di beni ammortizzabili e per passaggi interni (ex art.36 DPR 633/72)")]
        Td26,
        
        /// <summary>
        ///Fattura per autoconsumo o per cessioni gratuite senza rivalsa
        ///</summary>
        [XmlEnum("TD27")]
        [Description("Fattura per autoconsumo o per cessioni gratuite senza rivalsa")]
        Td27,
        
        /// <summary>
        ///Acquisti da San Marino con IVA (fattura cartacea)
        ///</summary>
        [XmlEnum("TD28")]
        [Description("Acquisti da San Marino con IVA (fattura cartacea)")]
        Td28,
        
        /// <summary>
        ///Comunicazione per omessa o irregolare fatturazione da parte del cedente/prestatore italiano (art. 6, comma 8, D.Lgs. 471/97)
        ///</summary>
        [XmlEnum("TD29")]
        [Description("Comunicazione per omessa o irregolare fatturazione da parte del cedente/prestatore italiano (art. 6, comma 8, D.Lgs. 471/97)")]
        Td29,
    }
}
