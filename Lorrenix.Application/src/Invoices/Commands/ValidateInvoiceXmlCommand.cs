/*
 * Checks the FatturaPA XML already stored on an invoice. The handler loads the invoice by its ULID
 * id and refuses when no XML is present. Otherwise it hands the XML text to the validation service
 * and returns that service's result unchanged.
 */
using ErrorOr;
using Lorrenix.Application.Invoices.Services;
using Lorrenix.Domain.Invoices;
using Lorrenix.Domain.Repositories;
using Synaptrix;

namespace Lorrenix.Application.Invoices.Commands;

/// <summary>
/// Command to validate the FatturaPA XML of an invoice.
/// Requires the XML to have already been generated.
/// </summary>
public sealed record ValidateInvoiceXmlCommand(string InvoiceId) : IRequest<ErrorOr<Success>>;

/// <summary>
/// Handler for ValidateInvoiceXmlCommand.
/// </summary>
internal sealed class ValidateInvoiceXmlCommandHandler(
    IInvoiceRepository repository,
    IInvoiceXmlValidationService validationService)
    : IRequestHandler<ValidateInvoiceXmlCommand, ErrorOr<Success>>
{
    public async ValueTask<ErrorOr<Success>> Handle(ValidateInvoiceXmlCommand request, CancellationToken cancellationToken)
    {
        if (!Ulid.TryParse(request.InvoiceId, out var ulid))
            return Error.Validation("Invoice.Id", "L'identificatore fattura non è un ULID valido.");

        var invoiceResult = await repository.GetByIdAsync(new InvoiceId(ulid), cancellationToken);
        if (invoiceResult.IsError)
            return invoiceResult.Errors;

        var invoice = invoiceResult.Value;

        // Null, empty and whitespace-only XML all count as not yet generated. Each gets a
        // validation error instead of reaching the service.
        if (string.IsNullOrWhiteSpace(invoice.XmlContent))
            return Error.Validation(
                "Invoice.Xml",
                "L'XML FatturaPA non è stato ancora generato. Generarlo prima di procedere con la validazione.");

        // Success here means only that the service accepted the XML, because the handler neither
        // changes nor saves the invoice.
        return validationService.Validate(invoice.XmlContent);
    }
}
