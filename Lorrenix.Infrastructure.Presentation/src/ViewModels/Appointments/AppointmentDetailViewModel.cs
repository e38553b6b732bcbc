/*
 * A view model for one appointment's detail screen that copies an AppointmentDto into bindable
 * properties, derives display and permission flags from it, and exposes commands. Edit, reschedule
 * and record-outcome requests are handed to caller-supplied callbacks unchanged. Consent,
 * regularization and deletion send a command through ISender and, on success, either update the
 * local DTO or call the delete callback. Every DTO replacement goes through ApplyAppointment,
 * which also raises change notifications for the properties computed from it.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Lorrenix.Application.Appointments.Commands.DeleteAppointment;
using Lorrenix.Application.Appointments.Commands.MarkConsentCollected;
using Lorrenix.Application.Appointments.Commands.ToggleAppointmentRegularized;
using Lorrenix.Application.Appointments.DTOs;
using Lorrenix.Application.Modules;
using Lorrenix.Domain.Appointments;
using Lorrenix.Domain.Modules;
using Synaptrix;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.Appointments;

public partial class AppointmentDetailViewModel : ViewModelBase
{
    private readonly ISender _sender;
    private readonly IModuleRegistry? _modules;
    private readonly Action<AppointmentDto> _onRescheduled;
    private readonly Action<AppointmentDto> _onOutcomeRecorded;
    private readonly Action<AppointmentDto> _onEditRequested;
    private readonly Action<AppointmentDto> _onRescheduleRequested;
    private readonly Action<AppointmentDto> _onOutcomeRequested;
    private readonly Action _onDeleted;
    /// <summary>
    /// The current DTO that all computed properties read. Replace it only through ApplyAppointment,
    /// or bindings on those properties will not refresh.
    /// </summary>
    private AppointmentDto _appointment;

    private string _subjectDisplayName = string.Empty;
    public string SubjectDisplayName { get => _subjectDisplayName; private set => SetProperty(ref _subjectDisplayName, value); }

    private string? _subjectPhone;
    public string? SubjectPhone { get => _subjectPhone; private set => SetProperty(ref _subjectPhone, value); }

    private string? _subjectEmail;
    public string? SubjectEmail { get => _subjectEmail; private set => SetProperty(ref _subjectEmail, value); }

    private DateTimeOffset _start;
    public DateTimeOffset Start { get => _start; private set => SetProperty(ref _start, value); }

    private DateTimeOffset _end;
    public DateTimeOffset End { get => _end; private set => SetProperty(ref _end, value); }

    /// <summary>
    /// Reads the DTO rather than the Resources property and has no setter, so ApplyAppointment
    /// raises its notification explicitly.
    /// </summary>
    public bool HasResources => _appointment.Resources.Count > 0;

    private IReadOnlyList<AppointmentResourceDto> _resources = Array.Empty<AppointmentResourceDto>();
    public IReadOnlyList<AppointmentResourceDto> Resources { get => _resources; private set => SetProperty(ref _resources, value); }

    private string? _notes;
    public string? Notes { get => _notes; private set => SetProperty(ref _notes, value); }

    /// <summary>
    /// Compared with the local clock each time it is read. Bindings re-read it only when
    /// ApplyAppointment raises its notification, not as time passes.
    /// </summary>
    public bool IsPast => _appointment.End < DateTimeOffset.Now;

    private bool _hasHistory;
    public bool HasHistory { get => _hasHistory; private set => SetProperty(ref _hasHistory, value); }

    private int _historyCount;
    public int HistoryCount { get => _historyCount; private set => SetProperty(ref _historyCount, value); }

    private IReadOnlyList<AppointmentHistoryEntryDto> _history = Array.Empty<AppointmentHistoryEntryDto>();
    public IReadOnlyList<AppointmentHistoryEntryDto> History { get => _history; private set => SetProperty(ref _history, value); }

    public bool HasOutcome => _appointment.Outcome.HasValue;
    public bool CanEdit => !_appointment.Outcome.HasValue;
    public bool CanReschedule => !_appointment.Outcome.HasValue;
    /// <summary>
    /// For example, an appointment that ended at 10:00 with no outcome gives true at 11:00. It
    /// gives false before 10:00, or once any outcome is set.
    /// </summary>
    public bool CanRecordOutcome => IsPast && !_appointment.Outcome.HasValue;
    public bool IsRegularized => _appointment.IsRegularized;

    /// <summary>
    /// Maps each outcome to an Italian display label. A missing outcome or any unlisted value
    /// yields null.
    /// </summary>
    public string? OutcomeLabel => _appointment.Outcome switch
    {
        AppointmentOutcome.Attended => "Presente",
        AppointmentOutcome.LateArrival => "In ritardo",
        AppointmentOutcome.NoShow => "Non presentato",
        AppointmentOutcome.Rescheduled => "Spostato",
        _ => null
    };

    /// <summary>
    /// A null module registry counts as DataPrivacy disabled. The button also needs a linked
    /// customer and consent not yet collected.
    /// </summary>
    public bool ShowConsentButton =>
        (_modules?.IsEnabled(LorrenixModule.DataPrivacy) ?? false) &&
        !_appointment.ConsentCollected &&
        _appointment.Subject.LinkedCustomerId is not null;

    /// <summary>
    /// Unlike ShowConsentButton, this does not require a linked customer. A null registry still
    /// hides it.
    /// </summary>
    public bool ShowConsentStatus =>
        (_modules?.IsEnabled(LorrenixModule.DataPrivacy) ?? false) &&
        _appointment.ConsentCollected;

    public AppointmentDetailViewModel(
        ISender sender,
        AppointmentDto appointment,
        Action<AppointmentDto>? onRescheduled = null,
        Action<AppointmentDto>? onOutcomeRecorded = null,
        Action<AppointmentDto>? onEditRequested = null,
        Action<AppointmentDto>? onRescheduleRequested = null,
        Action<AppointmentDto>? onOutcomeRequested = null,
        Action? onDeleted = null,
        IModuleRegistry? modules = null)
    {
        _sender = sender;
        _modules = modules;
        _appointment = appointment;
        // Null callbacks become no-ops, so the command methods can invoke them without null
        // checks.
        _onRescheduled = onRescheduled ?? (_ => { });
        _onOutcomeRecorded = onOutcomeRecorded ?? (_ => { });
        _onEditRequested = onEditRequested ?? (_ => { });
        _onRescheduleRequested = onRescheduleRequested ?? (_ => { });
        _onOutcomeRequested = onOutcomeRequested ?? (_ => { });
        _onDeleted = onDeleted ?? (() => { });

        // Fills every bindable property from the initial DTO.
        ApplyAppointment(appointment);
    }

    private void ApplyAppointment(AppointmentDto dto)
    {
        // Assigned first because the property setters below raise change events. Handlers may then
        // read computed properties that depend on this field.
        _appointment = dto;
        SubjectDisplayName = dto.Subject.DisplayName;
        SubjectPhone = dto.Subject.Phone;
        SubjectEmail = dto.Subject.Email;
        Start = dto.Start;
        End = dto.End;
        Resources = dto.Resources;
        Notes = dto.Notes;
        // Both values come from HistoryEntriesCount, not from the length of History.
        HasHistory = dto.HistoryEntriesCount > 0;
        HistoryCount = dto.HistoryEntriesCount;
        History = dto.History;
        // Computed properties have no setter to raise change events, so each is notified here. A
        // new computed property needs its own line here.
        OnPropertyChanged(nameof(HasResources));
        OnPropertyChanged(nameof(IsPast));
        OnPropertyChanged(nameof(HasOutcome));
        OnPropertyChanged(nameof(CanEdit));
        OnPropertyChanged(nameof(CanReschedule));
        OnPropertyChanged(nameof(CanRecordOutcome));
        OnPropertyChanged(nameof(ShowConsentButton));
        OnPropertyChanged(nameof(ShowConsentStatus));
        OnPropertyChanged(nameof(OutcomeLabel));
        OnPropertyChanged(nameof(IsRegularized));
    }

    /// <summary>
    /// The toolkit generates an IsBusy property with change notification from this field.
    /// </summary>
    [ObservableProperty]
    private bool _isBusy;

    [ObservableProperty]
    private string? _errorMessage;

    [ObservableProperty]
    private bool _isHistoryExpanded;

    [RelayCommand]
    private void RequestEdit() => _onEditRequested(_appointment);

    [RelayCommand]
    private void RequestReschedule() => _onRescheduleRequested(_appointment);

    [RelayCommand]
    private void RequestRecordOutcome() => _onOutcomeRequested(_appointment);

    /// <summary>
    /// Only flips the local expansion state; nothing is sent.
    /// </summary>
    [RelayCommand]
    private void ToggleHistory() => IsHistoryExpanded = !IsHistoryExpanded;

    [RelayCommand]
    private async Task MarkConsentCollectedAsync()
    {
        // Each async command sets busy and clears the previous error before sending. The finally
        // block resets busy on success, on an error result and on an exception alike.
        IsBusy = true;
        ErrorMessage = null;
        try
        {
            var result = await _sender.Send(new MarkConsentCollectedCommand(_appointment.Id));
            if (result.IsError)
            {
                // Only the first error's description is shown.
                ErrorMessage = result.FirstError.Description;
                return;
            }
            // On success, the local record is copied with the flag set instead of being reloaded.
            // Once ApplyAppointment runs, ShowConsentButton turns false and ShowConsentStatus may
            // turn true.
            ApplyAppointment(_appointment with { ConsentCollected = true });
        }
        finally
        {
            IsBusy = false;
        }
    }

    [RelayCommand]
    private async Task ToggleRegularizedAsync()
    {
        IsBusy = true;
        ErrorMessage = null;
        try
        {
            var result = await _sender.Send(new ToggleAppointmentRegularizedCommand(_appointment.Id));
            if (result.IsError)
            {
                ErrorMessage = result.FirstError.Description;
                return;
            }
            // The flag is flipped locally to match the toggle that was sent; for example, false
            // becomes true. The view model never reads the server's resulting value.
            ApplyAppointment(_appointment with { IsRegularized = !_appointment.IsRegularized });
        }
        finally
        {
            IsBusy = false;
        }
    }

    [RelayCommand]
    private async Task DeleteAsync()
    {
        IsBusy = true;
        ErrorMessage = null;
        try
        {
            var result = await _sender.Send(new DeleteAppointmentCommand(_appointment.Id));
            if (result.IsError)
            {
                ErrorMessage = result.FirstError.Description;
                return;
            }
            // After deletion this view model leaves its own state unchanged. Only the callback is
            // invoked, and it decides what happens next.
            _onDeleted();
        }
        finally
        {
            IsBusy = false;
        }
    }
}
