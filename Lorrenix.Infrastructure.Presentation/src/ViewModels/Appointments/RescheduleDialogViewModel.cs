/*
 * Lets the user move an appointment to a new local date, hour and minute with a length in minutes,
 * and sends the result as a RescheduleAppointmentCommand. The start is held as separate date, hour
 * and minute fields, and ComputeStart joins them again whenever the end preview or the command
 * needs it. Each field notifies EndDisplay, so the preview of the end follows every edit. Results
 * go to callbacks given by the caller, and IsBusy locks both commands during the send.
 */
namespace Lorrenix.Infrastructure.Presentation.ViewModels.Appointments;

using Application.Appointments.Commands.RescheduleAppointment;
using Application.Appointments.DTOs;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Synaptrix;

public partial class RescheduleDialogViewModel : ViewModelBase
{
    private readonly ISender _sender;
    private readonly Guid _appointmentId;
    private readonly Action _onConfirmed;
    private readonly Action _onCancelled;

    private static readonly int[] _hours = Enumerable.Range(0, 24).ToArray();
    /// <summary>
    /// Minute choices go in five-minute steps: 0, 5, and so on up to 55, twelve entries in all.
    /// </summary>
    private static readonly int[] _minutes = Enumerable.Range(0, 12).Select(i => i * 5).ToArray();
    private static readonly int[] _quickDurations = [15, 30, 45, 60, 90, 120];

    public IReadOnlyList<int> AvailableHours => _hours;
    public IReadOnlyList<int> AvailableMinutes => _minutes;
    public IReadOnlyList<int> QuickDurations => _quickDurations;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(EndDisplay))]
    private DateTimeOffset _startDate;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(EndDisplay))]
    [NotifyPropertyChangedFor(nameof(StartMinuteIndex))]
    private int _startHour;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(EndDisplay))]
    private int _startMinute;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(EndDisplay))]
    [NotifyCanExecuteChangedFor(nameof(ConfirmCommand))]
    private int _durationMinutes;

    [ObservableProperty]
    private string? _reason;

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(ConfirmCommand))]
    [NotifyCanExecuteChangedFor(nameof(CancelCommand))]
    private bool _isBusy;

    [ObservableProperty]
    private string? _errorMessage;

    public int StartMinuteIndex
    {
        // Maps the minute to its position in the minute list, so 35 becomes index 7; any result
        // outside the list is clamped to 0 to 11.
        get => Math.Clamp(StartMinute / 5, 0, _minutes.Length - 1);
        set
        {
            var clamped = Math.Clamp(value, 0, _minutes.Length - 1);
            // Index 20 is clamped to 11 and stores minute 55.
            StartMinute = _minutes[clamped];
        }
    }

    public string EndDisplay
    {
        get
        {
            // The end is derived from the start plus the length and is never stored.
            var end = ComputeStart().AddMinutes(DurationMinutes);
            return $"{end:dddd dd MMM} alle {end:HH:mm}";
        }
    }

    public RescheduleDialogViewModel(
        ISender sender,
        Guid appointmentId,
        DateTimeOffset currentStart,
        DateTimeOffset currentEnd,
        Action onConfirmed,
        Action onCancelled)
    {
        _sender = sender;
        _appointmentId = appointmentId;
        _onConfirmed = onConfirmed;
        _onCancelled = onCancelled;

        // The fields are filled from local time, because ComputeStart reads them back as local
        // time.
        var local = currentStart.ToLocalTime();
        _startDate = local.Date;
        _startHour = local.Hour;
        // Rounds down to the minute grid, so 9:47 starts at 9:45.
        _startMinute = RoundToStep(local.Minute, 5);
        // A length under five minutes, or an end before the start, is raised to five minutes.
        _durationMinutes = Math.Max(5, (int)(currentEnd - currentStart).TotalMinutes);
    }

    /// <summary>
    /// Seconds are dropped, and the offset is the local offset on the chosen date and time.
    /// </summary>
    private DateTimeOffset ComputeStart() =>
        new DateTimeOffset(
            new DateTime(StartDate.Year, StartDate.Month, StartDate.Day, StartHour, StartMinute, 0, DateTimeKind.Local));

    /// <summary>
    /// Integer division floors non-negative values, so 47 with step 5 gives 45.
    /// </summary>
    private static int RoundToStep(int value, int step) => (value / step) * step;

    [RelayCommand]
    private void SetDuration(int minutes) => DurationMinutes = minutes;

    [RelayCommand(CanExecute = nameof(CanConfirm))]
    private async Task ConfirmAsync()
    {
        IsBusy = true;
        ErrorMessage = null;

        try
        {
            var start = ComputeStart();
            // The end is computed at send time, so it matches the EndDisplay preview.
            var end = start.AddMinutes(DurationMinutes);

            var result = await _sender.Send(new RescheduleAppointmentCommand(_appointmentId, start, end, Reason));
            if (result.IsError)
            {
                ErrorMessage = result.FirstError.Description;
                // The dialog stays open with the first error shown, so the user can change the
                // input and try again.
                return;
            }

            _onConfirmed();
        }
        finally
        {
            // Runs even if Send throws, so both commands become available again.
            IsBusy = false;
        }
    }

    [RelayCommand(CanExecute = nameof(CanCancel))]
    private void Cancel() => _onCancelled();

    /// <summary>
    /// Only the length is checked here; the start can be any date, hour and minute.
    /// </summary>
    private bool CanConfirm() => !IsBusy && DurationMinutes > 0;

    private bool CanCancel() => !IsBusy;
}
