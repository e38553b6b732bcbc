/*
 * Collects the outcome of one appointment and sends it as a RecordAppointmentOutcomeCommand
 * through the injected sender. Choosing the Rescheduled outcome shows a reschedule form, and the
 * command then also carries a new start and end. Confirm and cancel results go to the two
 * callbacks given by the caller, so the dialog never closes itself. IsBusy locks both commands
 * while the send runs.
 */
namespace Lorrenix.Infrastructure.Presentation.ViewModels.Appointments;

using Application.Appointments.Commands.RecordAppointmentOutcome;
using Application.Appointments.DTOs;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Domain.Appointments;
using Synaptrix;

public partial class RecordOutcomeDialogViewModel : ViewModelBase
{
    private readonly ISender _sender;
    private readonly AppointmentDto _appointment;
    private readonly Action _onConfirmed;
    private readonly Action _onCancelled;

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(ConfirmCommand))]
    [NotifyPropertyChangedFor(nameof(ShowRescheduleForm))]
    private AppointmentOutcome? _selectedOutcome;

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(ConfirmCommand))]
    private DateTimeOffset _rescheduledStart;

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(ConfirmCommand))]
    private DateTimeOffset _rescheduledEnd;

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(ConfirmCommand))]
    [NotifyCanExecuteChangedFor(nameof(CancelCommand))]
    private bool _isBusy;

    [ObservableProperty]
    private string? _errorMessage;

    public bool ShowRescheduleForm => SelectedOutcome == AppointmentOutcome.Rescheduled;

    public IReadOnlyList<AppointmentOutcome> AvailableOutcomes { get; } = Enum.GetValues<AppointmentOutcome>().ToList();

    public RecordOutcomeDialogViewModel(
        ISender sender,
        AppointmentDto appointment,
        Action onConfirmed,
        Action onCancelled)
    {
        _sender = sender;
        _appointment = appointment;
        _onConfirmed = onConfirmed;
        _onCancelled = onCancelled;

        // The proposed slot starts one day after the current end and keeps the original length in
        // whole minutes; an appointment from 10:00 to 10:45 gives 10:45 to 11:30 on the next day.
        _rescheduledStart = appointment.End.AddDays(1);
        _rescheduledEnd = appointment.End.AddDays(1).AddMinutes((int)(appointment.End - appointment.Start).TotalMinutes);
    }

    [RelayCommand(CanExecute = nameof(CanConfirm))]
    private async Task ConfirmAsync()
    {
        // Guards a direct call that skips CanConfirm, because SelectedOutcome.Value is read below.
        if (SelectedOutcome is null) return;
        IsBusy = true;
        ErrorMessage = null;

        try
        {
            var result = await _sender.Send(new RecordAppointmentOutcomeCommand(
                _appointment.Id,
                SelectedOutcome.Value,
                ShowRescheduleForm ? RescheduledStart : null,
                ShowRescheduleForm ? RescheduledEnd : null));

            if (result.IsError)
            {
                // The dialog stays open with the first error shown, so the user can change the
                // input and try again.
                ErrorMessage = result.FirstError.Description;
                return;
            }

            _onConfirmed();
        }
        finally
        {
            // Runs even if Send throws, so neither command stays disabled.
            IsBusy = false;
        }
    }

    [RelayCommand(CanExecute = nameof(CanCancel))]
    private void Cancel() => _onCancelled();

    /// <summary>
    /// While rescheduling, the end must be strictly after the start; equal times keep Confirm
    /// disabled.
    /// </summary>
    private bool CanConfirm() =>
        !IsBusy &&
        SelectedOutcome is not null &&
        (!ShowRescheduleForm || RescheduledEnd > RescheduledStart);

    private bool CanCancel() => !IsBusy;
}
