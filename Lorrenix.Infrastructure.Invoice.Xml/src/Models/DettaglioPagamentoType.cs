namespace Lorrenix.Infrastructure.Invoice.Xml.Models;

using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics;
using System.Xml.Schema;
using System.Xml.Serialization;

[Serializable]
[GeneratedCode("XmlSchemaClassGenerator", "3.0.1270.0")]
[DebuggerStepThrough]
[DesignerCategory("code")]
[XmlType("DettaglioPagamentoType", Namespace="http://ivaservizi.agenziaentrate.gov.it/docs/xsd/fatture/v1.2")]
public class DettaglioPagamentoType
{
    [XmlElement("Beneficiario", Form=XmlSchemaForm.Unqualified)]
    [RegularExpression(@"[\p{IsBasicLatin}\p{IsLatin-1Supplement}]{1,200}")]
    public string Beneficiario { get; set; }

    [XmlElement("ModalitaPagamento", Form=XmlSchemaForm.Unqualified)]
    [Required(AllowEmptyStrings=true)]
    public ModalitaPagamentoType ModalitaPagamento { get; set; }

    [XmlElement("DataRiferimentoTerminiPagamento", Form=XmlSchemaForm.Unqualified, DataType="date")]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public DateTime DataRiferimentoTerminiPagamentoValue { get; set; }

    [XmlIgnore]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool DataRiferimentoTerminiPagamentoValueSpecified { get; set; }

    [XmlIgnore]
    public DateTime? DataRiferimentoTerminiPagamento
    {
        get { return DataRiferimentoTerminiPagamentoValueSpecified ? DataRiferimentoTerminiPagamentoValue : null; }
        set
        {
            DataRiferimentoTerminiPagamentoValue = value.GetValueOrDefault();
            DataRiferimentoTerminiPagamentoValueSpecified = value.HasValue;
        }
    }

    [XmlElement("GiorniTerminiPagamento", Form=XmlSchemaForm.Unqualified)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public ushort GiorniTerminiPagamentoValue { get; set; }

    [XmlIgnore]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool GiorniTerminiPagamentoValueSpecified { get; set; }

    [XmlIgnore]
    public ushort? GiorniTerminiPagamento
    {
        get { return GiorniTerminiPagamentoValueSpecified ? GiorniTerminiPagamentoValue : null; }
        set
        {
            GiorniTerminiPagamentoValue = value.GetValueOrDefault();
            GiorniTerminiPagamentoValueSpecified = value.HasValue;
        }
    }

    [XmlElement("DataScadenzaPagamento", Form=XmlSchemaForm.Unqualified, DataType="date")]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public DateTime DataScadenzaPagamentoValue { get; set; }

    [XmlIgnore]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool DataScadenzaPagamentoValueSpecified { get; set; }

    [XmlIgnore]
    public DateTime? DataScadenzaPagamento
    {
        get { return DataScadenzaPagamentoValueSpecified ? DataScadenzaPagamentoValue : null; }
        set
        {
            DataScadenzaPagamentoValue = value.GetValueOrDefault();
            DataScadenzaPagamentoValueSpecified = value.HasValue;
        }
    }

    [XmlElement("ImportoPagamento", Form=XmlSchemaForm.Unqualified)]
    [Required(AllowEmptyStrings=true)]
    [RegularExpression(@"[\-]?[0-9]{1,11}\.[0-9]{2}")]
    public decimal ImportoPagamento { get; set; }

    [XmlElement("CodUfficioPostale", Form=XmlSchemaForm.Unqualified)]
    [RegularExpression(@"(\p{IsBasicLatin}{1,20})")]
    public string CodUfficioPostale { get; set; }

    [XmlElement("CognomeQuietanzante", Form=XmlSchemaForm.Unqualified)]
    [RegularExpression(@"[\p{IsBasicLatin}\p{IsLatin-1Supplement}]{1,60}")]
    public string CognomeQuietanzante { get; set; }

    [XmlElement("NomeQuietanzante", Form=XmlSchemaForm.Unqualified)]
    [RegularExpression(@"[\p{IsBasicLatin}\p{IsLatin-1Supplement}]{1,60}")]
    public string NomeQuietanzante { get; set; }

    [XmlElement("CFQuietanzante", Form=XmlSchemaForm.Unqualified)]
    [RegularExpression(@"[A-Z]{6}[0-9LMNPQRSTUV]{2}[ABCDEHLMPRST]{1}[0-9LMNPQRSTUV]{2}[A-Z]{1}[0-9LMNPQRSTUV]{3}[A-Z]{1}")]
    public string CfQuietanzante { get; set; }

    [XmlElement("TitoloQuietanzante", Form=XmlSchemaForm.Unqualified)]
    [RegularExpression(@"(\p{IsBasicLatin}{2,10})")]
    public string TitoloQuietanzante { get; set; }

    [XmlElement("IstitutoFinanziario", Form=XmlSchemaForm.Unqualified)]
    [RegularExpression(@"[\p{IsBasicLatin}\p{IsLatin-1Supplement}]{1,80}")]
    public string IstitutoFinanziario { get; set; }

    [XmlElement("IBAN", Form=XmlSchemaForm.Unqualified)]
    [RegularExpression(@"[a-zA-Z]{2}[0-9]{2}[a-zA-Z0-9]{11,30}")]
    public string Iban { get; set; }

    [XmlElement("ABI", Form=XmlSchemaForm.Unqualified)]
    [RegularExpression(@"[0-9][0-9][0-9][0-9][0-9]")]
    public string Abi { get; set; }

    [XmlElement("CAB", Form=XmlSchemaForm.Unqualified)]
    [RegularExpression(@"[0-9][0-9][0-9][0-9][0-9]")]
    public string Cab { get; set; }

    [XmlElement("BIC", Form=XmlSchemaForm.Unqualified)]
    [RegularExpression(@"[A-Z]{6}[A-Z2-9][A-NP-Z0-9]([A-Z0-9]{3}){0,1}")]
    public string Bic { get; set; }

    [XmlElement("ScontoPagamentoAnticipato", Form=XmlSchemaForm.Unqualified)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [RegularExpression(@"[\-]?[0-9]{1,11}\.[0-9]{2}")]
    public decimal ScontoPagamentoAnticipatoValue { get; set; }

    [XmlIgnore]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool ScontoPagamentoAnticipatoValueSpecified { get; set; }

    [XmlIgnore]
    public decimal? ScontoPagamentoAnticipato
    {
        get { return ScontoPagamentoAnticipatoValueSpecified ? ScontoPagamentoAnticipatoValue : null; }
        set
        {
            ScontoPagamentoAnticipatoValue = value.GetValueOrDefault();
            ScontoPagamentoAnticipatoValueSpecified = value.HasValue;
        }
    }

    [XmlElement("DataLimitePagamentoAnticipato", Form=XmlSchemaForm.Unqualified, DataType="date")]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public DateTime DataLimitePagamentoAnticipatoValue { get; set; }

    [XmlIgnore]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool DataLimitePagamentoAnticipatoValueSpecified { get; set; }

    [XmlIgnore]
    public DateTime? DataLimitePagamentoAnticipato
    {
        get { return DataLimitePagamentoAnticipatoValueSpecified ? DataLimitePagamentoAnticipatoValue : null; }
        set
        {
            DataLimitePagamentoAnticipatoValue = value.GetValueOrDefault();
            DataLimitePagamentoAnticipatoValueSpecified = value.HasValue;
        }
    }

    [XmlElement("PenalitaPagamentiRitardati", Form=XmlSchemaForm.Unqualified)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [RegularExpression(@"[\-]?[0-9]{1,11}\.[0-9]{2}")]
    public decimal PenalitaPagamentiRitardatiValue { get; set; }

    [XmlIgnore]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool PenalitaPagamentiRitardatiValueSpecified { get; set; }

    [XmlIgnore]
    public decimal? PenalitaPagamentiRitardati
    {
        get { return PenalitaPagamentiRitardatiValueSpecified ? PenalitaPagamentiRitardatiValue : null; }
        set
        {
            PenalitaPagamentiRitardatiValue = value.GetValueOrDefault();
            PenalitaPagamentiRitardatiValueSpecified = value.HasValue;
        }
    }

    [XmlElement("DataDecorrenzaPenale", Form=XmlSchemaForm.Unqualified, DataType="date")]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public DateTime DataDecorrenzaPenaleValue { get; set; }

    [XmlIgnore]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool DataDecorrenzaPenaleValueSpecified { get; set; }

    [XmlIgnore]
    public DateTime? DataDecorrenzaPenale
    {
        get { return DataDecorrenzaPenaleValueSpecified ? DataDecorrenzaPenaleValue : null; }
        set
        {
            DataDecorrenzaPenaleValue = value.GetValueOrDefault();
            DataDecorrenzaPenaleValueSpecified = value.HasValue;
        }
    }

    [XmlElement("CodicePagamento", Form=XmlSchemaForm.Unqualified)]
    [RegularExpression(@"(\p{IsBasicLatin}{1,60})")]
    public string CodicePagamento { get; set; }
}
