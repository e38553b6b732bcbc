/*
 * Sets the last-used number of a document counter, keyed by year and invoice type, on the
 * configured company and saves it. The handler validates the type string, loads the company, lets
 * the domain apply the change, saves, then echoes the request values back as the DTO. An error
 * from any step stops the chain before the later steps run.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using ErrorOr;
using Lorrenix.Application.Companies.DTOs;
using Lorrenix.Domain.Companies;
using Lorrenix.Domain.Invoices;
using Synaptrix;

namespace Lorrenix.Application.Companies.Commands;

/// <summary>
///     Comando per impostare il contatore numerico del documento per un determinato anno e tipo.
///     Restituisce il DTO aggiornato del contatore.
/// </summary>
public sealed record SetDocumentCounterCommand(
    int Year,
    string DocumentType,
    int LastNumber)
    : IRequest<ErrorOr<DocumentCounterDto>>;

internal sealed class SetDocumentCounterCommandHandler(
    ICompanyRepository repository)
    : IRequestHandler<SetDocumentCounterCommand, ErrorOr<DocumentCounterDto>>
{
    private readonly ICompanyRepository _repository = repository;

    public async ValueTask<ErrorOr<DocumentCounterDto>> Handle(
        SetDocumentCounterCommand request,
        CancellationToken cancellationToken)
    {
        // Enum.TryParse without an ignoreCase argument matches member names case-sensitively, so
        // the text must spell an InvoiceType name exactly.
        if (!Enum.TryParse<InvoiceType>(request.DocumentType, out var docType))
        {
            return Error.Validation(
                "DocumentCounter.Type",
                $"Tipo documento non riconosciuto: {request.DocumentType}");
        }

        var companyResult = await _repository.GetAsync(cancellationToken);
        if (companyResult.IsError)
            return companyResult.Errors;

        if (companyResult.Value is null)
            return Error.NotFound("Company.NotFound", "Nessuna azienda configurata.");

        var setResult = companyResult.Value.SetDocumentCounter(request.Year, docType, request.LastNumber);
        if (setResult.IsError)
            return setResult.Errors;

        // Saving happens only after the domain accepted the counter, so a rejected value is never
        // saved.
        var saveResult = await _repository.SaveAsync(companyResult.Value, cancellationToken);
        if (saveResult.IsError)
            return saveResult.Errors;

        return new DocumentCounterDto(request.Year, request.DocumentType, request.LastNumber);
    }
}
