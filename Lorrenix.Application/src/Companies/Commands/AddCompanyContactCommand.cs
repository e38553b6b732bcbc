/*
 * Adds a contact to the configured company and returns the updated company DTO. The contact type
 * arrives as text and is parsed first, so a bad type is rejected before the repository is touched.
 * After that the company is loaded, the contact built and added, and the company saved, with any
 * failing step ending the call.
 */
using ErrorOr;
using Lorrenix.Application.Companies.DTOs;
using Lorrenix.Domain.Companies;
using Lorrenix.Domain.Companies.ValueObjects;
using Synaptrix;

namespace Lorrenix.Application.Companies.Commands;

public sealed record AddCompanyContactCommand(
    string Type,
    string Value,
    string? Label = null)
    : IRequest<ErrorOr<CompanyDto>>;

internal sealed class AddCompanyContactCommandHandler(ICompanyRepository repository)
    : IRequestHandler<AddCompanyContactCommand, ErrorOr<CompanyDto>>
{
    public async ValueTask<ErrorOr<CompanyDto>> Handle(
        AddCompanyContactCommand request,
        CancellationToken cancellationToken)
    {
        // Enum.TryParse without the ignoreCase flag is case-sensitive and also accepts numeric
        // strings. The text must therefore match a member name exactly or be a number.
        if (!Enum.TryParse<CompanyContactType>(request.Type, out var contactType))
            return Error.Validation("CompanyContact.Type",
                $"Tipo contatto non riconosciuto: {request.Type}");

        var existing = await repository.GetAsync(cancellationToken);
        if (existing.IsError) return existing.Errors;
        if (existing.Value is null)
            return Error.NotFound("Company.NotFound", "Nessuna azienda configurata.");

        var contactResult = CompanyContact.Create(contactType, request.Value, request.Label);
        if (contactResult.IsError) return contactResult.Errors;

        var addResult = existing.Value.AddContact(contactResult.Value);
        if (addResult.IsError) return addResult.Errors;

        var saveResult = await repository.SaveAsync(existing.Value, cancellationToken);
        if (saveResult.IsError) return saveResult.Errors;

        return CompanyMapper.ToDto(existing.Value);
    }
}
