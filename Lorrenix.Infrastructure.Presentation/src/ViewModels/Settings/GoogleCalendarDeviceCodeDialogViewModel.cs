/*
 * Drives the device-code sign-in dialog for Google Calendar. The user code and verification URL
 * come from the DeviceAuthorizationResult. The caller must then call StartPollingAsync, which
 * repeatedly sends PollGoogleCalendarAuthCommand until one of three things happens: a final
 * outcome, the code's lifetime running out, or cancellation. Cancel and a successful authorization
 * both go through Close, which cancels the shared token to stop polling and reports the result to
 * the parent settings view model.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Lorrenix.Application.Settings.GoogleCalendar.Commands.PollGoogleCalendarAuth;
using Lorrenix.Domain.Appointments.GoogleCalendar;
using Synaptrix;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.Settings;

public partial class GoogleCalendarDeviceCodeDialogViewModel : ViewModelBase
{
    private readonly ISender _sender;
    private readonly GoogleCalendarSettingsViewModel _parent;
    private readonly DeviceAuthorizationResult _authorization;
    /// <summary>
    /// Cancelled once by Close and never reset, so an instance cannot poll again after closing.
    /// </summary>
    private readonly CancellationTokenSource _cts = new();

    [ObservableProperty]
    private string? _userCode;

    [ObservableProperty]
    private string? _verificationUrl;

    [ObservableProperty]
    private string? _status;

    [ObservableProperty]
    private bool _isExpired;

    [ObservableProperty]
    private bool _isAuthorized;

    [ObservableProperty]
    private bool _isDenied;

    public GoogleCalendarDeviceCodeDialogViewModel(
        ISender sender,
        GoogleCalendarSettingsViewModel parent,
        DeviceAuthorizationResult authorization)
    {
        _sender = sender;
        _parent = parent;
        _authorization = authorization;
        UserCode = authorization.UserCode;
        VerificationUrl = authorization.VerificationUrl;
        Status = "In attesa di autorizzazione…";
    }

    public async Task StartPollingAsync()
    {
        // A zero or negative interval is raised to one second.
        var interval = TimeSpan.FromSeconds(Math.Max(1, _authorization.IntervalSeconds));
        // The deadline is fixed once at the start; for example, 600 seconds lets polling run for
        // ten minutes.
        var deadline = DateTimeOffset.UtcNow.AddSeconds(_authorization.ExpiresInSeconds);

        try
        {
            while (!_cts.IsCancellationRequested && DateTimeOffset.UtcNow < deadline)
            {
                try
                {
                    // Each poll is preceded by the wait. Cancellation during the wait ends the
                    // method without changing Status.
                    await Task.Delay(interval, _cts.Token);
                }
                catch (OperationCanceledException)
                {
                    return;
                }

                // Cancellation is checked only at the wait and the loop condition, not during
                // Send.
                var result = await _sender.Send(new PollGoogleCalendarAuthCommand(_authorization.DeviceCode));
                if (result.IsError)
                {
                    // A sender error is shown, but polling continues until the deadline.
                    Status = result.FirstError.Description;
                    continue;
                }

                var outcome = result.Value;
                if (outcome.IsSlowDown)
                {
                    // The added delay accumulates: for example, 5 seconds becomes 10 after one
                    // slow-down and 15 after a second.
                    interval += TimeSpan.FromSeconds(5);
                    continue;
                }
                if (outcome.IsPending)
                {
                    Status = "In attesa di autorizzazione…";
                    continue;
                }
                if (outcome.IsDenied)
                {
                    IsDenied = true;
                    Status = "Accesso negato dall'utente.";
                    return;
                }
                if (outcome.IsExpired)
                {
                    IsExpired = true;
                    Status = "Codice scaduto. Riprova.";
                    return;
                }
                // An outcome with no flag set falls through, and the loop polls again.
                if (outcome.IsAuthorized)
                {
                    IsAuthorized = true;
                    Status = "Autorizzazione riuscita.";
                    Close(authorized: true);
                    return;
                }
            }

            // The loop also ends on cancellation; only a passed deadline marks the code as
            // expired.
            if (DateTimeOffset.UtcNow >= deadline)
            {
                IsExpired = true;
                Status = "Codice scaduto. Riprova.";
            }
        }
        catch (Exception ex)
        {
            // Any other exception, for example one thrown by Send, ends polling and shows its
            // message.
            Status = ex.Message;
        }
    }

    [RelayCommand]
    private void Cancel() => Close(authorized: false);

    private void Close(bool authorized)
    {
        _cts.Cancel();
        // The parent receives true only from an authorized outcome and false from Cancel.
        _parent.OnDeviceDialogClosed(authorized);
    }
}
