/*
 * Stores XML content on an existing invoice. The id and the content are both checked before the
 * repository is touched. The invoice is then loaded, given the content through AttachXml and saved
 * with UpdateAsync, and each failure returns early.
 */
using ErrorOr;
using Lorrenix.Domain.Invoices;
using Synaptrix;
using System;

namespace Lorrenix.Application.Invoices.Commands;

public sealed record AttachInvoiceXmlCommand(string InvoiceId, string XmlContent) : IRequest<ErrorOr<Success>>;

internal sealed class AttachInvoiceXmlCommandHandler : IRequestHandler<AttachInvoiceXmlCommand, ErrorOr<Success>>
{
    private readonly IInvoiceRepository _repository;

    public AttachInvoiceXmlCommandHandler(IInvoiceRepository repository)
    {
        _repository = repository;
    }

    public async ValueTask<ErrorOr<Success>> Handle(AttachInvoiceXmlCommand request, CancellationToken cancellationToken)
    {
        if (!Ulid.TryParse(request.InvoiceId, out Ulid invoiceId))
        {
            return Error.Validation(code: "Invoice.Id", description: "L'identificatore fornito non è un ULID valido.");
        }

        // Null, empty and whitespace-only content such as "   " is rejected here, before any
        // lookup is made.
        if (string.IsNullOrWhiteSpace(request.XmlContent))
        {
            return Error.Validation(code: "Invoice.XmlContent", description: "Il contenuto XML non può essere vuoto.");
        }

        ErrorOr<Invoice> invoiceResult = await _repository.GetByIdAsync(new InvoiceId(invoiceId), cancellationToken);
        if (invoiceResult.IsError)
        {
            return invoiceResult.Errors;
        }

        Invoice invoice = invoiceResult.Value;
        // Any return value of AttachXml is not inspected, so once the invoice has loaded, the save
        // is the only remaining failure.
        invoice.AttachXml(request.XmlContent);

        ErrorOr<Updated> updateResult = await _repository.UpdateAsync(invoice, cancellationToken);
        if (updateResult.IsError)
        {
            return updateResult.Errors;
        }

        return Result.Success;
    }
}
