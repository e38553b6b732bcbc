/*
 * Removes one contact from the stored company and returns the updated company as a DTO. The
 * contact type arrives as a string and is parsed into CompanyContactType. The company is loaded
 * with GetAsync, the matching contact is found, the domain removes it, and the repository saves
 * it. Each stage returns its errors at once, so nothing is saved unless every earlier step
 * succeeded.
 */
using Synaptrix;
using ErrorOr;
using Lorrenix.Application.Companies.DTOs;
using Lorrenix.Domain.Companies;
using Lorrenix.Domain.Companies.ValueObjects;

namespace Lorrenix.Application.Companies.Commands;

internal sealed class RemoveCompanyContactCommandHandler : IRequestHandler<RemoveCompanyContactCommand, ErrorOr<CompanyDto>>
{
    private readonly ICompanyRepository _repository;

    public RemoveCompanyContactCommandHandler(ICompanyRepository repository)
    {
        _repository = repository;
    }

    public async ValueTask<ErrorOr<CompanyDto>> Handle(RemoveCompanyContactCommand request, CancellationToken cancellationToken)
    {
        // Enum.TryParse with no ignoreCase argument is case-sensitive and also accepts numeric
        // strings, so "2" parses while a differently cased name fails.
        if (!Enum.TryParse<CompanyContactType>(request.Type, out var contactType))
        {
            return Error.Validation("CompanyContact.Type", $"Tipo contatto non riconosciuto: {request.Type}");
        }

        var companyResult = await _repository.GetAsync(cancellationToken);
        if (companyResult.IsError)
        {
            return companyResult.Errors;
        }

        // A successful load can still carry null when no company exists; this is reported as
        // NotFound instead of a repository error.
        if (companyResult.Value is null)
        {
            return Error.NotFound("Company.NotFound", "Nessuna azienda configurata.");
        }

        var company = companyResult.Value;

        // The type and the exact string value must both match; on duplicates only the first match
        // is removed.
        var contact = company.Contacts.FirstOrDefault(c => c.Type == contactType && c.Value == request.Value);
        if (contact is null)
        {
            return Error.NotFound("CompanyContact.NotFound", "Contatto non trovato.");
        }

        // The domain may still refuse the removal, and then nothing is saved.
        var result = company.RemoveContact(contact);
        if (result.IsError)
        {
            return result.Errors;
        }

        var saveResult = await _repository.SaveAsync(company, cancellationToken);
        if (saveResult.IsError)
        {
            return saveResult.Errors;
        }

        return CompanyMapper.ToDto(company);
    }
}
