/*
 * Drives the Google Calendar settings screen by sending queries and commands through ISender and
 * copying the results into observable properties. LoadAsync reads the connection status and, when
 * connected, the list of calendars. ConnectAsync starts device authorization, builds the
 * device-code dialog through the injected factory and starts its polling; OnDeviceDialogClosed
 * closes that dialog and reloads on success. Changes to ShowExternalEvents and SelectedCalendar
 * are pushed back as commands from the generated change hooks. Each operation sets IsBusy for its
 * duration and reports only the first error's description in ErrorMessage.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ErrorOr;
using Lorrenix.Application.Settings.GoogleCalendar.Commands.ConnectGoogleCalendar;
using Lorrenix.Application.Settings.GoogleCalendar.Commands.DisconnectGoogleCalendar;
using Lorrenix.Application.Settings.GoogleCalendar.Commands.SelectGoogleCalendar;
using Lorrenix.Application.Settings.GoogleCalendar.Commands.SetShowExternalEvents;
using Lorrenix.Application.Settings.GoogleCalendar.Queries.GetGoogleCalendarConnectionStatus;
using Lorrenix.Application.Settings.GoogleCalendar.Queries.ListGoogleCalendars;
using Lorrenix.Domain.Appointments.GoogleCalendar;
using Synaptrix;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.Settings;

public partial class GoogleCalendarSettingsViewModel : ViewModelBase
{
    private readonly ISender _sender;
    /// <summary>
    /// Builds the device-code dialog from this view model and the authorization result returned by
    /// the connect command.
    /// </summary>
    private readonly Func<GoogleCalendarSettingsViewModel, DeviceAuthorizationResult, GoogleCalendarDeviceCodeDialogViewModel> _dialogFactory;

    [ObservableProperty] public partial bool IsConnected { get; set; }
    [ObservableProperty] public partial string? CalendarSummary { get; set; }
    [ObservableProperty] public partial string? CalendarId { get; set; }
    [ObservableProperty] public partial DateTimeOffset? ConnectedAt { get; set; }
    [ObservableProperty] public partial bool ShowExternalEvents { get; set; }
    [ObservableProperty] public partial bool IsBusy { get; set; }
    [ObservableProperty] public partial string? ErrorMessage { get; set; }
    [ObservableProperty] public partial ObservableCollection<GCalCalendarInfo> Calendars { get; set; } = [];
    [ObservableProperty] public partial GCalCalendarInfo? SelectedCalendar { get; set; }

    [ObservableProperty] public partial bool IsDeviceDialogOpen { get; set; }
    [ObservableProperty] public partial GoogleCalendarDeviceCodeDialogViewModel? DeviceDialog { get; set; }

    public GoogleCalendarSettingsViewModel(
        ISender sender,
        Func<GoogleCalendarSettingsViewModel, DeviceAuthorizationResult, GoogleCalendarDeviceCodeDialogViewModel> dialogFactory)
    {
        _sender = sender;
        _dialogFactory = dialogFactory;
        // Loading is started without awaiting, so the constructor returns at once and the
        // properties fill in as the queries complete.
        _ = LoadAsync();
    }

    public async Task LoadAsync()
    {
        IsBusy = true;
        ErrorMessage = null;
        try
        {
            ErrorOr<GoogleCalendarConnectionStatusDto> statusResult = await _sender.Send(new GetGoogleCalendarConnectionStatusQuery());
            // On a status error, the previous connection fields stay as they were and only
            // ErrorMessage changes.
            if (statusResult.IsError)
            {
                ErrorMessage = statusResult.FirstError.Description;
                return;
            }

            GoogleCalendarConnectionStatusDto status = statusResult.Value;
            IsConnected = status.IsConnected;
            CalendarSummary = status.CalendarSummary;
            CalendarId = status.CalendarId;
            ConnectedAt = status.ConnectedAt;
            ShowExternalEvents = status.ShowExternalEvents;

            if (IsConnected)
            {
                ErrorOr<IReadOnlyList<GCalCalendarInfo>> calendarsResult = await _sender.Send(new ListGoogleCalendarsQuery());
                // A failed calendar listing is ignored: Calendars and ErrorMessage are left
                // unchanged.
                if (!calendarsResult.IsError)
                {
                    Calendars = new ObservableCollection<GCalCalendarInfo>(calendarsResult.Value);
                    // CalendarId is already assigned, so OnSelectedCalendarChanged sees a matching
                    // ID and sends no select command; with no match the selection becomes null and
                    // is ignored too.
                    SelectedCalendar = Calendars.FirstOrDefault(c => c.Id == CalendarId);
                }
            }
        }
        finally
        {
            // The finally block clears IsBusy on the early error return and on exceptions alike.
            IsBusy = false;
        }
    }

    [RelayCommand]
    private async Task ConnectAsync()
    {
        IsBusy = true;
        ErrorMessage = null;
        try
        {
            ErrorOr<DeviceAuthorizationResult> result = await _sender.Send(new ConnectGoogleCalendarCommand());
            if (result.IsError)
            {
                ErrorMessage = result.FirstError.Description;
                return;
            }

            DeviceDialog = _dialogFactory(this, result.Value);
            IsDeviceDialogOpen = true;
            // Polling is not awaited, so this method finishes and IsBusy clears while the dialog
            // stays open.
            _ = DeviceDialog.StartPollingAsync();
        }
        finally
        {
            IsBusy = false;
        }
    }

    /// <summary>
    /// Clears the dialog state; only an authorized close triggers a reload of status and calendars.
    /// </summary>
    internal void OnDeviceDialogClosed(bool authorized)
    {
        IsDeviceDialogOpen = false;
        DeviceDialog = null;
        if (authorized)
            _ = LoadAsync();
    }

    [RelayCommand]
    private async Task DisconnectAsync()
    {
        IsBusy = true;
        ErrorMessage = null;
        try
        {
            ErrorOr<ErrorOr.Success> result = await _sender.Send(new DisconnectGoogleCalendarCommand());
            if (result.IsError)
            {
                ErrorMessage = result.FirstError.Description;
                return;
            }
            // The connection fields are not reset here; they come from the status query that
            // LoadAsync sends.
            await LoadAsync();
        }
        finally
        {
            IsBusy = false;
        }
    }

    private async Task ApplySelectedCalendarAsync(GCalCalendarInfo calendar)
    {
        IsBusy = true;
        ErrorMessage = null;
        try
        {
            ErrorOr<ErrorOr.Success> result = await _sender.Send(new SelectGoogleCalendarCommand(calendar.Id, calendar.Summary));
            if (result.IsError)
            {
                ErrorMessage = result.FirstError.Description;
                return;
            }
            // The local ID and summary change only after the command succeeds; on failure they
            // keep the previously stored calendar.
            CalendarId = calendar.Id;
            CalendarSummary = calendar.Summary;
        }
        finally
        {
            IsBusy = false;
        }
    }

    /// <summary>
    /// The generated hook fires only when the value actually changes, including the assignment in
    /// LoadAsync. The command's result is discarded.
    /// </summary>
    partial void OnShowExternalEventsChanged(bool value)
    {
        _ = _sender.Send(new SetShowExternalEventsCommand(value));
    }

    partial void OnSelectedCalendarChanged(GCalCalendarInfo? value)
    {
        // Null and the already stored calendar are skipped, e.g. the selection restored by
        // LoadAsync.
        if (value is null || value.Id == CalendarId)
            return;
        _ = ApplySelectedCalendarAsync(value);
    }
}
