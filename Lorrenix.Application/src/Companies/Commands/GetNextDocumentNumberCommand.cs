/*
 * Hands out the next progressive number for a document type and year, taken from the configured
 * company. The type text is parsed to the invoice type enum, the company is loaded, the number is
 * read from it, and the company is saved before the number is returned.
 */
using ErrorOr;
using Lorrenix.Application.Companies.DTOs;
using Lorrenix.Domain.Companies;
using Lorrenix.Domain.Invoices;
using Synaptrix;

namespace Lorrenix.Application.Companies.Commands;

public sealed record GetNextDocumentNumberCommand(int Year, string DocumentType)
    : IRequest<ErrorOr<int>>;

internal sealed class GetNextDocumentNumberCommandHandler(ICompanyRepository repository)
    : IRequestHandler<GetNextDocumentNumberCommand, ErrorOr<int>>
{
    public async ValueTask<ErrorOr<int>> Handle(
        GetNextDocumentNumberCommand request,
        CancellationToken cancellationToken)
    {
        if (!Enum.TryParse<InvoiceType>(request.DocumentType, out var docType))
            return Error.Validation("DocumentCounter.Type",
                $"Tipo documento non riconosciuto: {request.DocumentType}");

        var existing = await repository.GetAsync(cancellationToken);
        if (existing.IsError) return existing.Errors;
        if (existing.Value is null)
            return Error.NotFound("Company.NotFound",
                "Nessuna azienda configurata. Impossibile generare il numero progressivo.");

        // The number reaches the caller only after SaveAsync succeeds. If saving fails, the caller
        // gets the errors instead of the number.
        var nextNumber = existing.Value.GetNextDocumentNumber(request.Year, docType);

        var saveResult = await repository.SaveAsync(existing.Value, cancellationToken);
        if (saveResult.IsError) return saveResult.Errors;

        return nextNumber;
    }
}
