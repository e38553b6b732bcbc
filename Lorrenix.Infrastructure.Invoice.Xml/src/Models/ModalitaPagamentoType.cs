namespace Lorrenix.Infrastructure.Invoice.Xml.Models
{
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Xml.Serialization;
    
    
    [Serializable()]
    [GeneratedCode("XmlSchemaClassGenerator", "3.0.1270.0")]
    [XmlType("ModalitaPagamentoType", Namespace="http://ivaservizi.agenziaentrate.gov.it/docs/xsd/fatture/v1.2")]
    public enum ModalitaPagamentoType {
        
        /// <summary>
        ///contanti
        ///</summary>
        [XmlEnum("MP01")]
        [Description("contanti")]
        Mp01,
        
        /// <summary>
        ///assegno
        ///</summary>
        [XmlEnum("MP02")]
        [Description("assegno")]
        Mp02,
        
        /// <summary>
        ///assegno circolare
        ///</summary>
        [XmlEnum("MP03")]
        [Description("assegno circolare")]
        Mp03,
        
        /// <summary>
        ///contanti presso Tesoreria
        ///</summary>
        [XmlEnum("MP04")]
        [Description("contanti presso Tesoreria")]
        Mp04,
        
        /// <summary>
        ///bonifico
        ///</summary>
        [XmlEnum("MP05")]
        [Description("bonifico")]
        Mp05,
        
        /// <summary>
        ///vaglia cambiario
        ///</summary>
        [XmlEnum("MP06")]
        [Description("vaglia cambiario")]
        Mp06,
        
        /// <summary>
        ///bollettino bancario
        ///</summary>
        [XmlEnum("MP07")]
        [Description("bollettino bancario")]
        Mp07,
        
        /// <summary>
        ///carta di pagamento
        ///</summary>
        [XmlEnum("MP08")]
        [Description("carta di pagamento")]
        Mp08,
        
        /// <summary>
        ///RID
        ///</summary>
        [XmlEnum("MP09")]
        [Description("RID")]
        Mp09,
        
        /// <summary>
        ///RID utenze
        ///</summary>
        [XmlEnum("MP10")]
        [Description("RID utenze")]
        Mp10,
        
        /// <summary>
        ///RID veloce
        ///</summary>
        [XmlEnum("MP11")]
        [Description("RID veloce")]
        Mp11,
        
        /// <summary>
        ///RIBA
        ///</summary>
        [XmlEnum("MP12")]
        [Description("RIBA")]
        Mp12,
        
        /// <summary>
        ///MAV
        ///</summary>
        [XmlEnum("MP13")]
        [Description("MAV")]
        Mp13,
        
        /// <summary>
        ///quietanza erario
        ///</summary>
        [XmlEnum("MP14")]
        [Description("quietanza erario")]
        Mp14,
        
        /// <summary>
        ///giroconto su conti di contabilità speciale
        ///</summary>
        [XmlEnum("MP15")]
        [Description("giroconto su conti di contabilità speciale")]
        Mp15,
        
        /// <summary>
        ///domiciliazione bancaria
        ///</summary>
        [XmlEnum("MP16")]
        [Description("domiciliazione bancaria")]
        Mp16,
        
        /// <summary>
        ///domiciliazione postale
        ///</summary>
        [XmlEnum("MP17")]
        [Description("domiciliazione postale")]
        Mp17,
        
        /// <summary>
        ///bollettino di c/c postale
        ///</summary>
        [XmlEnum("MP18")]
        [Description("bollettino di c/c postale")]
        Mp18,
        
        /// <summary>
        ///SEPA Direct Debit
        ///</summary>
        [XmlEnum("MP19")]
        [Description("SEPA Direct Debit")]
        Mp19,
        
        /// <summary>
        ///SEPA Direct Debit CORE
        ///</summary>
        [XmlEnum("MP20")]
        [Description("SEPA Direct Debit CORE")]
        Mp20,
        
        /// <summary>
        ///SEPA Direct Debit B2B
        ///</summary>
        [XmlEnum("MP21")]
        [Description("SEPA Direct Debit B2B")]
        Mp21,
        
        /// <summary>
        ///Trattenuta su somme già riscosse
        ///</summary>
        [XmlEnum("MP22")]
        [Description("Trattenuta su somme già riscosse")]
        Mp22,
        
        /// <summary>
        ///PagoPA
        ///</summary>
        [XmlEnum("MP23")]
        [Description("PagoPA")]
        Mp23,
    }
}
