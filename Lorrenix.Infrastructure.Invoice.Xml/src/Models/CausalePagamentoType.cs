namespace Lorrenix.Infrastructure.Invoice.Xml.Models
{
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Xml.Serialization;
    
    
    [Serializable()]
    [GeneratedCode("XmlSchemaClassGenerator", "3.0.1270.0")]
    [XmlType("CausalePagamentoType", Namespace="http://ivaservizi.agenziaentrate.gov.it/docs/xsd/fatture/v1.2")]
    public enum CausalePagamentoType {
        
        /// <summary>
        ///Causale A (decodifica come da modello CU)
        ///</summary>
        [XmlEnum("A")]
        [Description("Causale A (decodifica come da modello CU)")]
        A,
        
        /// <summary>
        ///Causale B (decodifica come da modello CU)
        ///</summary>
        [XmlEnum("B")]
        [Description("Causale B (decodifica come da modello CU)")]
        B,
        
        /// <summary>
        ///Causale C (decodifica come da modello CU)
        ///</summary>
        [XmlEnum("C")]
        [Description("Causale C (decodifica come da modello CU)")]
        C,
        
        /// <summary>
        ///Causale D (decodifica come da modello CU)
        ///</summary>
        [XmlEnum("D")]
        [Description("Causale D (decodifica come da modello CU)")]
        D,
        
        /// <summary>
        ///Causale E (decodifica come da modello CU)
        ///</summary>
        [XmlEnum("E")]
        [Description("Causale E (decodifica come da modello CU)")]
        E,
        
        /// <summary>
        ///Causale G (decodifica come da modello CU)
        ///</summary>
        [XmlEnum("G")]
        [Description("Causale G (decodifica come da modello CU)")]
        G,
        
        /// <summary>
        ///Causale H (decodifica come da modello CU)
        ///</summary>
        [XmlEnum("H")]
        [Description("Causale H (decodifica come da modello CU)")]
        H,
        
        /// <summary>
        ///Causale I (decodifica come da modello CU)
        ///</summary>
        [XmlEnum("I")]
        [Description("Causale I (decodifica come da modello CU)")]
        I,
        
        /// <summary>
        ///Causale L (decodifica come da modello CU)
        ///</summary>
        [XmlEnum("L")]
        [Description("Causale L (decodifica come da modello CU)")]
        L,
        
        /// <summary>
        ///Causale L1 (decodifica come da modello CU)
        ///</summary>
        [XmlEnum("L1")]
        [Description("Causale L1 (decodifica come da modello CU)")]
        L1,
        
        /// <summary>
        ///Causale M (decodifica come da modello CU)
        ///</summary>
        [XmlEnum("M")]
        [Description("Causale M (decodifica come da modello CU)")]
        M,
        
        /// <summary>
        ///Causale M1 (decodifica come da modello CU)
        ///</summary>
        [XmlEnum("M1")]
        [Description("Causale M1 (decodifica come da modello CU)")]
        M1,
        
        /// <summary>
        ///Causale M2 (decodifica come da modello CU)
        ///</summary>
        [XmlEnum("M2")]
        [Description("Causale M2 (decodifica come da modello CU)")]
        M2,
        
        /// <summary>
        ///Causale N (decodifica come da modello CU)
        ///</summary>
        [XmlEnum("N")]
        [Description("Causale N (decodifica come da modello CU)")]
        N,
        
        /// <summary>
        ///Causale O (decodifica come da modello CU)
        ///</summary>
        [XmlEnum("O")]
        [Description("Causale O (decodifica come da modello CU)")]
        O,
        
        /// <summary>
        ///Causale O1 (decodifica come da modello CU)
        ///</summary>
        [XmlEnum("O1")]
        [Description("Causale O1 (decodifica come da modello CU)")]
        O1,
        
        /// <summary>
        ///Causale P (decodifica come da modello CU)
        ///</summary>
        [XmlEnum("P")]
        [Description("Causale P (decodifica come da modello CU)")]
        P,
        
        /// <summary>
        ///Causale Q (decodifica come da modello CU)
        ///</summary>
        [XmlEnum("Q")]
        [Description("Causale Q (decodifica come da modello CU)")]
        Q,
        
        /// <summary>
        ///Causale R (decodifica come da modello CU)
        ///</summary>
        [XmlEnum("R")]
        [Description("Causale R (decodifica come da modello CU)")]
        R,
        
        /// <summary>
        ///Causale S (decodifica come da modello CU)
        ///</summary>
        [XmlEnum("S")]
        [Description("Causale S (decodifica come da modello CU)")]
        S,
        
        /// <summary>
        ///Causale T (decodifica come da modello CU)
        ///</summary>
        [XmlEnum("T")]
        [Description("Causale T (decodifica come da modello CU)")]
        T,
        
        /// <summary>
        ///Causale U (decodifica come da modello CU)
        ///</summary>
        [XmlEnum("U")]
        [Description("Causale U (decodifica come da modello CU)")]
        U,
        
        /// <summary>
        ///Causale V (decodifica come da modello CU)
        ///</summary>
        [XmlEnum("V")]
        [Description("Causale V (decodifica come da modello CU)")]
        V,
        
        /// <summary>
        ///Causale V1 (decodifica come da modello CU)
        ///</summary>
        [XmlEnum("V1")]
        [Description("Causale V1 (decodifica come da modello CU)")]
        V1,
        
        /// <summary>
        ///Causale V2 (decodifica come da modello CU)
        ///</summary>
        [XmlEnum("V2")]
        [Description("Causale V2 (decodifica come da modello CU)")]
        V2,
        
        /// <summary>
        ///Causale W (decodifica come da modello CU)
        ///</summary>
        [XmlEnum("W")]
        [Description("Causale W (decodifica come da modello CU)")]
        W,
        
        /// <summary>
        ///Causale X (decodifica come da modello CU)
        ///</summary>
        [XmlEnum("X")]
        [Description("Causale X (decodifica come da modello CU)")]
        X,
        
        /// <summary>
        ///Causale Y (decodifica come da modello CU)
        ///</summary>
        [XmlEnum("Y")]
        [Description("Causale Y (decodifica come da modello CU)")]
        Y,
        
        /// <summary>
        ///Causale Z (decodifica come da modello CU)
        ///</summary>
        [XmlEnum("Z")]
        [Description("Causale Z (decodifica come da modello CU)")]
        Z,
        
        /// <summary>
        ///Causale ZO (decodifica come da modello CU)
        ///</summary>
        [XmlEnum("ZO")]
        [Description("Causale ZO (decodifica come da modello CU)")]
        Zo,
    }
}
