using ErrorOr;
using Lorrenix.Application.Invoices.Services;

namespace Lorrenix.Infrastructure.Invoice.Xml.Services;

/// <summary>
/// Implementazione di <see cref="IInvoiceXmlValidationService"/>: valida l'XML contro lo schema
/// FatturaPA tramite <see cref="IInvoiceXmlService"/>.
/// </summary>
public sealed class InvoiceXmlValidationService : IInvoiceXmlValidationService
{
    private readonly IInvoiceXmlService _xmlService;

    public InvoiceXmlValidationService(IInvoiceXmlService xmlService)
    {
        _xmlService = xmlService;
    }

    public ErrorOr<Success> Validate(string xmlContent) => _xmlService.Validate(xmlContent);
}
