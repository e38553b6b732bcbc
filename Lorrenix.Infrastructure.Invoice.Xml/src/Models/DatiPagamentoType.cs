namespace Lorrenix.Infrastructure.Invoice.Xml.Models;

[System.CodeDom.Compiler.GeneratedCodeAttribute("XmlSchemaClassGenerator", "3.0.1270.0")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute("DatiPagamentoType", Namespace="http://ivaservizi.agenziaentrate.gov.it/docs/xsd/fatture/v1.2")]
[System.ComponentModel.DescriptionAttribute("Blocco relativo ai dati di Pagamento della Fattura Elettronica")]
public class DatiPagamentoType
{
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    private System.Collections.ObjectModel.Collection<DettaglioPagamentoType> _dettaglioPagamento;

    [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
    [System.Xml.Serialization.XmlElementAttribute("CondizioniPagamento", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public CondizioniPagamentoType CondizioniPagamento { get; set; }

    [System.Xml.Serialization.XmlElementAttribute("DettaglioPagamento", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
    public System.Collections.ObjectModel.Collection<DettaglioPagamentoType> DettaglioPagamento
    {
        get
        {
            return this._dettaglioPagamento;
        }
        private set
        {
            this._dettaglioPagamento = value;
        }
    }

    public DatiPagamentoType()
    {
        this._dettaglioPagamento = new System.Collections.ObjectModel.Collection<DettaglioPagamentoType>();
    }
}
