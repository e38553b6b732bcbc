/*
 * Runs a LAN pairing dialog. On construction it starts pairing through the sender, keeps the
 * returned app key and TCP port, and then waits on the pairing server for an incoming request. A
 * received request is shown with its formatted code and can be accepted or rejected. Accepting
 * registers a remote client, sends its token, the app key, the port and any signaling values back,
 * then stops the server; rejecting returns to broadcasting and waits again. State drives the Is*
 * flags, and IsBusy together with HasPendingRequest gates the accept and reject commands.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ErrorOr;
using Synaptrix;
using Lorrenix.Application.RemoteAccess;
using Lorrenix.Application.RemoteAccess.Commands.RegisterRemoteClient;
using Lorrenix.Application.RemoteAccess.Commands.StartLanPairing;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.RemoteAccess;

public partial class LanPairingViewModel : ViewModelBase
{
    private readonly ISender _sender;
    private readonly ILanPairingServer _pairingServer;
    private readonly RemoteAccessSettingsViewModel _parent;
    private readonly ISignalingTokenProvider? _signalingTokenProvider;
    private CancellationTokenSource? _waitCts;
    private LanPairingRequest? _pendingRequest;
    private int _tcpPort;
    private string _appKey = "";

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsBroadcasting))]
    [NotifyPropertyChangedFor(nameof(IsRequestReceived))]
    [NotifyPropertyChangedFor(nameof(IsAccepted))]
    [NotifyPropertyChangedFor(nameof(IsError))]
    private LanPairingState _state;

    [ObservableProperty]
    private string _pendingDeviceName = string.Empty;

    [ObservableProperty]
    private string _pendingPairingCode = string.Empty;

    [ObservableProperty]
    private string _acceptedDeviceName = string.Empty;

    [ObservableProperty]
    private string? _errorMessage;

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(AcceptCommand))]
    [NotifyCanExecuteChangedFor(nameof(RejectCommand))]
    private bool _isBusy;

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(AcceptCommand))]
    [NotifyCanExecuteChangedFor(nameof(RejectCommand))]
    private bool _hasPendingRequest;

    public bool IsBroadcasting => State == LanPairingState.Broadcasting;
    public bool IsRequestReceived => State == LanPairingState.RequestReceived;
    public bool IsAccepted => State == LanPairingState.Accepted;
    public bool IsError => State == LanPairingState.Error;

    public LanPairingViewModel(
        ISender sender,
        ILanPairingServer pairingServer,
        RemoteAccessSettingsViewModel parent,
        ISignalingTokenProvider? signalingTokenProvider = null)
    {
        _sender = sender;
        _pairingServer = pairingServer;
        _parent = parent;
        _signalingTokenProvider = signalingTokenProvider;

        // InitAsync is not awaited, so the constructor returns while State still holds its default
        // value.
        _ = InitAsync();
    }

    private async Task InitAsync()
    {
        IsBusy = true;
        ErrorMessage = null;
        try
        {
            var startResult = await _sender.Send(new StartLanPairingCommand());
            if (startResult.IsError)
            {
                ErrorMessage = startResult.FirstError.Description;
                State = LanPairingState.Error;
                return;
            }

            _appKey = startResult.Value.AppKey;
            _tcpPort = startResult.Value.TcpPort;
            State = LanPairingState.Broadcasting;
        }
        finally
        {
            IsBusy = false;
        }

        // Waiting starts only after a successful start. It sits outside the try, so IsBusy is
        // already false, and the error path returns before reaching it.
        _ = PollForRequestAsync();
    }

    private async Task PollForRequestAsync()
    {
        // Any earlier wait is cancelled before the field is replaced with a new source.
        _waitCts?.Cancel();
        _waitCts = new CancellationTokenSource();

        var request = await _pairingServer.WaitForPairingRequestAsync(_waitCts.Token);

        // The field is read after the await, so this checks whichever source is current then. A
        // null request or a cancellation, for example from CancelAsync, leaves the state
        // unchanged.
        if (request is null || _waitCts.IsCancellationRequested)
            return;

        _pendingRequest = request;
        HasPendingRequest = true;
        PendingDeviceName = request.DeviceName;
        PendingPairingCode = FormatCode(request.PairingCode);
        State = LanPairingState.RequestReceived;
    }

    private static string FormatCode(string code)
    {
        // Example: "123456" becomes "123 456"; a code of any other length is shown unchanged.
        if (code.Length == 6)
            return $"{code[..3]} {code[3..]}";
        return code;
    }

    [RelayCommand(CanExecute = nameof(CanAcceptOrReject))]
    private async Task AcceptAsync()
    {
        if (_pendingRequest is null) return;

        IsBusy = true;
        ErrorMessage = null;
        try
        {
            // The device is registered first because its plain token is part of the accept
            // message.
            var registerResult = await _sender.Send(new RegisterRemoteClientCommand(_pendingRequest.DeviceName));
            if (registerResult.IsError)
            {
                ErrorMessage = registerResult.FirstError.Description;
                State = LanPairingState.Error;
                return;
            }

            // The three signaling values are null when no token provider was injected.
            await _pairingServer.SendAcceptAsync(
                _pendingRequest,
                registerResult.Value.PlainToken,
                _appKey,
                _tcpPort,
                _signalingTokenProvider?.GetAccessToken(),
                _signalingTokenProvider?.GetRefreshToken(),
                _signalingTokenProvider?.GetServerBaseUrl());

            // The server is stopped after one accepted device, and no new wait is started.
            await _pairingServer.StopAsync();

            AcceptedDeviceName = _pendingRequest.DeviceName;
            _pendingRequest = null;
            HasPendingRequest = false;
            State = LanPairingState.Accepted;
        }
        finally
        {
            IsBusy = false;
        }
    }

    [RelayCommand(CanExecute = nameof(CanAcceptOrReject))]
    private async Task RejectAsync()
    {
        if (_pendingRequest is null) return;

        await _pairingServer.SendRejectAsync(_pendingRequest);

        _pendingRequest = null;
        HasPendingRequest = false;
        // After rejecting, the view goes back to Broadcasting and a fresh wait begins for the next
        // request.
        State = LanPairingState.Broadcasting;

        _ = PollForRequestAsync();
    }

    /// <summary>
    /// Both flags notify these commands, so their CanExecute is re-evaluated whenever either
    /// changes.
    /// </summary>
    private bool CanAcceptOrReject() => !IsBusy && HasPendingRequest;

    [RelayCommand]
    private async Task CancelAsync()
    {
        // The wait is cancelled before the server stops, so a request that is still arriving is
        // ignored rather than shown.
        _waitCts?.Cancel();
        await _pairingServer.StopAsync();
        _parent.CloseRegisterDialog();
    }
}
