/*
 * Drives a screen that shows one card per month returned by the monthly ZIP status query for a
 * selected year, and lets the user save an accountant email, build a month's ZIP, open its folder
 * or start an email to the accountant. The constructor starts loading without awaiting it. Each
 * card receives three callbacks into this view model: the card holds its own state and decides
 * when its buttons are enabled, while the view model sends the requests and writes the results
 * back onto the card. Changing the year rebuilds the whole card list.
 */
using System.Collections.ObjectModel;
using System.Diagnostics;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ErrorOr;
using Lorrenix.Application.Commercialista;
using Lorrenix.Application.Commercialista.Commands.GenerateMonthlyZip;
using Lorrenix.Application.Commercialista.Commands.SaveAccountantSettings;
using Lorrenix.Application.Commercialista.Queries.GetAccountantSettings;
using Lorrenix.Application.Commercialista.Queries.GetMonthlyZipsStatus;
using Synaptrix;
using Lorrenix.Application.Modules;
using Lorrenix.Domain.Modules;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.Commercialista;

public partial class CommercialViewModel : ViewModelBase
{
    private readonly ISender _sender;
    private readonly IModuleRegistry _modules;
    private readonly string _companyId;

    [ObservableProperty]
    private string? _emailSaveMessage;

    [ObservableProperty]
    private bool _isLoading;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(CanGoNextYear))]
    private int _selectedYear = DateTime.Now.Year;
    /// <summary>
    /// This stops navigation past the current calendar year. When SelectedYear equals the current
    /// year, Next is disabled, and one year earlier it is enabled.
    /// </summary>
    public bool CanGoNextYear => SelectedYear < DateTime.Now.Year;

    [ObservableProperty]
    private string _accountantEmail = string.Empty;

    public ObservableCollection<MonthlyZipCardViewModel> MonthlyCards { get; } = [];

    public CommercialViewModel(ISender sender, IModuleRegistry modules, string companyId)
    {
        _sender = sender;
        _modules = modules;
        _companyId = companyId;
        // InitAsync awaits the settings first and then the year, so the email is loaded before the
        // cards.
        _ = InitAsync();
    }

    partial void OnSelectedYearChanged(int value)
    {
        // CanGoNextYear is a plain computed property, so the generated command must be told to ask
        // for it again after every year change.
        NextYearCommand.NotifyCanExecuteChanged();
    }

    private async Task InitAsync()
    {
        await LoadSettingsAsync();
        await LoadForYearAsync(SelectedYear);
    }

    private async Task LoadSettingsAsync()
    {
        var result = await _sender.Send(new GetAccountantSettingsQuery());
        // On error the email keeps its current value, which is empty at start.
        if (!result.IsError)
            AccountantEmail = result.Value.Email ?? string.Empty;
    }

    private async Task LoadForYearAsync(int year)
    {
        IsLoading = true;
        // Old cards are removed before the query, so an error leaves the list empty rather than
        // showing the previous year.
        MonthlyCards.Clear();

        var zipsResult = await _sender.Send(new GetMonthlyZipsStatusQuery(year));
        if (zipsResult.IsError)
        {
            IsLoading = false;
            return;
        }

        var today = DateOnly.FromDateTime(DateTime.Today);
        foreach (var info in zipsResult.Value)
        {
            // info.Month must be between 1 and 12, or the DateOnly constructor throws.
            var monthStart = new DateOnly(year, info.Month, 1);
            // Only months that have not started yet are disabled. For example, in the third month
            // of the current year, month 4 is disabled and month 3 is enabled.
            var isDisabled = monthStart > today;

            var card = new MonthlyZipCardViewModel(
                month: info.Month,
                isDisabled: isDisabled,
                onGenerate: OnGenerateZipAsync,
                onOpenZip: OnOpenZipAsync,
                onSendToAccountant: OnSendToAccountantAsync)
            {
                IsGenerated = info.IsGenerated,
                ZipPath = info.ZipPath
            };

            MonthlyCards.Add(card);
        }

        IsLoading = false;
    }

    [RelayCommand]
    private async Task SaveEmail()
    {
        var result = await _sender.Send(new SaveAccountantSettingsCommand(AccountantEmail));
        // The message shows either the first error's description or a fixed confirmation.
        EmailSaveMessage = result.IsError ? result.FirstError.Description : "Email salvata.";
    }

    [RelayCommand]
    private async Task PreviousYear()
    {
        SelectedYear--;
        await LoadForYearAsync(SelectedYear);
    }

    [RelayCommand(CanExecute = nameof(CanGoNextYear))]
    private async Task NextYear()
    {
        SelectedYear++;
        await LoadForYearAsync(SelectedYear);
    }

    private async Task OnGenerateZipAsync(MonthlyZipCardViewModel card)
    {
        // Generate, Open and Send all read IsGenerating, so all three are refreshed and the card's
        // buttons lock while the request runs.
        card.IsGenerating = true;
        card.GenerateZipCommand.NotifyCanExecuteChanged();
        card.OpenZipCommand.NotifyCanExecuteChanged();
        card.SendToAccountantCommand.NotifyCanExecuteChanged();

        // The module flag is passed into the command, and the command decides what to do with it.
        var includeZpl = _modules.IsEnabled(LorrenixModule.PassiveInvoiceCycle);
        var result = await _sender.Send(new GenerateMonthlyZipCommand(SelectedYear, card.Month, _companyId, includeZpl));

        card.IsGenerating = false;

        // On failure the card keeps its earlier generated state and path, and no message is shown.
        if (!result.IsError)
        {
            card.IsGenerated = true;
            card.ZipPath = result.Value;
        }

        // Open and Send depend on HasZip, so they become available only after IsGenerated and
        // ZipPath are set.
        card.GenerateZipCommand.NotifyCanExecuteChanged();
        card.OpenZipCommand.NotifyCanExecuteChanged();
        card.SendToAccountantCommand.NotifyCanExecuteChanged();
    }

    private Task OnOpenZipAsync(MonthlyZipCardViewModel card)
    {
        if (card.ZipPath is null) return Task.CompletedTask;
        // The shell opens the folder that contains the ZIP, not the ZIP file itself.
        var dir = Path.GetDirectoryName(card.ZipPath);
        if (dir is not null)
            Process.Start(new ProcessStartInfo { FileName = dir, UseShellExecute = true });
        return Task.CompletedTask;
    }

    private Task OnSendToAccountantAsync(MonthlyZipCardViewModel card)
    {
        if (card.ZipPath is null) return Task.CompletedTask;
        // Nothing happens if the email field is blank, and no feedback is given.
        if (string.IsNullOrWhiteSpace(AccountantEmail)) return Task.CompletedTask;

        // The month name follows the current culture. For example, month 3 gives "March" followed
        // by the year under an English culture.
        var monthName = new DateTime(SelectedYear, card.Month, 1).ToString("MMMM yyyy");
        // Escaping keeps spaces and the CRLF intact inside the mailto URL. Only the ZIP's path
        // goes into the body; no file is attached.
        var subject = Uri.EscapeDataString($"Fatture {monthName}");
        var body = Uri.EscapeDataString(
            $"In allegato le fatture di {monthName}.\r\nFile ZIP: {card.ZipPath}");

        // The address itself is inserted without escaping.
        var mailtoUrl = $"mailto:{AccountantEmail}?subject={subject}&body={body}";
        Process.Start(new ProcessStartInfo { FileName = mailtoUrl, UseShellExecute = true });

        return Task.CompletedTask;
    }
}

public partial class MonthlyZipCardViewModel(
    int month,
    bool isDisabled,
    Func<MonthlyZipCardViewModel, Task> onGenerate,
    Func<MonthlyZipCardViewModel, Task> onOpenZip,
    Func<MonthlyZipCardViewModel, Task> onSendToAccountant) : ObservableObject
{
    public int Month { get; } = month;
    /// <summary>
    /// The year 2000 only provides a valid date so the month name can be formatted.
    /// </summary>
    public string MonthName { get; } = new DateTime(2000, month, 1).ToString("MMMM");
    public bool IsDisabled { get; } = isDisabled;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasZip))]
    private bool _isGenerated;

    [ObservableProperty]
    private bool _isGenerating;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasZip))]
    private string? _zipPath;

    /// <summary>
    /// Both flags are required, so a card marked as generated but with a null path cannot open or
    /// send.
    /// </summary>
    public bool HasZip => IsGenerated && ZipPath is not null;

    [RelayCommand(CanExecute = nameof(CanGenerate))]
    private Task GenerateZip() => onGenerate(this);
    /// <summary>
    /// Generation is not blocked for months that already have a ZIP, so a month can be regenerated.
    /// </summary>
    private bool CanGenerate() => !IsDisabled && !IsGenerating;

    [RelayCommand(CanExecute = nameof(CanOpenZip))]
    private Task OpenZip() => onOpenZip(this);
    private bool CanOpenZip() => HasZip && !IsGenerating;

    [RelayCommand(CanExecute = nameof(CanSendToAccountant))]
    private Task SendToAccountant() => onSendToAccountant(this);
    private bool CanSendToAccountant() => HasZip && !IsGenerating;
}
