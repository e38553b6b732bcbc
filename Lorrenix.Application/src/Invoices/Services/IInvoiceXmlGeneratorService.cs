/*
 * Contract returning generated XML text for an Invoice entity, or an error.
 */
using ErrorOr;
using Lorrenix.Domain.Invoices;

namespace Lorrenix.Application.Invoices.Services;

public interface IInvoiceXmlGeneratorService
{
    ErrorOr<string> GenerateAndAttach(Invoice invoice);
}
