/*
 * Produces the XML for a stored invoice and returns it as a string, after making sure the
 * invoice's parties are set. The invoice is loaded by ULID. If it has no supplier, a
 * SetInvoicePartiesCommand is sent and the invoice is reloaded. The generator then builds the XML
 * and attaches it to the invoice, which is saved with UpdateAsync before the string is returned.
 * Any failure returns its errors and skips the remaining steps.
 */
using ErrorOr;
using Lorrenix.Application.Invoices.Services;
using Lorrenix.Domain.Invoices;
using Synaptrix;

namespace Lorrenix.Application.Invoices.Commands;

public sealed record GenerateInvoiceXmlCommand(string InvoiceId)
    : IRequest<ErrorOr<string>>;

internal sealed class GenerateInvoiceXmlCommandHandler(
    IInvoiceRepository repository,
    IInvoiceXmlGeneratorService xmlGenerator,
    ISender sender)
    : IRequestHandler<GenerateInvoiceXmlCommand, ErrorOr<string>>
{
    public async ValueTask<ErrorOr<string>> Handle(GenerateInvoiceXmlCommand request, CancellationToken cancellationToken)
    {
        if (!Ulid.TryParse(request.InvoiceId, out var ulid))
            return Error.Validation("Invoice.Id", "L'identificatore fornito non è un ULID valido.");

        var invoiceResult = await repository.GetByIdAsync(new InvoiceId(ulid), cancellationToken);
        if (invoiceResult.IsError) return invoiceResult.Errors;

        var invoice = invoiceResult.Value;

        // Se il fornitore non è ancora impostato, impostiamo le parti della fattura
        // e la ricarichiamo dal repository.
        if (invoice.Supplier is null)
        {
            var setPartiesResult = await sender.Send(
                new SetInvoicePartiesCommand(request.InvoiceId),
                cancellationToken);
            if (setPartiesResult.IsError) return setPartiesResult.Errors;

            // Reloading makes the generator work from the stored state after the parties command
            // ran, rather than from the copy read before it.
            invoiceResult = await repository.GetByIdAsync(new InvoiceId(ulid), cancellationToken);
            if (invoiceResult.IsError) return invoiceResult.Errors;
            invoice = invoiceResult.Value;
        }

        // GenerateAndAttach changes the invoice, so the update below must follow; if that update
        // fails, the XML is not returned.
        var xmlResult = xmlGenerator.GenerateAndAttach(invoice);
        if (xmlResult.IsError) return xmlResult.Errors;

        // Persistiamo la fattura aggiornata.
        var updateResult = await repository.UpdateAsync(invoice, cancellationToken);
        if (updateResult.IsError) return updateResult.Errors;

        return xmlResult.Value;
    }
}
