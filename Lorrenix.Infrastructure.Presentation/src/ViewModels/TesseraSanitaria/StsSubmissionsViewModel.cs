/*
 * Lists submission records and lets the user change each record's status, transmit every record
 * that is ready, and recover records from a chosen date. Each command sends one request through
 * the injected ISender. On failure it shows the first error's description in ErrorMessage. On
 * success it calls LoadAsync, which rebuilds Submissions and re-raises HasReadyToSend and the send
 * command's can-execute state. The item wrappers expose status-based flags that decide which row
 * actions apply.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ErrorOr;
using Lorrenix.Application.TesseraSanitaria.Commands.RecoverStsSubmissions;
using Lorrenix.Application.TesseraSanitaria.Commands.SendStsSubmissions;
using Lorrenix.Application.TesseraSanitaria.Commands.SetStsSubmissionStatus;
using Lorrenix.Application.TesseraSanitaria.DTOs;
using Lorrenix.Application.TesseraSanitaria.Queries.GetStsSubmissions;
using Lorrenix.Domain.TesseraSanitaria;
using Synaptrix;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.TesseraSanitaria;

/// <summary>
/// Read-only row wrapper around a DTO; rows are replaced on every reload, so they need no change
/// notification.
/// </summary>
public sealed class StsSubmissionItemViewModel
{
    public StsSubmissionItemViewModel(StsSubmissionDto dto)
    {
        Dto = dto;
    }

    public StsSubmissionDto Dto { get; }
    public string Id => Dto.Id;
    public string InvoiceNumber => Dto.InvoiceNumber;
    public DateOnly IssueDate => Dto.IssueDate;
    public string CustomerName => Dto.CustomerName;
    public string? CustomerCf => Dto.CustomerCf;
    public decimal TotalAmount => Dto.TotalAmount;
    public StsSubmissionStatus Status => Dto.Status;
    public string? ProtocolloSts => Dto.ProtocolloSts;
    public string? FailureReason => Dto.FailureReason;

    /// <summary>
    /// Status sets which transitions a row offers: Pending can be confirmed or excluded,
    /// ReadyToSend can be excluded or reset, Excluded can be reset, and Failed can be retried.
    /// </summary>
    public bool CanConfirm => Dto.Status == StsSubmissionStatus.Pending;
    public bool CanExclude => Dto.Status is StsSubmissionStatus.Pending or StsSubmissionStatus.ReadyToSend;
    public bool CanReset => Dto.Status is StsSubmissionStatus.ReadyToSend or StsSubmissionStatus.Excluded;
    public bool CanRetry => Dto.Status == StsSubmissionStatus.Failed;
    public bool ShowProtocollo => ProtocolloSts is not null;
    public bool ShowError => FailureReason is not null;
}

public partial class StsSubmissionsViewModel : ViewModelBase
{
    private readonly ISender _sender;

    [ObservableProperty]
    private bool _isLoading;

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(SendAllCommand))]
    private bool _isSending;

    [ObservableProperty]
    private string? _errorMessage;

    [ObservableProperty]
    private string? _successMessage;

    [ObservableProperty]
    private bool _isRecovering;

    /// <summary>
    /// Defaults to January 1 of the year current when the view model is created.
    /// </summary>
    [ObservableProperty]
    private DateOnly _recoverFromDate =
        new(DateTime.Today.Year, 1, 1);

    /// <summary>
    /// Exposes the DateOnly to controls that bind a nullable DateTime. Clearing the value resets it
    /// to January 1 of the current year instead of leaving it empty.
    /// </summary>
    public DateTime? RecoverFromDateTime
    {
        get => RecoverFromDate.ToDateTime(TimeOnly.MinValue);
        set => RecoverFromDate = value.HasValue
            ? DateOnly.FromDateTime(value.Value)
            : new DateOnly(DateTime.Today.Year, 1, 1);
    }

    /// <summary>
    /// This is computed on each read and does not notify on its own, so LoadAsync raises it
    /// explicitly after refilling the list.
    /// </summary>
    public bool HasReadyToSend => Submissions.Any(s => s.Status == StsSubmissionStatus.ReadyToSend);
    public ObservableCollection<StsSubmissionItemViewModel> Submissions { get; } = [];

    public StsSubmissionsViewModel(ISender sender)
    {
        _sender = sender;
        // The load starts without being awaited, so the constructor returns at once and the list
        // fills when the query completes.
        _ = LoadAsync();
    }

    /// <summary>
    /// Keeps bindings to RecoverFromDateTime in step when the underlying DateOnly changes.
    /// </summary>
    partial void OnRecoverFromDateChanged(DateOnly value) => OnPropertyChanged(nameof(RecoverFromDateTime));

    private async Task LoadAsync()
    {
        IsLoading = true;
        ErrorMessage = null;
        try
        {
            var result = await _sender.Send(new GetStsSubmissionsQuery(null));
            if (result.IsError)
            {
                // The previous list stays on screen when the query fails.
                ErrorMessage = result.FirstError.Description;
                return;
            }

            // The collection is refilled in place because the Submissions property has no setter
            // and views stay bound to this one instance.
            Submissions.Clear();
            foreach (var item in result.Value)
                Submissions.Add(new StsSubmissionItemViewModel(item));
            OnPropertyChanged(nameof(HasReadyToSend));
            // CanSendAll depends on HasReadyToSend, which the IsSending attribute alone would not
            // refresh.
            SendAllCommand.NotifyCanExecuteChanged();
        }
        finally
        {
            IsLoading = false;
        }
    }

    [RelayCommand]
    private async Task RefreshAsync() => await LoadAsync();

    [RelayCommand]
    private async Task ConfirmAsync(string submissionId)
    {
        await SetStatusAsync(submissionId, StsSubmissionStatus.ReadyToSend);
    }

    [RelayCommand]
    private async Task ExcludeAsync(string submissionId)
    {
        await SetStatusAsync(submissionId, StsSubmissionStatus.Excluded);
    }

    [RelayCommand]
    private async Task ResetToPendingAsync(string submissionId)
    {
        await SetStatusAsync(submissionId, StsSubmissionStatus.Pending);
    }

    [RelayCommand(CanExecute = nameof(CanSendAll))]
    private async Task SendAllAsync()
    {
        IsSending = true;
        ErrorMessage = null;
        SuccessMessage = null;
        try
        {
            var result = await _sender.Send(new SendStsSubmissionsCommand(null));
            if (result.IsError)
            {
                ErrorMessage = result.FirstError.Description;
                return;
            }

            SuccessMessage = $"Trasmissione completata: {result.Value.Sent} fatture inviate.";
            // LoadAsync clears ErrorMessage but not SuccessMessage, so the success text survives
            // the reload.
            await LoadAsync();
        }
        finally
        {
            IsSending = false;
        }
    }

    private bool CanSendAll() => !IsSending && HasReadyToSend;

    [RelayCommand(CanExecute = nameof(CanRecover))]
    private async Task RecoverAsync()
    {
        IsRecovering = true;
        ErrorMessage = null;
        SuccessMessage = null;
        try
        {
            var result = await _sender.Send(new RecoverStsSubmissionsCommand(RecoverFromDate));
            if (result.IsError)
            {
                ErrorMessage = result.FirstError.Description;
                return;
            }

            // For example, Recovered = 3 gives "Recuperate 3 fatture.", while 0 gives the message
            // that nothing was found in the selected period.
            SuccessMessage = result.Value.Recovered > 0
                ? $"Recuperate {result.Value.Recovered} fatture."
                : "Nessuna fattura da recuperare nel periodo selezionato.";
            await LoadAsync();
        }
        finally
        {
            IsRecovering = false;
        }
    }

    private bool CanRecover() => !IsRecovering;

    /// <summary>
    /// Used by the confirm, exclude and reset commands. Unlike send and recover, it sets no busy
    /// flag.
    /// </summary>
    private async Task SetStatusAsync(string submissionId, StsSubmissionStatus status)
    {
        ErrorMessage = null;
        var result = await _sender.Send(new SetStsSubmissionStatusCommand(submissionId, status));
        if (result.IsError)
        {
            ErrorMessage = result.FirstError.Description;
            return;
        }

        await LoadAsync();
    }
}
