/*
 * Adds a bank account to the single configured company and returns the updated company as a DTO.
 * It loads the company, builds the account from the raw request fields, hands it to the company
 * and saves. Each step returns its errors at once, so nothing is saved unless every earlier step
 * succeeded.
 */
using ErrorOr;
using Lorrenix.Application.Companies.DTOs;
using Lorrenix.Domain.Companies;
using Lorrenix.Domain.Companies.ValueObjects;
using Synaptrix;

namespace Lorrenix.Application.Companies.Commands;

public sealed record AddBankAccountCommand(
    string Iban,
    string? BankName = null,
    string? AccountHolder = null,
    string? Bic = null)
    : IRequest<ErrorOr<CompanyDto>>;

internal sealed class AddBankAccountCommandHandler(ICompanyRepository repository)
    : IRequestHandler<AddBankAccountCommand, ErrorOr<CompanyDto>>
{
    public async ValueTask<ErrorOr<CompanyDto>> Handle(
        AddBankAccountCommand request,
        CancellationToken cancellationToken)
    {
        var existing = await repository.GetAsync(cancellationToken);
        if (existing.IsError) return existing.Errors;
        // A successful load that yields no company means none has been set up yet. That case is
        // reported as not found rather than passed on as a repository error.
        if (existing.Value is null)
            return Error.NotFound("Company.NotFound", "Nessuna azienda configurata.");

        var accountResult = BankAccount.Create(request.Iban, request.BankName, request.AccountHolder, request.Bic);
        if (accountResult.IsError) return accountResult.Errors;

        var addResult = existing.Value.AddBankAccount(accountResult.Value);
        if (addResult.IsError) return addResult.Errors;

        var saveResult = await repository.SaveAsync(existing.Value, cancellationToken);
        if (saveResult.IsError) return saveResult.Errors;

        return CompanyMapper.ToDto(existing.Value);
    }
}
