/*
 * Creates an invoice from a request whose identifiers, type and optional number arrive as strings,
 * validating each before building the domain object. A parse failure returns a validation error at
 * once. When no number is given, a sender request fetches the next progressive value for the issue
 * year and type. The invoice is then built through the domain factory, added through the
 * repository and mapped to a DTO. Any error from the number lookup, the creation or the save is
 * returned unchanged.
 */
using ErrorOr;
using Lorrenix.Application.Companies.Commands;
using Lorrenix.Domain.Companies;
using Lorrenix.Domain.Customers;
using Lorrenix.Domain.Invoices;
using Synaptrix;

namespace Lorrenix.Application.Invoices.Commands;

internal sealed class CreateInvoiceCommandHandler(
    IInvoiceRepository repository,
    ISender sender)
    : IRequestHandler<CreateInvoiceCommand, ErrorOr<DTOs.InvoiceDto>>
{

    public async ValueTask<ErrorOr<DTOs.InvoiceDto>> Handle(CreateInvoiceCommand request, CancellationToken cancellationToken)
    {
        if (!Ulid.TryParse(request.CompanyId, out var companyUlid))
            return Error.Validation("Invoice.CompanyId", "L'identificatore dell'azienda non è un ULID valido.");

        // The customer is optional: a blank or whitespace CustomerId leaves it null, but a
        // non-blank value that is not a ULID is rejected rather than ignored.
        CustomerId? customerId = null;
        if (!string.IsNullOrWhiteSpace(request.CustomerId))
        {
            if (!Ulid.TryParse(request.CustomerId, out var customerUlid))
                return Error.Validation("Invoice.CustomerId", "L'identificatore del cliente non è un ULID valido.");

            customerId = new CustomerId(customerUlid);
        }

        if (!Enum.TryParse<InvoiceType>(request.Type, ignoreCase: true, out var invoiceType))
            return Error.Validation("Invoice.Type", $"Tipo fattura non valido: '{request.Type}'.");

        // Assign the next progressive number for the year when the caller
        // did not provide one explicitly.
        string number;
        if (!string.IsNullOrWhiteSpace(request.Number))
        {
            // An explicit number is only trimmed and used as given; no progressive value is
            // requested in that case.
            number = request.Number.Trim();
        }
        else
        {
            var nextResult = await sender.Send(
                new GetNextDocumentNumberCommand(request.IssueDate.Year, request.Type),
                cancellationToken);
            if (nextResult.IsError)
                return nextResult.Errors;

            // The number is formatted as value/year, so a next value of 7 becomes "7/" followed by
            // the issue year.
            number = $"{nextResult.Value}/{request.IssueDate.Year}";
        }

        var invoiceResult = Invoice.Create(
            InvoiceId.New(),
            invoiceType,
            customerId,
            new CompanyId(companyUlid),
            number,
            request.IssueDate,
            request.Currency);

        if (invoiceResult.IsError)
            return invoiceResult.Errors;

        var addResult = await repository.AddAsync(invoiceResult.Value, cancellationToken);
        if (addResult.IsError)
            return addResult.Errors;

        return InvoiceMapper.ToDto(invoiceResult.Value);
    }
}
