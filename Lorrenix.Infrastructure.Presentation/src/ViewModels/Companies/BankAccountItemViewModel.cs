/*
 * Holds a bank account's IBAN, bank name, holder and BIC for display. The constructor reads them
 * from the DTO once, and the properties have no setters.
 */
using Lorrenix.Application.Companies.DTOs;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.Companies;

public sealed class BankAccountItemViewModel
{
    public string Iban        { get; }
    public string? BankName   { get; }
    public string? AccountHolder { get; }
    public string? Bic        { get; }

    public BankAccountItemViewModel(BankAccountDto dto)
    {
        Iban          = dto.Iban;
        BankName      = dto.BankName;
        AccountHolder = dto.AccountHolder;
        Bic           = dto.Bic;
    }
}
