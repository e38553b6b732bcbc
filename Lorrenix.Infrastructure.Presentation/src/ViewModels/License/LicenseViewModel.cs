/*
 * Shows the license service's current state for display and lets the user start a server sync. The
 * constructor and each refresh call ApplyCurrentLicense, which reads CurrentStatus, CurrentLicense
 * and AllowedModules and maps them to Italian labels, hex colors, formatted dates and module
 * items. RefreshAsync wraps SyncAsync and turns its result or failure into feedback text and an
 * error flag. Generated change hooks keep the command's enabled state and the derived properties
 * in step with IsLoading and the feedback fields.
 */
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Lorrenix.Licensing;
using Lorrenix.Licensing.Model;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.License;

public sealed partial class LicenseViewModel : ViewModelBase
{
    private readonly ILicenseService _licenseService;

    [ObservableProperty]
    private bool _isLoading;

    [ObservableProperty]
    private bool _isValid;

    [ObservableProperty]
    private string _statusLabel = string.Empty;

    /// <summary>
    /// Hex color for the status label; the gray default matches the NoLicense and unknown cases in
    /// ApplyCurrentLicense.
    /// </summary>
    [ObservableProperty]
    private string _statusColor = "#6B7075";

    /// <summary>
    /// The dash placeholder stays until a license is read, and ApplyCurrentLicense restores it when
    /// there is none.
    /// </summary>
    [ObservableProperty]
    private string _licenseId = "—";

    [ObservableProperty]
    private string _companyName = "—";

    [ObservableProperty]
    private string _validUntilYear = "—";

    [ObservableProperty]
    private string _activatedAt = "—";

    [ObservableProperty]
    private string _machineId = "—";

    [ObservableProperty]
    private string _issuedAt = "—";

    public ObservableCollection<ModuleItem> AllowedModuleItems { get; } = [];

    /// <summary>
    /// Being computed from the collection, it raises no notification itself, so ApplyCurrentLicense
    /// raises it after refilling.
    /// </summary>
    public bool HasAllowedModules => AllowedModuleItems.Count > 0;

    [ObservableProperty]
    private string _refreshFeedback = string.Empty;

    [ObservableProperty]
    private bool _isRefreshError;

    /// <summary>
    /// Depends on IsLoading, whose change hook raises this property's notification.
    /// </summary>
    public string RefreshButtonLabel => IsLoading ? "Verifica in corso…" : "Verifica licenza";

    /// <summary>
    /// True only when a refresh left non-empty feedback without the error flag; both change hooks
    /// below raise it.
    /// </summary>
    public bool IsRefreshSuccess => !IsRefreshError && !string.IsNullOrEmpty(RefreshFeedback);

    public LicenseViewModel(ILicenseService licenseService)
    {
        _licenseService = licenseService;
        // Fills the fields at once from the service's current state, before any sync.
        ApplyCurrentLicense();
    }

    /// <summary>
    /// CanRefresh disables the generated RefreshCommand while a sync runs, so calls cannot overlap.
    /// </summary>
    [RelayCommand(CanExecute = nameof(CanRefresh))]
    private async Task RefreshAsync()
    {
        IsLoading = true;
        // Clearing old feedback makes IsRefreshSuccess false during the new attempt.
        RefreshFeedback = string.Empty;
        IsRefreshError = false;
        try
        {
            LicenseVerificationResult result = await _licenseService.SyncAsync(CancellationToken.None);
            // Displayed details come from the service properties, not the result, so they are
            // re-read whatever the outcome.
            ApplyCurrentLicense();
            (string Text, bool IsError) = result switch
            {
                LicenseVerificationResult.Valid => ("Licenza verificata con successo.", false),
                LicenseVerificationResult.EncoderMismatch => ("La licenza non copre questa versione. Aggiorna la licenza.", true),
                LicenseVerificationResult.MachineMismatch => ("La licenza è registrata su un altro dispositivo.", true),
                LicenseVerificationResult.NoLicense => ("Nessuna licenza trovata per questo account.", true),
                LicenseVerificationResult.TrialExpired => ("La licenza promozionale è scaduta. Acquista una licenza completa.", true),
                _ => ("Stato licenza non valido. Contatta il rivenditore.", true)
            };
            // For example, MachineMismatch sets the device message with IsError true, while
            // CompanyMismatch, Corrupt and SignatureInvalid fall to the generic dealer message.
            RefreshFeedback = Text;
            IsRefreshError = IsError;
        }
        catch
        {
            // Any exception, from SyncAsync or ApplyCurrentLicense, is reported as a connection
            // failure.
            RefreshFeedback = "Impossibile contattare il server. Verifica la connessione.";
            IsRefreshError = true;
        }
        finally
        {
            // Runs after success or failure, so the command is enabled again.
            IsLoading = false;
        }
    }

    private bool CanRefresh() => !IsLoading;

    private void ApplyCurrentLicense()
    {
        LicenseVerificationResult status = _licenseService.CurrentStatus;
        LicensePayload? license = _licenseService.CurrentLicense;
        // Only Valid counts; every other status leaves IsValid false.
        IsValid = status == LicenseVerificationResult.Valid;
        (StatusLabel, StatusColor) = status switch
        {
            LicenseVerificationResult.Valid => ("Attiva", "#30953B"),
            LicenseVerificationResult.NoLicense => ("Non attivata", "#6B7075"),
            LicenseVerificationResult.EncoderMismatch => ("Aggiornamento richiesto", "#F93920"),
            LicenseVerificationResult.MachineMismatch => ("Dispositivo non autorizzato", "#F93920"),
            LicenseVerificationResult.CompanyMismatch => ("Azienda non corrispondente", "#F93920"),
            LicenseVerificationResult.Corrupt
                or LicenseVerificationResult.SignatureInvalid => ("Non valida", "#F93920"),
            LicenseVerificationResult.TrialExpired => ("Scaduta", "#F93920"),
            _ => ("Sconosciuto", "#6B7075")
        };
        if (license is null)
        {
            LicenseId = "—";
            CompanyName = "—";
            ValidUntilYear = "—";
            ActivatedAt = "—";
            MachineId = "—";
            IssuedAt = "—";
            return;
        }
        LicenseId = license.LicenseId.ToString();
        CompanyName = string.IsNullOrWhiteSpace(license.CompanyName) ? "—" : license.CompanyName;
        // A ValidUntilYear of 2026 shows as "2026 (versioni fino al 31/12/2026)".
        ValidUntilYear = $"{license.ValidUntilYear} (versioni fino al 31/12/{license.ValidUntilYear})";
        // Timestamps are converted to local time; a missing activation shows "Non ancora
        // attivata".
        ActivatedAt = license.ActivatedAt.HasValue
            ? license.ActivatedAt.Value.LocalDateTime.ToString("dd/MM/yyyy HH:mm")
            : "Non ancora attivata";
        MachineId = string.IsNullOrWhiteSpace(license.MachineId) ? "—" : license.MachineId;
        IssuedAt = license.IssuedAt.LocalDateTime.ToString("dd/MM/yyyy HH:mm");

        // Clearing first stops repeated calls from duplicating entries.
        AllowedModuleItems.Clear();
        foreach (string module in _licenseService.AllowedModules)
            AllowedModuleItems.Add(new ModuleItem(module, ToModuleDisplayName(module)));

        OnPropertyChanged(nameof(HasAllowedModules));
    }

    /// <summary>
    /// Unknown module names fall through and are shown as their raw identifier.
    /// </summary>
    private static string ToModuleDisplayName(string name) => name switch
    {
        "AiAgent" => "Assistente intelligente",
        "AiAgentActions" => "Azioni dell'assistente",
        "InvoiceSemanticSearch" => "Ricerca intelligente fatture",
        "HelpCenter" => "Centro assistenza",
        "ProductCatalog" => "Catalogo prodotti",
        "PassiveInvoiceCycle" => "Ciclo Passivo",
        _ => name
    };

    partial void OnIsLoadingChanged(bool value)
    {
        // Re-evaluates CanRefresh so the button follows the loading state.
        RefreshCommand.NotifyCanExecuteChanged();
        OnPropertyChanged(nameof(RefreshButtonLabel));
    }

    partial void OnRefreshFeedbackChanged(string value)
        => OnPropertyChanged(nameof(IsRefreshSuccess));

    partial void OnIsRefreshErrorChanged(bool value)
        => OnPropertyChanged(nameof(IsRefreshSuccess));
}
