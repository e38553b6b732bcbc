/*
 * Backs a dialog that registers a remote client device. The user enters a device name, and the
 * register command sends a RegisterRemoteClientCommand through the sender. On success, the
 * returned plain token is shown along with a QR code image of it. The parent settings view model
 * supplies the app key, last known public IP and external port for the QR payload, and also closes
 * the dialog. Once a token has been generated, registering again is disabled.
 */
using System.IO;
using System.Threading.Tasks;
using Avalonia.Media.Imaging;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ErrorOr;
using Lorrenix.Application.RemoteAccess.Commands.RegisterRemoteClient;
using QRCoder;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.RemoteAccess;

public partial class RegisterClientDialogViewModel : ViewModelBase
{
    private readonly Synaptrix.ISender _sender;
    private readonly RemoteAccessSettingsViewModel _parent;

    // Shared application key, displayed here for reference only.
    public string AppKey => _parent.AppKeyDisplay;

    /// <summary>
    /// Each change re-evaluates CanRegister, so the register action is enabled only while the name
    /// is not blank.
    /// </summary>
    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(RegisterCommand))]
    public partial string DeviceName { get; set; } = string.Empty;

    [ObservableProperty]
    public partial bool IsBusy { get; set; }

    [ObservableProperty]
    public partial string? ErrorMessage { get; set; }

    // Set after successful registration
    [ObservableProperty]
    public partial bool TokenGenerated { get; set; }

    [ObservableProperty]
    public partial string PlainToken { get; set; } = string.Empty;

    // QR code bitmap generated after token is shown
    [ObservableProperty]
    public partial Bitmap? QrCodeBitmap { get; set; }

    public RegisterClientDialogViewModel(Synaptrix.ISender sender, RemoteAccessSettingsViewModel parent)
    {
        _sender = sender;
        _parent = parent;
    }

    /// <summary>
    /// An error result only sets ErrorMessage and leaves TokenGenerated false; the finally block
    /// resets IsBusy even when Send throws.
    /// </summary>
    [RelayCommand(CanExecute = nameof(CanRegister))]
    private async Task RegisterAsync()
    {
        IsBusy = true;
        ErrorMessage = null;
        try
        {
            // The name is trimmed first, so "  Phone " is registered as "Phone".
            var result = await _sender.Send(new RegisterRemoteClientCommand(DeviceName.Trim()));

            if (result.IsError)
            {
                ErrorMessage = result.FirstError.Description;
                return;
            }

            PlainToken = result.Value.PlainToken;
            QrCodeBitmap = BuildQrBitmap(result.Value.PlainToken);
            TokenGenerated = true;
        }
        finally
        {
            IsBusy = false;
        }
    }

    /// <summary>
    /// A whitespace-only name, a request in progress or an already issued token each disables
    /// registration.
    /// </summary>
    private bool CanRegister() => !IsBusy && !string.IsNullOrWhiteSpace(DeviceName) && !TokenGenerated;

    [RelayCommand]
    private void Close() => _parent.CloseRegisterDialog();

    // Builds a QR code bitmap embedding host + port + appKey + token as a deep link
    // using the lorrenix:// URL scheme.
    // Falls back to appKey + token only if host/port are not yet known.
    private Bitmap BuildQrBitmap(string token)
    {
        var host    = _parent.LastKnownPublicIp ?? string.Empty;
        var port    = _parent.LastKnownExternalPort ?? 0;
        var appKey  = _parent.AppKeyDisplay ?? string.Empty;

        // The full link needs both a positive port and a non-empty host; an unknown port (0) or
        // missing IP gives a link with only the app key and token.
        var payload = port > 0 && host.Length > 0
            ? $"lorrenix://remote?host={host}&port={port}&appkey={appKey}&token={token}"
            : $"lorrenix://remote?appkey={appKey}&token={token}";

        // Generate QR code — ECC level M
        using var gen      = new QRCodeGenerator();
        using var qrData   = gen.CreateQrCode(payload, QRCodeGenerator.ECCLevel.M);
        // Dark foreground (0x000000FF), light background (0xFFFFFFFF), pixelsPerModule = 8
        using var pngQr    = new PngByteQRCode(qrData);
        var pngBytes       = pngQr.GetGraphic(pixelsPerModule: 8,
                                 darkColorRgba: new byte[] { 0, 0, 0, 255 },
                                 lightColorRgba: new byte[] { 255, 255, 255, 255 },
                                 drawQuietZones: true);

        using var ms = new MemoryStream(pngBytes);
        return new Bitmap(ms);
    }
}
