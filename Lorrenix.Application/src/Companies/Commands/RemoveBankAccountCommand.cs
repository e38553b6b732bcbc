/*
 * Removes one bank account, found by IBAN, from the configured company and returns the updated
 * company DTO. It loads the company, finds the matching account in its list, asks the company to
 * remove it and saves.
 */
using ErrorOr;
using Lorrenix.Application.Companies.DTOs;
using Lorrenix.Domain.Companies;
using Synaptrix;

namespace Lorrenix.Application.Companies.Commands;

public sealed record RemoveBankAccountCommand(string Iban)
    : IRequest<ErrorOr<CompanyDto>>;

internal sealed class RemoveBankAccountCommandHandler(ICompanyRepository repository)
    : IRequestHandler<RemoveBankAccountCommand, ErrorOr<CompanyDto>>
{
    public async ValueTask<ErrorOr<CompanyDto>> Handle(
        RemoveBankAccountCommand request,
        CancellationToken cancellationToken)
    {
        var existing = await repository.GetAsync(cancellationToken);
        if (existing.IsError) return existing.Errors;
        if (existing.Value is null)
            return Error.NotFound("Company.NotFound", "Nessuna azienda configurata.");

        var company = existing.Value;

        // The request IBAN is stripped of spaces and upper-cased before an exact comparison, so
        // "ab12 cd" becomes "AB12CD". A stored IBAN kept in any other form would not match.
        var toRemove = company.BankAccounts
            .FirstOrDefault(b => b.Iban == request.Iban.Replace(" ", "").ToUpperInvariant());
        if (toRemove is null)
            return Error.NotFound("BankAccount.NotFound",
                $"Nessun conto bancario con IBAN '{request.Iban}' trovato.");

        var removeResult = company.RemoveBankAccount(toRemove);
        if (removeResult.IsError) return removeResult.Errors;

        var saveResult = await repository.SaveAsync(company, cancellationToken);
        if (saveResult.IsError) return saveResult.Errors;

        return CompanyMapper.ToDto(company);
    }
}
