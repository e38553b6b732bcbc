/*
 * Backs an operator-management screen. It loads the operator list and the inactivity-timeout
 * setting through the sender, creates operators, saves the timeout and restarts the watchdog to
 * match. Each OperatorRowViewModel keeps a reference to this parent and forwards its ResetPin,
 * Archive and Restore commands back here. Every successful change reloads the whole list. Failed
 * queries, archives and restores leave the current state as it is and show no message. Failed
 * creates and settings saves show the first error's description.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ErrorOr;
using Lorrenix.Application.Operators;
using Lorrenix.Application.Operators.Commands.ArchiveOperator;
using Lorrenix.Application.Operators.Commands.CreateOperator;
using Lorrenix.Application.Operators.Commands.RestoreOperator;
using Lorrenix.Application.Operators.Commands.SetInactivityTimeout;
using Lorrenix.Application.Operators.DTOs;
using Lorrenix.Application.Operators.Queries.GetAllOperators;
using Lorrenix.Application.Operators.Queries.GetOperatorsModuleSettings;
using Synaptrix;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.Operators;

public partial class OperatorsManagementViewModel : ViewModelBase
{
    private readonly ISender _sender;
    private readonly ICurrentOperatorContext _currentOperator;
    private readonly IOperatorDialogService _dialogs;
    private readonly IInactivityWatchdog _watchdog;

    /// <summary>
    /// Read once in the constructor; a null current operator yields false.
    /// </summary>
    [ObservableProperty] private bool _isCurrentOperatorAdmin;
    [ObservableProperty] private ObservableCollection<OperatorRowViewModel> _operators = new();

    /// <summary>
    /// Each of the three create inputs re-raises CanExecuteChanged, so the create button enables or
    /// disables as the user types.
    /// </summary>
    [ObservableProperty, NotifyCanExecuteChangedFor(nameof(CreateOperatorCommand))]
    private string _newName = string.Empty;

    [ObservableProperty, NotifyCanExecuteChangedFor(nameof(CreateOperatorCommand))]
    private string _newPin = string.Empty;

    [ObservableProperty, NotifyCanExecuteChangedFor(nameof(CreateOperatorCommand))]
    private string _newConfirmPin = string.Empty;

    [ObservableProperty] private string? _createError;

    [ObservableProperty, NotifyCanExecuteChangedFor(nameof(SaveSettingsCommand))]
    private bool _hasInactivityTimeout;

    /// <summary>
    /// Keeps 15 when the loaded setting has no timeout, so switching the timeout on starts from 15
    /// minutes.
    /// </summary>
    [ObservableProperty, NotifyCanExecuteChangedFor(nameof(SaveSettingsCommand))]
    private int _inactivityMinutes = 15;

    [ObservableProperty] private string? _settingsError;
    [ObservableProperty] private string? _settingsInfo;

    public string OperatorPinHint => "PIN tra 4 e 16 cifre numeriche.";

    public OperatorsManagementViewModel(
        ISender sender,
        ICurrentOperatorContext currentOperator,
        IOperatorDialogService dialogs,
        IInactivityWatchdog watchdog)
    {
        _sender = sender;
        _currentOperator = currentOperator;
        _dialogs = dialogs;
        _watchdog = watchdog;

        IsCurrentOperatorAdmin = currentOperator.Current?.IsAdmin ?? false;
        // The load is started without awaiting, so the constructor returns before operators and
        // settings arrive.
        _ = LoadAsync();
    }

    public async Task LoadAsync()
    {
        // Both loads run concurrently and write to separate properties.
        await Task.WhenAll(RefreshOperatorsAsync(), LoadSettingsAsync());
    }

    private async Task RefreshOperatorsAsync()
    {
        var result = await _sender.Send(new GetAllOperatorsQuery());
        if (result.IsError)
        {
            return;
        }

        // Replaces the whole collection instead of mutating it, so bindings see one Operators
        // change. Each row gets this instance as its parent.
        Operators = new ObservableCollection<OperatorRowViewModel>(
            result.Value.Select(o => new OperatorRowViewModel(o, this)));
    }

    private async Task LoadSettingsAsync()
    {
        var result = await _sender.Send(new GetOperatorsModuleSettingsQuery());
        if (result.IsError)
        {
            return;
        }

        var timeout = result.Value.InactivityTimeout;
        HasInactivityTimeout = timeout.HasValue;
        if (timeout.HasValue)
        {
            // The cast truncates and the floor is 1. For example, 150.9 minutes becomes 150, and
            // 30 seconds (0.5 minutes) becomes 1.
            InactivityMinutes = (int)Math.Max(1, timeout.Value.TotalMinutes);
        }
    }

    [RelayCommand(CanExecute = nameof(CanCreate))]
    private async Task CreateOperatorAsync()
    {
        CreateError = null;

        // Only PIN equality is checked in this class; the digit and length rule in OperatorPinHint
        // is not. Any rejection from the command arrives as its first error.
        if (NewPin != NewConfirmPin)
        {
            CreateError = "I due PIN non coincidono.";
            return;
        }

        // The name is trimmed, but the PIN is sent exactly as typed.
        var result = await _sender.Send(new CreateOperatorCommand(NewName.Trim(), NewPin));
        if (result.IsError)
        {
            CreateError = result.FirstError.Description;
            return;
        }

        // Inputs are cleared only on success, so after an error the user can correct them.
        // Clearing also disables the create command through CanCreate.
        NewName = string.Empty;
        NewPin = string.Empty;
        NewConfirmPin = string.Empty;
        await RefreshOperatorsAsync();
    }

    /// <summary>
    /// The name needs a non-whitespace character; the PINs only need to be non-empty.
    /// </summary>
    private bool CanCreate() =>
        !string.IsNullOrWhiteSpace(NewName) && !string.IsNullOrEmpty(NewPin) && !string.IsNullOrEmpty(NewConfirmPin);

    [RelayCommand]
    private async Task SaveSettingsAsync()
    {
        SettingsError = null;
        SettingsInfo = null;

        // Math.Max keeps zero or negative input from producing an empty timeout. For example, 0
        // minutes is saved as 1 minute.
        TimeSpan? timeout = HasInactivityTimeout
            ? TimeSpan.FromMinutes(Math.Max(1, InactivityMinutes))
            : null;

        var result = await _sender.Send(new SetInactivityTimeoutCommand(timeout));
        if (result.IsError)
        {
            SettingsError = result.FirstError.Description;
            return;
        }

        // The watchdog is touched only after the command succeeds, so it follows the saved
        // setting. Disabling the timeout leaves it stopped.
        _watchdog.Stop();
        if (timeout.HasValue)
        {
            _watchdog.Start(timeout.Value);
        }

        SettingsInfo = "Impostazioni salvate.";
    }

    #region Row actions

    internal async Task ResetPinAsync(OperatorRowViewModel row)
    {
        // The dialog reports whether the PIN changed, and the list is reloaded only then.
        var changed = await _dialogs.ShowResetPinAsync(row.Id, row.Name, row.IsAdmin);
        if (changed)
        {
            await RefreshOperatorsAsync();
        }
    }

    internal async Task ArchiveAsync(OperatorRowViewModel row)
    {
        var result = await _sender.Send(new ArchiveOperatorCommand(row.Id));
        if (!result.IsError)
        {
            await RefreshOperatorsAsync();
        }
    }

    internal async Task RestoreAsync(OperatorRowViewModel row)
    {
        var result = await _sender.Send(new RestoreOperatorCommand(row.Id));
        if (!result.IsError)
        {
            await RefreshOperatorsAsync();
        }
    }

    #endregion
}

public partial class OperatorRowViewModel : ViewModelBase
{
    private readonly OperatorsManagementViewModel _parent;

    public Guid Id { get; }
    public string Name { get; }
    public bool IsAdmin { get; }
    public bool IsArchived { get; }
    public bool MustChangePin { get; }

    /// <summary>
    /// Admin rows can be neither archived nor restored. For any other row, exactly one of
    /// CanArchive and CanRestore is true.
    /// </summary>
    public bool CanArchive => !IsAdmin && !IsArchived;
    public bool CanRestore => !IsAdmin && IsArchived;

    /// <summary>
    /// Copies the DTO into get-only properties, so a row never changes and refreshes rebuild rows
    /// instead.
    /// </summary>
    public OperatorRowViewModel(OperatorListItemDto dto, OperatorsManagementViewModel parent)
    {
        _parent = parent;
        Id = dto.Id;
        Name = dto.Name;
        IsAdmin = dto.IsAdmin;
        IsArchived = dto.IsArchived;
        MustChangePin = dto.MustChangePinOnNextLogin;
    }

    /// <summary>
    /// Each row command only delegates to the parent, which performs the action and refreshes the
    /// list.
    /// </summary>
    [RelayCommand]
    private Task ResetPin() => _parent.ResetPinAsync(this);

    [RelayCommand]
    private Task Archive() => _parent.ArchiveAsync(this);

    [RelayCommand]
    private Task Restore() => _parent.RestoreAsync(this);
}
