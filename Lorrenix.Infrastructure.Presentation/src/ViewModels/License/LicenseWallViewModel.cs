using System;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Lorrenix.Licensing;
using Lorrenix.Licensing.Model;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.License;

public sealed partial class LicenseWallViewModel : ObservableObject
{
    private readonly ILicenseService _licenseService;

    /// <summary>Disable the retry button while a check is in progress so the
    /// user can't double-fire the verification.</summary>
    [ObservableProperty]
    private bool _isChecking;

    /// <summary>Toggles a hint about why the current licence isn't accepted —
    /// the user might want to stay on the old version (if their licence still
    /// covers it) or look for a renewed licence that covers the new one.</summary>
    [ObservableProperty]
    private bool _isVersionMismatch;

    /// <summary>
    /// Raised only after a retry that returns Valid, never from the constructor, even when the
    /// initial status is already Valid.
    /// </summary>
    public event Action? LicenseActivated;

    public string RetryLabel => IsChecking ? "Verifica in corso…" : "Riprova";

    [ObservableProperty]
    private string _statusTitle = string.Empty;

    [ObservableProperty]
    private string _statusMessage = string.Empty;

    [ObservableProperty]
    private string _checkFeedback = string.Empty;

    public LicenseWallViewModel(ILicenseService licenseService, LicenseVerificationResult status)
    {
        _licenseService = licenseService;
        // This fills the title and message before the first render. Unlisted results fall to the
        // generic default arm.
        ApplyStatus(status);
    }

    [RelayCommand(CanExecute = nameof(CanRetry))]
    private async Task RetryAsync()
    {
        // Reset the last hint before each new attempt — if the retry suddenly
        // succeeds we don't want to leave a stale "nessuna licenza valida
        // trovata" message behind.
        CheckFeedback = string.Empty;
        IsChecking = true;
        try
        {
            var result = await _licenseService.SyncAsync();
            if (result == LicenseVerificationResult.Valid)
            {
                // The wall copy is not updated on success. Dismissing the wall is left to whoever
                // handles this event.
                LicenseActivated?.Invoke();
            }
            else
            {
                // Update the wall with the latest status hint.
                ApplyStatus(result);
                // Only results other than Valid reach this point, so the hint never appears
                // alongside a successful activation.
                CheckFeedback = "Nessuna licenza valida trovata. Riprova dopo aver contattato il rivenditore.";
            }
        }
        catch
        {
            // Any exception from SyncAsync lands here, and the last status copy stays on screen.
            CheckFeedback = "Impossibile raggiungere il server. Verifica la connessione e riprova.";
        }
        finally
        {
            // Runs even when SyncAsync throws, so the retry button is never left disabled after a
            // failed attempt.
            IsChecking = false;
        }
    }

    private bool CanRetry() => !IsChecking;

    /// <summary>
    /// RetryLabel is computed, so it raises no change notification of its own. Both calls here keep
    /// the button's enabled state and text in step with IsChecking.
    /// </summary>
    partial void OnIsCheckingChanged(bool value)
    {
        RetryCommand.NotifyCanExecuteChanged();
        OnPropertyChanged(nameof(RetryLabel));
    }

    /// <summary>Single source of truth for the wall copy. Used both for the
    /// initial render and after a retry that came back as still-invalid.</summary>
    private void ApplyStatus(LicenseVerificationResult status)
    {
        // This is recomputed on every call, so the hint clears when a later retry returns a
        // different status.
        IsVersionMismatch = status == LicenseVerificationResult.ProductRequirementNotMet;

        (StatusTitle, StatusMessage) = status switch
        {
            LicenseVerificationResult.NoLicenseFound =>
                ("Nessuna licenza trovata",
                 "Non è stata trovata una licenza valida per questo software su questo dispositivo.\n\n" +
                 "Contatta il tuo rivenditore per attivare la licenza."),

            LicenseVerificationResult.ProductRequirementNotMet =>
                ("Licenza non aggiornata",
                 "La licenza presente non copre questa versione del software.\n\n" +
                 "Puoi continuare ad usare la versione precedente, oppure contatta il tuo rivenditore " +
                 "per aggiornare la licenza alla versione corrente."),

            LicenseVerificationResult.HardwareMismatch =>
                ("Licenza associata a un altro dispositivo",
                 "La licenza è registrata su un dispositivo diverso da questo.\n\n" +
                 "Contatta il tuo rivenditore per trasferire la licenza su questo dispositivo."),

            LicenseVerificationResult.DeveloperMismatch =>
                ("Licenza non valida per questa azienda",
                 "La licenza presente è associata a un'azienda diversa.\n\n" +
                 "Contatta il tuo rivenditore per verificare la configurazione della licenza."),

            LicenseVerificationResult.SignatureInvalid or
            LicenseVerificationResult.Tampered =>
                ("Licenza non valida",
                 "La licenza presente risulta non valida o potrebbe essere stata manomessa.\n\n" +
                 "Contatta il tuo rivenditore per ottenere una nuova licenza."),

            LicenseVerificationResult.TrialExpired =>
                ("Licenza scaduta",
                 "Il periodo di accesso incluso in questa licenza promozionale è terminato.\n\n" +
                 "Acquista una licenza completa per continuare a utilizzare il software."),

            _ =>
                ("Licenza non disponibile",
                 "Non è possibile verificare la licenza di questo software.\n\n" +
                 "Contatta il tuo rivenditore per assistenza.")
        };
    }
}
