namespace Lorrenix.Infrastructure.Invoice.Xml.Models
{
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Xml.Serialization;
    
    
    [Serializable()]
    [GeneratedCode("XmlSchemaClassGenerator", "3.0.1270.0")]
    [XmlType("TipoCassaType", Namespace="http://ivaservizi.agenziaentrate.gov.it/docs/xsd/fatture/v1.2")]
    public enum TipoCassaType {
        
        /// <summary>
        ///Cassa nazionale previdenza e assistenza avvocati e procuratori legali
        ///</summary>
        [XmlEnum("TC01")]
        [Description("Cassa nazionale previdenza e assistenza avvocati e procuratori legali")]
        Tc01,
        
        /// <summary>
        ///Cassa previdenza dottori commercialisti
        ///</summary>
        [XmlEnum("TC02")]
        [Description("Cassa previdenza dottori commercialisti")]
        Tc02,
        
        /// <summary>
        ///Cassa previdenza e assistenza geometri
        ///</summary>
        [XmlEnum("TC03")]
        [Description("Cassa previdenza e assistenza geometri")]
        Tc03,
        
        /// <summary>
        ///Cassa nazionale previdenza e assistenza ingegneri e architetti liberi professionisti
        ///</summary>
        [XmlEnum("TC04")]
        [Description("Cassa nazionale previdenza e assistenza ingegneri e architetti liberi professionisti")]
        Tc04,
        
        /// <summary>
        ///Cassa nazionale del notariato
        ///</summary>
        [XmlEnum("TC05")]
        [Description("Cassa nazionale del notariato")]
        Tc05,
        
        /// <summary>
        ///Cassa nazionale previdenza e assistenza ragionieri e periti commerciali
        ///</summary>
        [XmlEnum("TC06")]
        [Description("Cassa nazionale previdenza e assistenza ragionieri e periti commerciali")]
        Tc06,
        
        /// <summary>
        ///Ente nazionale assistenza agenti e rappresentanti di commercio (ENASARCO)
        ///</summary>
        [XmlEnum("TC07")]
        [Description("Ente nazionale assistenza agenti e rappresentanti di commercio (ENASARCO)")]
        Tc07,
        
        /// <summary>
        ///Ente nazionale previdenza e assistenza consulenti del lavoro (ENPACL)
        ///</summary>
        [XmlEnum("TC08")]
        [Description("Ente nazionale previdenza e assistenza consulenti del lavoro (ENPACL)")]
        Tc08,
        
        /// <summary>
        ///Ente nazionale previdenza e assistenza medici (ENPAM)
        ///</summary>
        [XmlEnum("TC09")]
        [Description("Ente nazionale previdenza e assistenza medici (ENPAM)")]
        Tc09,
        
        /// <summary>
        ///Ente nazionale previdenza e assistenza farmacisti (ENPAF)
        ///</summary>
        [XmlEnum("TC10")]
        [Description("Ente nazionale previdenza e assistenza farmacisti (ENPAF)")]
        Tc10,
        
        /// <summary>
        ///Ente nazionale previdenza e assistenza veterinari (ENPAV)
        ///</summary>
        [XmlEnum("TC11")]
        [Description("Ente nazionale previdenza e assistenza veterinari (ENPAV)")]
        Tc11,
        
        /// <summary>
        ///Ente nazionale previdenza e assistenza impiegati dell&apos;agricoltura (ENPAIA)
        ///</summary>
        [XmlEnum("TC12")]
        [Description("Ente nazionale previdenza e assistenza impiegati dell\'agricoltura (ENPAIA)")]
        Tc12,
        
        /// <summary>
        ///Fondo previdenza impiegati imprese di spedizione e agenzie marittime
        ///</summary>
        [XmlEnum("TC13")]
        [Description("Fondo previdenza impiegati imprese di spedizione e agenzie marittime")]
        Tc13,
        
        /// <summary>
        ///Istituto nazionale previdenza giornalisti italiani (INPGI)
        ///</summary>
        [XmlEnum("TC14")]
        [Description("Istituto nazionale previdenza giornalisti italiani (INPGI)")]
        Tc14,
        
        /// <summary>
        ///Opera nazionale assistenza orfani sanitari italiani (ONAOSI)
        ///</summary>
        [XmlEnum("TC15")]
        [Description("Opera nazionale assistenza orfani sanitari italiani (ONAOSI)")]
        Tc15,
        
        /// <summary>
        ///Cassa autonoma assistenza integrativa giornalisti italiani (CASAGIT)
        ///</summary>
        [XmlEnum("TC16")]
        [Description("Cassa autonoma assistenza integrativa giornalisti italiani (CASAGIT)")]
        Tc16,
        
        /// <summary>
        ///Ente previdenza periti industriali e periti industriali laureati (EPPI)
        ///</summary>
        [XmlEnum("TC17")]
        [Description("Ente previdenza periti industriali e periti industriali laureati (EPPI)")]
        Tc17,
        
        /// <summary>
        ///Ente previdenza e assistenza pluricategoriale (EPAP)
        ///</summary>
        [XmlEnum("TC18")]
        [Description("Ente previdenza e assistenza pluricategoriale (EPAP)")]
        Tc18,
        
        /// <summary>
        ///Ente nazionale previdenza e assistenza biologi (ENPAB)
        ///</summary>
        [XmlEnum("TC19")]
        [Description("Ente nazionale previdenza e assistenza biologi (ENPAB)")]
        Tc19,
        
        /// <summary>
        ///Ente nazionale previdenza e assistenza professione infermieristica (ENPAPI)
        ///</summary>
        [XmlEnum("TC20")]
        [Description("Ente nazionale previdenza e assistenza professione infermieristica (ENPAPI)")]
        Tc20,
        
        /// <summary>
        ///Ente nazionale previdenza e assistenza psicologi (ENPAP)
        ///</summary>
        [XmlEnum("TC21")]
        [Description("Ente nazionale previdenza e assistenza psicologi (ENPAP)")]
        Tc21,
        
        /// <summary>
        ///INPS
        ///</summary>
        [XmlEnum("TC22")]
        [Description("INPS")]
        Tc22,
    }
}
