using ErrorOr;
using Lorrenix.Application.Invoices.Services;
using Lorrenix.Domain.Invoices;
using Lorrenix.Infrastructure.Invoice.Xml.Models;

namespace Lorrenix.Infrastructure.Invoice.Xml.Services;

/// <summary>
/// Implementazione di <see cref="IInvoiceXmlGeneratorService"/>.
/// Only generates XML from Invoice data, no I/O operations.
/// </summary>
public sealed class InvoiceXmlGeneratorService : IInvoiceXmlGeneratorService
{
    // Services Definition
    private readonly IInvoiceXmlService _xmlService;

    #region Constructors

    /// <summary>
    /// Constructor of <see cref="InvoiceXmlGeneratorService"/>.
    /// </summary>
    /// <param name="xmlService">Xml  service.</param>
    public InvoiceXmlGeneratorService(IInvoiceXmlService xmlService)
    {
        _xmlService = xmlService;
    }

    #endregion Constructors

    // Methods
    #region Invoice Xml Generation

    /// <summary>
    /// Crea l'XML della fattura e lo attacca immediatamente ad Invoice.
    /// </summary>
    /// <param name="invoice">Fattura da trasformare.</param>
    /// <returns>XML creato o un result con Error.</returns>
    public ErrorOr<string> GenerateAndAttach(Domain.Invoices.Invoice invoice)
    {
        // Mapping runs first so that an invoice that cannot be mapped stops here, before anything
        // is serialized or attached.
        var invoiceTransform = InvoiceToFatturaMapper.Map(invoice);

        if (invoiceTransform.IsError)
            return invoiceTransform.Errors;
        // Serialization errors are passed back as they come, and the invoice stays without XML.
        var serializeXml = _xmlService.Serialize(invoiceTransform.Value);
        if (serializeXml.IsError)
            return serializeXml.Errors;

        // Attacca subito l'XML all'aggregate
        invoice.AttachXml(serializeXml.Value);
        // The string returned is the same one just attached, so the caller and the invoice hold
        // identical XML.
        return serializeXml.Value;
    }

    #endregion Invoice Xml Generation
}
