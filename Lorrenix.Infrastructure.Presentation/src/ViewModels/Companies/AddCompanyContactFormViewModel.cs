/*
 * Backs a form for adding a company contact. The user picks a type from a fixed list of options
 * and enters a value and an optional label. SaveAsync then sends an AddCompanyContactCommand and
 * either shows an error result in ErrorMessage or passes the updated CompanyDto to onSaved. The
 * option record pairs each contact type with its Italian display label.
 */
using System.Collections.Immutable;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Lorrenix.Application.Companies.Commands;
using Lorrenix.Application.Companies.DTOs;
using Lorrenix.Domain.Companies.ValueObjects;
using Synaptrix;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.Companies;

public sealed record CompanyContactTypeOption(CompanyContactType Value, string Label)
{
    public static IReadOnlyList<CompanyContactTypeOption> All { get; } =
    [
        new CompanyContactTypeOption(CompanyContactType.Phone,  "Telefono"),
        new CompanyContactTypeOption(CompanyContactType.MobilePhone, "Cellulare"),
        new CompanyContactTypeOption(CompanyContactType.Email,  "E-mail"),
        new CompanyContactTypeOption(CompanyContactType.PecEmail,    "PEC"),
        new CompanyContactTypeOption(CompanyContactType.Fax,    "Fax"),
    ];

    /// <summary>
    /// Lets a list control that shows items through ToString display the label instead of the
    /// record's generated text.
    /// </summary>
    public override string ToString() => Label;
}

public partial class AddCompanyContactFormViewModel(
    ISender sender,
    Func<CompanyDto, Task> onSaved,
    Action onCancel) : ViewModelBase
{
    public IReadOnlyList<CompanyContactTypeOption> ContactTypes { get; } = CompanyContactTypeOption.All;

    /// <summary>
    /// Starts on the first option, Phone, so a type is selected even if the user never changes it.
    /// </summary>
    [ObservableProperty] private CompanyContactTypeOption _contactType = CompanyContactTypeOption.All[0];
    [ObservableProperty] private string _value = string.Empty;
    [ObservableProperty] private string _label = string.Empty;
    [ObservableProperty] private bool _isSaving;
    [ObservableProperty] private string? _errorMessage;

    [RelayCommand]
    private void Cancel() => onCancel();

    [RelayCommand]
    private async Task SaveAsync(CancellationToken ct)
    {
        if (string.IsNullOrWhiteSpace(Value))
        {
            ErrorMessage = "Il valore del contatto è obbligatorio.";
            return;
        }

        ErrorMessage = null;
        IsSaving = true;
        try
        {
            // The type is sent as the enum member name, e.g. CompanyContactType.PecEmail is sent
            // as "PecEmail".
            var result = await sender.Send(new AddCompanyContactCommand(
                ContactType.Value.ToString(),
                Value.Trim(),
                string.IsNullOrWhiteSpace(Label) ? null : Label.Trim()), ct);

            if (result.IsError)
            {
                ErrorMessage = result.FirstError.Description;
                return;
            }

            await onSaved(result.Value);
        }
        finally
        {
            IsSaving = false;
        }
    }
}
