/*
 * Holds the state of the remote access settings screen: it reads the service status and the
 * registered clients through the sender, and exposes commands to switch the service on or off,
 * revoke or delete a client, and open a pairing dialog. Each operation sets IsBusy, clears
 * ErrorMessage, sends one request and, on success, reloads everything through LoadAsync. While
 * IsBusy is true, the toggle, revoke and delete commands report that they cannot execute. Client
 * rows keep a reference back to this instance and route their actions into its revoke and delete
 * commands.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ErrorOr;
using Lorrenix.Application.RemoteAccess.Commands.DeleteRemoteClient;
using Lorrenix.Application.RemoteAccess.Commands.DisableRemoteAccess;
using Lorrenix.Application.RemoteAccess.Commands.EnableRemoteAccess;
using Lorrenix.Application.RemoteAccess.Commands.RevokeRemoteClient;
using Lorrenix.Application.RemoteAccess.Queries.GetRegisteredClients;
using Lorrenix.Application.RemoteAccess.Queries.GetRemoteAccessStatus;
using Synaptrix;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.RemoteAccess;

public partial class RemoteAccessSettingsViewModel : ViewModelBase
{
    private readonly ISender _sender;
    /// <summary>
    /// The factory receives this instance, so the dialog it builds can reach back to it.
    /// </summary>
    private readonly Func<RemoteAccessSettingsViewModel, LanPairingViewModel> _pairingDialogFactory;

    [ObservableProperty]
    private bool _isEnabled;

    [ObservableProperty]
    private bool _isRunning;

    [ObservableProperty]
    private int _localPort;

    [ObservableProperty]
    private string? _lastKnownPublicIp;

    [ObservableProperty]
    private int? _lastKnownExternalPort;

    [ObservableProperty]
    private string? _lastNatProtocol;

    [ObservableProperty]
    private bool _lastNatMappingSucceeded;

    [ObservableProperty]
    private string _appKeyDisplay = string.Empty;

    [ObservableProperty]
    private ObservableCollection<RemoteClientRowViewModel> _clients = [];

    /// <summary>
    /// Each change to IsBusy makes the three listed commands re-query CanExecute; opening the
    /// register dialog is not gated.
    /// </summary>
    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(ToggleEnabledCommand))]
    [NotifyCanExecuteChangedFor(nameof(RevokeClientCommand))]
    [NotifyCanExecuteChangedFor(nameof(DeleteClientCommand))]
    private bool _isBusy;

    [ObservableProperty]
    private string? _errorMessage;

    [ObservableProperty]
    private bool _isRegisterDialogOpen;

    [ObservableProperty]
    private LanPairingViewModel? _registerDialog;

    public RemoteAccessSettingsViewModel(
        ISender sender,
        Func<RemoteAccessSettingsViewModel, LanPairingViewModel> pairingDialogFactory)
    {
        _sender = sender;
        _pairingDialogFactory = pairingDialogFactory;
        // Loading starts without being awaited, so the constructor returns before any data
        // arrives.
        _ = LoadAsync();
    }

    public async Task LoadAsync()
    {
        IsBusy = true;
        ErrorMessage = null;
        try
        {
            ErrorOr<Lorrenix.Application.RemoteAccess.DTOs.RemoteAccessStatusDto> statusResult =
                await _sender.Send(new GetRemoteAccessStatusQuery());

            // A failed status query stops the load and leaves the previous status values and
            // client list in place.
            if (statusResult.IsError)
            {
                ErrorMessage = statusResult.FirstError.Description;
                return;
            }

            Lorrenix.Application.RemoteAccess.DTOs.RemoteAccessStatusDto dto = statusResult.Value;
            IsEnabled = dto.IsEnabled;
            IsRunning = dto.IsRunning;
            LocalPort = dto.LocalPort;
            LastKnownPublicIp = dto.LastKnownPublicIp;
            LastKnownExternalPort = dto.LastKnownExternalPort;
            LastNatProtocol = dto.LastNatProtocol;
            LastNatMappingSucceeded = dto.LastNatMappingSucceeded;
            AppKeyDisplay = dto.AppKey.ToString();

            ErrorOr<IReadOnlyList<Lorrenix.Application.RemoteAccess.DTOs.RemoteClientDto>> clientsResult =
                await _sender.Send(new GetRegisteredClientsQuery());

            // A failed client query returns without setting ErrorMessage, so the status fields are
            // already updated while Clients keeps its old contents.
            if (clientsResult.IsError)
            {
                return;
            }

            // The whole collection is replaced rather than edited, so the property change notifies
            // bindings; each row gets this instance as its parent.
            Clients = new ObservableCollection<RemoteClientRowViewModel>(
                clientsResult.Value.Select(c => new RemoteClientRowViewModel(c, this)));
        }
        finally
        {
            IsBusy = false;
        }
    }

    [RelayCommand(CanExecute = nameof(CanToggle))]
    private async Task ToggleEnabledAsync()
    {
        IsBusy = true;
        ErrorMessage = null;
        try
        {
            // IsEnabled is read as the requested new state: false means disable. If the request
            // fails, the flag is flipped back so it matches the real state.
            if (!IsEnabled)
            {
                ErrorOr<Success> disableResult = await _sender.Send(new DisableRemoteAccessCommand());
                if (disableResult.IsError)
                {
                    ErrorMessage = disableResult.FirstError.Description;
                    IsEnabled = true;
                    return;
                }

                // IsRunning is cleared right away after a successful disable, before the reload
                // refreshes it.
                IsRunning = false;
            }
            else
            {
                // When the enable request fails, IsEnabled is reset to false and the reload is
                // skipped.
                ErrorOr<Success> enableResult = await _sender.Send(new EnableRemoteAccessCommand());
                if (enableResult.IsError)
                {
                    ErrorMessage = enableResult.FirstError.Description;
                    IsEnabled = false;
                    return;
                }
            }

            // The reload brings in the real status values, including IsRunning, after either
            // change.
            await LoadAsync();
        }
        finally
        {
            IsBusy = false;
        }
    }

    private bool CanToggle()
    {
        return !IsBusy;
    }

    [RelayCommand]
    private void OpenRegisterDialog()
    {
        // A new dialog instance is built on every open.
        RegisterDialog = _pairingDialogFactory(this);
        IsRegisterDialogOpen = true;
    }

    /// <summary>
    /// Drops the dialog and reloads, so the list shows any client registered in the meantime.
    /// </summary>
    internal void CloseRegisterDialog()
    {
        IsRegisterDialogOpen = false;
        RegisterDialog = null;
        _ = LoadAsync();
    }

    [RelayCommand(CanExecute = nameof(CanRevoke))]
    private async Task RevokeClientAsync(Guid clientId)
    {
        IsBusy = true;
        ErrorMessage = null;
        try
        {
            ErrorOr<Success> result = await _sender.Send(new RevokeRemoteClientCommand(clientId));
            if (result.IsError)
            {
                ErrorMessage = result.FirstError.Description;
                return;
            }

            await LoadAsync();
        }
        finally
        {
            IsBusy = false;
        }
    }

    /// <summary>
    /// The client id is ignored; only the busy state decides.
    /// </summary>
    private bool CanRevoke(Guid _)
    {
        return !IsBusy;
    }

    [RelayCommand(CanExecute = nameof(CanDelete))]
    private async Task DeleteClientAsync(Guid clientId)
    {
        IsBusy = true;
        ErrorMessage = null;
        try
        {
            // Deletion reports Deleted instead of Success, but the error handling and reload
            // follow the same steps as revoke.
            ErrorOr<Deleted> result = await _sender.Send(new DeleteRemoteClientCommand(clientId));
            if (result.IsError)
            {
                ErrorMessage = result.FirstError.Description;
                return;
            }

            await LoadAsync();
        }
        finally
        {
            IsBusy = false;
        }
    }

    private bool CanDelete(Guid _)
    {
        return !IsBusy;
    }
}
