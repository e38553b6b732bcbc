/*
 * Reports the last number issued for one document type in one year. The type string is parsed into
 * InvoiceType first, so an unknown name fails validation before any repository call; a missing
 * company configuration and a missing counter both read as zero.
 */
using ErrorOr;
using Lorrenix.Application.Companies.DTOs;
using Lorrenix.Domain.Companies;
using Lorrenix.Domain.Companies.ValueObjects;
using Lorrenix.Domain.Invoices;
using Synaptrix;

namespace Lorrenix.Application.Companies.Queries;

internal sealed class GetDocumentCounterQueryHandler(ICompanyRepository repository)
    : IRequestHandler<GetDocumentCounterQuery, ErrorOr<DocumentCounterDto>>
{
    public async ValueTask<ErrorOr<DocumentCounterDto>> Handle(
        GetDocumentCounterQuery request, CancellationToken cancellationToken)
    {
        // Case-sensitive, and numeric text such as "7" also parses, even when no member has that
        // value.
        if (!Enum.TryParse<InvoiceType>(request.DocumentType, out var docType))
        {
            return Error.Validation(
                "DocumentCounter.Type",
                $"Tipo documento non riconosciuto: {request.DocumentType}");
        }

        var result = await repository.GetAsync(cancellationToken);

        if (result.IsError)
            return result.Errors;

        if (result.Value is null)
        {
            // No configuration found, return zero counter
            return new DocumentCounterDto(request.Year, request.DocumentType, 0);
        }

        // With duplicate year and type entries, the first one wins.
        var counter = result.Value.DocumentCounters
            .FirstOrDefault(c => c.Year == request.Year && c.DocumentType == docType);

        return new DocumentCounterDto(request.Year, request.DocumentType, counter?.LastNumber ?? 0);
    }
}
