/*
 * Collects a customer's privacy consent decisions and then records them directly, sends them for
 * remote electronic signature, or attaches a scanned signed copy. The constructor starts
 * LoadAsync. LoadAsync fills in the active consent items, supplier data, credit state and consent
 * history, and it can jump straight to the waiting or completed screen if the customer already has
 * a signature request. Save, e-signature and upload each check mandatory items and then record the
 * consent through RecordConsentInternalAsync before their own step, so a consent record exists
 * even if the later step fails. FlowState moves from Form to WaitingSigner to Completed, and
 * StartNewConsent sets it back to Form. The host learns the outcome through the onCompleted and
 * onCancelled callbacks.
 */
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using Avalonia.Media.Imaging;
using Avalonia.Platform.Storage;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Lorrenix.Application.Companies.DTOs;
using Lorrenix.Application.Companies.Queries;
using Lorrenix.Application.Customers.DTOs;
using Lorrenix.Application.Privacy;
using Lorrenix.Application.Privacy.Commands.CheckPrivacySignatureStatus;
using Lorrenix.Application.Privacy.Commands.CompletePrivacySignature;
using Lorrenix.Application.Privacy.Commands.RecordCustomerConsent;
using Lorrenix.Application.Privacy.Commands.RequestPrivacySignature;
using Lorrenix.Application.Privacy.Commands.UploadScannedPrivacyDocument;
using Lorrenix.Application.Privacy.DTOs;
using Lorrenix.Application.Privacy.ESignature;
using Lorrenix.Application.Privacy.Queries.GetConsentDefinition;
using Lorrenix.Application.Privacy.Queries.GetConsentHistory;
using Lorrenix.Application.Privacy.Queries.GetSignatureRequestsForCustomer;
using Lorrenix.Domain.Customers.ValueObjects;
using Lorrenix.Infrastructure.Invoice.Folder;
using Lorrenix.Infrastructure.Presentation.Services;
using QRCoder;
using Synaptrix;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.PatientFiles;

public partial class CollectConsentViewModel : ViewModelBase
{
    private readonly ISender _sender;
    private readonly CustomerDto _customer;
    private readonly Action<ConsentRecordDto>? _onCompleted;
    private readonly Action? _onCancelled;
    /// <summary>
    /// Caller-supplied cloud company id; when non-null it wins over the id returned by the company
    /// query.
    /// </summary>
    private readonly string? _cloudCompanyId;
    private readonly ISignatureCreditsProvider? _creditsProvider;
    private readonly IStorageProviderAccessor? _storageAccessor;
    private readonly IPrivacyPolicyPdfGenerator? _pdfGenerator;
    /// <summary>
    /// When set, LoadAsync uses this value for HasCredits and skips the credits provider.
    /// </summary>
    private readonly bool? _hasCreditsOverride;

    /// <summary>
    /// Last consent record created in this session. CloseAfterSign uses it to choose between the
    /// completed and cancelled callbacks, and StartNewConsent clears it.
    /// </summary>
    private ConsentRecordDto? _recordedConsent;
    private SupplierInfoDto? _supplierInfo;
    /// <summary>
    /// Policy version date from the consent definition, copied into the PDF data by BuildPdfData.
    /// </summary>
    private DateOnly? _policyVersionDate;
    /// <summary>
    /// Resolved in LoadAsync. It is passed to the credits provider, and SendForESignatureAsync
    /// needs it to parse as a Guid.
    /// </summary>
    private string? _effectiveCloudCompanyId;

    [ObservableProperty] private string? _privacyNoticeText;
    [ObservableProperty] private string? _privacyNoticeUrl;
    [ObservableProperty] private bool _isLoading;
    [ObservableProperty] private bool _isSaving;
    [ObservableProperty] private bool _isSubmitting;
    [ObservableProperty] private bool _isCheckingStatus;
    [ObservableProperty] private string? _errorMessage;
    [ObservableProperty] private bool _hasItems;
    [ObservableProperty] private bool _hasCredits;
    [ObservableProperty] private bool _hasConsentHistory;

    /// <summary>
    /// Raises change notifications for the three state booleans, so bindings to IsFormState,
    /// IsWaitingSignerState and IsCompletedState update whenever the state changes.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsFormState))]
    [NotifyPropertyChangedFor(nameof(IsWaitingSignerState))]
    [NotifyPropertyChangedFor(nameof(IsCompletedState))]
    private CollectConsentFlowState _flowState = CollectConsentFlowState.Form;

    [ObservableProperty] private string? _signerUrl;
    [ObservableProperty] private Bitmap? _qrCodeBitmap;
    /// <summary>
    /// Id of the signature request being waited on; CheckStatusAsync does nothing while it is null.
    /// </summary>
    [ObservableProperty] private Guid? _activeRequestId;
    [ObservableProperty] private string? _signedDocumentPath;

    /// <summary>
    /// Non-null while the contact picker is shown; PickContactAsync sets it and its callbacks clear
    /// it.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(ShowSelectContactDialog))]
    private SelectSignatureContactDialogViewModel? _selectContactDialog;

    /// <summary>
    /// Set by RequestRecordOnly after validation passes and cleared by DismissRecordOnly.
    /// </summary>
    [ObservableProperty] private bool _showRecordOnlyConfirmation;

    public ObservableCollection<ConsentItemRowViewModel> Items { get; } = new();

    public ObservableCollection<ConsentHistoryRowViewModel> ConsentHistory { get; } = new();
    /// <summary>
    /// Sent trimmed with the consent record; empty or whitespace-only notes are sent as null.
    /// </summary>
    [ObservableProperty] private string _notes = string.Empty;

    public CollectConsentViewModel(
        ISender sender,
        CustomerDto customer,
        Action<ConsentRecordDto>? onCompleted = null,
        Action? onCancel = null,
        string? cloudCompanyId = null,
        ISignatureCreditsProvider? creditsProvider = null,
        IStorageProviderAccessor? storageAccessor = null,
        IPrivacyPolicyPdfGenerator? pdfGenerator = null,
        bool? hasCredits = null)
    {
        _sender = sender;
        _customer = customer;
        _onCompleted = onCompleted;
        _onCancelled = onCancel;
        _cloudCompanyId = cloudCompanyId;
        _creditsProvider = creditsProvider;
        _storageAccessor = storageAccessor;
        _pdfGenerator = pdfGenerator;
        _hasCreditsOverride = hasCredits;
        // Started without awaiting. IsLoading is already true when the constructor returns, and
        // load failures appear in ErrorMessage instead of being thrown to the caller.
        _ = LoadAsync();
    }

    /// <summary>
    /// Fallback label used when the customer has no display name.
    /// </summary>
    public string CustomerDisplayName => _customer.DisplayName ?? "(senza nome)";

    public bool IsFormState => FlowState == CollectConsentFlowState.Form;
    public bool IsWaitingSignerState => FlowState == CollectConsentFlowState.WaitingSigner;
    public bool IsCompletedState => FlowState == CollectConsentFlowState.Completed;
    public bool ShowSelectContactDialog => SelectContactDialog is not null;

    /// <summary>
    /// The definition query runs first, and if it fails the method returns early: items, credits,
    /// history and request restore are all skipped, though finally still clears IsLoading. A failed
    /// company query is tolerated and leaves the supplier info null.
    /// </summary>
    private async Task LoadAsync()
    {
        IsLoading = true;
        ErrorMessage = null;

        try
        {
            var defResult = await _sender.Send(new GetConsentDefinitionQuery());
            if (defResult.IsError)
            {
                ErrorMessage = defResult.FirstError.Description;
                return;
            }

            PrivacyNoticeText = defResult.Value.PrivacyNoticeText;
            PrivacyNoticeUrl = defResult.Value.PrivacyNoticeUrl;
            _policyVersionDate = defResult.Value.PolicyVersionDate;

            var companyResult = await _sender.Send(new GetCompanyQuery());
            _supplierInfo = companyResult.IsError ? null : companyResult.Value.SupplierInfo;

            // Use explicitly-provided cloudId (from patient file context) or fall back to company query
            _effectiveCloudCompanyId = _cloudCompanyId ?? (companyResult.IsError ? null : companyResult.Value.CloudId);

            Items.Clear();
            // Only active items are shown, in DisplayOrder order; for example, active items with
            // orders 3 and 1 plus an inactive item with order 2 give two rows, 1 then 3.
            foreach (var item in defResult.Value.Items.Where(i => i.IsActive).OrderBy(i => i.DisplayOrder))
            {
                Items.Add(new ConsentItemRowViewModel(item));
            }

            // Having no items sets a message but does not stop loading.
            HasItems = Items.Count > 0;
            if (!HasItems)
            {
                ErrorMessage = "Non sono state ancora definite voci di consenso. Vai in Privacy & GDPR → Consenso per configurarle.";
            }

            // Use explicitly-provided credit state (caller already knows),
            // otherwise ask the credits provider.
            if (_hasCreditsOverride is { } forced)
            {
                HasCredits = forced;
            }
            else if (_creditsProvider is not null)
            {
                var balance = await _creditsProvider.GetCreditsAsync(_effectiveCloudCompanyId);
                // A null, zero or negative balance counts as no credits; for example, a balance of
                // 5 gives true and 0 gives false. With neither an override nor a provider,
                // HasCredits keeps its default of false.
                HasCredits = balance.HasValue && balance.Value > 0;
            }

            await RefreshConsentHistoryAsync();

            // Check for an existing signature request for this customer so the
            // form can be restored when navigating back.
            var requestsResult = await _sender.Send(new GetSignatureRequestsForCustomerQuery(_customer.Id));
            if (!requestsResult.IsError)
            {
                // Only the first request returned by the query is considered, so which request is
                // restored depends on the order the query returns.
                var existing = requestsResult.Value.FirstOrDefault();
                if (existing is not null)
                    RestoreFromExistingRequest(existing);
            }
        }
        catch (Exception ex)
        {
            // Any exception during loading becomes the error text instead of escaping the
            // fire-and-forget task.
            ErrorMessage = ex.Message;
        }
        finally
        {
            IsLoading = false;
        }
    }

    /// <summary>
    /// Records consent without a signature step. On success it refreshes the history and reports
    /// completion right away through onCompleted, leaving FlowState unchanged.
    /// </summary>
    [RelayCommand]
    private async Task SaveAsync()
    {
        ErrorMessage = null;
        if (!ValidateMandatoryItems()) return;

        IsSaving = true;
        try
        {
            var record = await RecordConsentInternalAsync(CancellationToken.None);
            if (record is null) return;
            _recordedConsent = record;
            await RefreshConsentHistoryAsync();
            _onCompleted?.Invoke(record);
        }
        finally
        {
            IsSaving = false;
        }
    }

    [RelayCommand]
    private async Task SendForESignatureAsync()
    {
        ErrorMessage = null;
        if (!ValidateMandatoryItems()) return;

        // A null or non-Guid cloud id stops here, before any consent is recorded.
        if (!Guid.TryParse(_effectiveCloudCompanyId, out var companyGuid))
        {
            ErrorMessage = "Azienda non sincronizzata con il server. Verifica la connessione e riprova.";
            return;
        }

        // Email and mobile contacts are gathered separately, primary ones first; other contact
        // types are ignored.
        var emails = _customer.Contacts
            .Where(c => c.Type == ContactType.Email).OrderByDescending(c => c.IsPrimary).ToList();
        var phones = _customer.Contacts
            .Where(c => c.Type == ContactType.Mobile).OrderByDescending(c => c.IsPrimary).ToList();

        if (emails.Count == 0 && phones.Count == 0)
        {
            ErrorMessage = "Il paziente non ha un indirizzo email o numero di cellulare registrato. Aggiungi un contatto prima di inviare la richiesta di firma.";
            return;
        }

        string? email;
        string? phone;

        // A single contact in total is used without asking; for example, one email and no phones
        // gives that email and a null phone. Two or more contacts open the picker.
        if (emails.Count + phones.Count == 1)
        {
            email = emails.Count == 1 ? emails[0].Value : null;
            phone = phones.Count == 1 ? phones[0].Value : null;
        }
        else
        {
            var picked = await PickContactAsync([.. emails, .. phones]);
            // A null result means the picker was cancelled, and nothing has been recorded yet.
            if (picked is null) return;

            email = picked.Value.Email;
            phone = picked.Value.Phone;
        }

        IsSubmitting = true;
        try
        {
            // Consent is recorded before the signature request is sent. If the request then fails,
            // the record and _recordedConsent remain, so CloseAfterSign will report completion.
            var record = await RecordConsentInternalAsync(CancellationToken.None);
            if (record is null) { return; }
            _recordedConsent = record;

            // Generate PDF before sending the request
            byte[]? pdfBytes = null;
            // With no generator, pdfBytes stays null and the request is still sent.
            if (_pdfGenerator is not null)
                try { pdfBytes = _pdfGenerator.Generate(BuildPdfData()); }
                catch { /* non-blocking */ }

            var command = new RequestPrivacySignatureCommand(
                _customer.Id,
                companyGuid,
                _customer.DisplayName,
                email,
                phone,
                pdfBytes);

            var result = await _sender.Send(command);
            if (result.IsError)
            {
                ErrorMessage = result.FirstError.Description;
                return;
            }

            // On success, the signer link and its QR code are shown and the view switches to the
            // waiting screen.
            SignerUrl = result.Value.SignerUrl;
            ActiveRequestId = result.Value.Id;
            QrCodeBitmap = GenerateQrCode(result.Value.SignerUrl);
            FlowState = CollectConsentFlowState.WaitingSigner;
        }
        finally
        {
            IsSubmitting = false;
        }
    }

    /// <summary>
    /// Turns the picker's callbacks into an awaitable task: confirming resolves with the chosen
    /// email and phone, and cancelling resolves with null. The dialog is cleared before the result
    /// is set, and RunContinuationsAsynchronously keeps the awaiting code from running inside the
    /// dialog callback.
    /// </summary>
    private Task<(string? Email, string? Phone)?> PickContactAsync(IReadOnlyList<ContactDto> contacts)
    {
        var tcs = new TaskCompletionSource<(string? Email, string? Phone)?>(
            TaskCreationOptions.RunContinuationsAsynchronously);

        SelectContactDialog = new SelectSignatureContactDialogViewModel(
            contacts,
            onConfirmed: (email, phone) =>
            {
                SelectContactDialog = null;
                tcs.TrySetResult((email, phone));
            },
            onCancelled: () =>
            {
                SelectContactDialog = null;
                tcs.TrySetResult(null);
            });

        return tcs.Task;
    }

    /// <summary>
    /// Checks the request status on demand; only the exact status string "Completed" moves the flow
    /// forward.
    /// </summary>
    [RelayCommand]
    private async Task CheckStatusAsync()
    {
        if (ActiveRequestId is null) return;

        ErrorMessage = null;
        IsCheckingStatus = true;
        try
        {
            var result = await _sender.Send(new CheckPrivacySignatureStatusCommand(ActiveRequestId.Value));
            if (result.IsError)
            {
                ErrorMessage = result.FirstError.Description;
                return;
            }

            // Any other status leaves the waiting state unchanged and shows the not-signed
            // message.
            if (result.Value.Status != "Completed")
            {
                ErrorMessage = "Il paziente non ha ancora firmato.";
                return;
            }

            // The path is fixed per customer and request, e.g. customer "C1" with a GUID in "N"
            // format gives "C1_" followed by 32 hex digits and ".pdf", under
            // Documents/Lorrenix/FirmatiPrivacy.
            var localPath = BuildSignedDocumentPath(_customer.Id, ActiveRequestId.Value);
            // The completion command receives the local path, and SignedDocumentPath is set only
            // after it succeeds.
            var completeResult = await _sender.Send(new CompletePrivacySignatureCommand(ActiveRequestId.Value, localPath));
            if (completeResult.IsError)
            {
                ErrorMessage = completeResult.FirstError.Description;
                return;
            }

            SignedDocumentPath = localPath;
            FlowState = CollectConsentFlowState.Completed;
            await RefreshConsentHistoryAsync();
        }
        finally
        {
            IsCheckingStatus = false;
        }
    }

    /// <summary>
    /// The mandatory check and the file pick come first; an empty selection returns before any
    /// consent is recorded.
    /// </summary>
    [RelayCommand]
    private async Task UploadScannedDocumentAsync()
    {
        ErrorMessage = null;
        if (!ValidateMandatoryItems()) return;

        var storageProvider = _storageAccessor?.GetStorageProvider();
        if (storageProvider is null)
        {
            ErrorMessage = "File picker non disponibile.";
            return;
        }

        var files = await storageProvider.OpenFilePickerAsync(new FilePickerOpenOptions
        {
            Title = "Seleziona il documento firmato (scansione)",
            AllowMultiple = false,
            FileTypeFilter = [new FilePickerFileType("PDF o immagine") { Patterns = ["*.pdf", "*.jpg", "*.jpeg", "*.png"] }]
        });

        if (files.Count == 0) return;

        // Only the first file is used, and the picker allows a single selection.
        var filePath = files[0].Path.LocalPath;
        IsSaving = true;
        try
        {
            var record = await RecordConsentInternalAsync(CancellationToken.None);
            if (record is null) return;
            _recordedConsent = record;

            var command = new UploadScannedPrivacyDocumentCommand(_customer.Id, filePath, null);
            var result = await _sender.Send(command);
            if (result.IsError)
            {
                ErrorMessage = result.FirstError.Description;
                return;
            }

            // The stored path comes from the command result, not from the picked file.
            SignedDocumentPath = result.Value.SignedDocumentPath;
            FlowState = CollectConsentFlowState.Completed;
            await RefreshConsentHistoryAsync();
        }
        finally
        {
            IsSaving = false;
        }
    }

    /// <summary>
    /// Builds the consent PDF from the current ticks, writes it to the temp folder and opens it
    /// with the shell's default application; no consent is recorded here.
    /// </summary>
    [RelayCommand]
    private void GeneratePdfAndPrint()
    {
        if (_pdfGenerator is null)
        {
            ErrorMessage = "Generazione PDF non disponibile.";
            return;
        }

        ErrorMessage = null;
        try
        {
            var pdfData = BuildPdfData();
            var pdfBytes = _pdfGenerator.Generate(pdfData);
            // The file name depends only on the customer id, so customer "C1" always gets
            // consensi_C1.pdf and repeated runs overwrite it.
            var tempPath = Path.Combine(Path.GetTempPath(), $"consensi_{_customer.Id}.pdf");
            File.WriteAllBytes(tempPath, pdfBytes);
            Process.Start(new ProcessStartInfo { FileName = tempPath, UseShellExecute = true });
        }
        catch (Exception ex)
        {
            // Failures in generating, writing or launching all end up in this message.
            ErrorMessage = $"Errore generazione PDF: {ex.Message}";
        }
    }

    [RelayCommand]
    private void OpenSignedDocument()
    {
        // A path restored from an earlier request may point to a file that is not present on this
        // device, hence the existence check.
        if (string.IsNullOrEmpty(SignedDocumentPath) || !File.Exists(SignedDocumentPath))
        {
            ErrorMessage = "Documento firmato non trovato sul dispositivo.";
            return;
        }
        Process.Start(new ProcessStartInfo { FileName = SignedDocumentPath, UseShellExecute = true });
    }

    [RelayCommand]
    private void BuyCredits()
    {
        // Opens the store page through the shell, which passes the address to the default browser.
        Process.Start(new ProcessStartInfo
        {
            FileName = "https://shop.example/store",
            UseShellExecute = true
        });
    }

    [RelayCommand]
    private void CloseAfterSign()
    {
        // The completed callback fires once a consent was recorded in this session, even if the
        // signature step did not finish. Otherwise it counts as cancelled.
        if (_recordedConsent is not null)
            _onCompleted?.Invoke(_recordedConsent);
        else
            _onCancelled?.Invoke();
    }

    [RelayCommand]
    private void Cancel() => _onCancelled?.Invoke();

    [RelayCommand]
    private void RequestRecordOnly()
    {
        // Only shows the confirmation; the consent is not recorded by this command.
        if (!ValidateMandatoryItems()) return;
        ShowRecordOnlyConfirmation = true;
    }

    [RelayCommand]
    private void DismissRecordOnly() => ShowRecordOnlyConfirmation = false;

    /// <summary>
    /// Resets the view for another round of consent. The QR bitmap is disposed before it is
    /// dropped. Clearing _recordedConsent means a later close reports cancellation unless a new
    /// record is made.
    /// </summary>
    [RelayCommand]
    private void StartNewConsent()
    {
        FlowState = CollectConsentFlowState.Form;
        SignedDocumentPath = null;
        ActiveRequestId = null;
        SignerUrl = null;
        QrCodeBitmap?.Dispose();
        QrCodeBitmap = null;
        ErrorMessage = null;
        _recordedConsent = null;

        foreach (var item in Items)
            item.IsGranted = item.IsMandatory;
    }

    /// <summary>
    /// Returns true when every mandatory item is granted, including when there are no items. For
    /// example, mandatory items "A" and "B" with only A granted give a message naming "B" and
    /// return false.
    /// </summary>
    private bool ValidateMandatoryItems()
    {
        var missing = Items.Where(i => i.IsMandatory && !i.IsGranted).ToList();
        if (missing.Count == 0) return true;

        ErrorMessage = $"Sono richiesti tutti i consensi obbligatori: {string.Join(", ", missing.Select(m => m.Title))}";
        return false;
    }

    private async Task<ConsentRecordDto?> RecordConsentInternalAsync(CancellationToken ct)
    {
        // Every row is sent, including ungranted ones, with the fixed source "PatientFile".
        var decisions = Items.Select(i => new ConsentDecisionInput(i.Id, i.IsGranted)).ToList();
        var command = new RecordCustomerConsentCommand(
            _customer.Id,
            "PatientFile",
            decisions,
            ContextReference: null,
            Notes: string.IsNullOrWhiteSpace(Notes) ? null : Notes.Trim());

        // On failure the error is shown and null is returned; each caller stops when it gets null.
        var result = await _sender.Send(command, ct);
        if (result.IsError)
        {
            ErrorMessage = result.FirstError.Description;
            return null;
        }

        return result.Value;
    }

    /// <summary>
    /// Encodes the URL as a PNG QR code with medium error correction at 6 pixels per module and
    /// decodes it into a bitmap. The caller owns the bitmap, which StartNewConsent disposes.
    /// </summary>
    private static Bitmap GenerateQrCode(string url)
    {
        var qrGen = new QRCodeGenerator();
        var qrData = qrGen.CreateQrCode(url, QRCodeGenerator.ECCLevel.M);
        var qr = new PngByteQRCode(qrData);
        var pngBytes = qr.GetGraphic(pixelsPerModule: 6);
        using var ms = new MemoryStream(pngBytes);
        return new Bitmap(ms);
    }

    /// <summary>
    /// Only builds the path; it does not create the folder.
    /// </summary>
    private static string BuildSignedDocumentPath(string customerId, Guid requestId)
    {
        var folder = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments),
            "Lorrenix",
            "FirmatiPrivacy");
        return Path.Combine(folder, $"{customerId}_{requestId:N}.pdf");
    }

    /// <summary>
    /// A pending request restores the waiting screen only if it has a signer URL, and a completed
    /// request restores the completed screen with its stored path. Any other status leaves the form
    /// showing.
    /// </summary>
    private void RestoreFromExistingRequest(PrivacySignatureRequestDto dto)
    {
        switch (dto.Status)
        {
            case "Pending" when !string.IsNullOrEmpty(dto.SignerUrl):
                ActiveRequestId = dto.Id;
                SignerUrl = dto.SignerUrl;
                QrCodeBitmap = GenerateQrCode(dto.SignerUrl);
                FlowState = CollectConsentFlowState.WaitingSigner;
                break;

            case "Completed":
                SignedDocumentPath = dto.SignedDocumentPath;
                FlowState = CollectConsentFlowState.Completed;
                break;
        }
    }

    private PrivacyPolicyPdfData BuildPdfData()
    {
        var supplier = _supplierInfo;
        // Item DTOs are rebuilt from the current rows with IsActive true and DisplayOrder 0, and
        // the decisions mirror the current ticks.
        var items = Items.Select(i => new ConsentItemDto(
            i.Id, i.Category, i.Title, i.Description,
            IsMandatory: i.IsMandatory, IsActive: true, DisplayOrder: 0)).ToList();
        var decisions = Items.Select(i => new ConsentDecisionInput(i.Id, i.IsGranted)).ToList();

        // The company name falls back to the trimmed first and last name. The address is built as
        // street, postal code and city; for example, "Via X 1", "00100", "Y" gives "Via X 1, 00100
        // Y". The consent date is today's local date.
        return new PrivacyPolicyPdfData(
            CompanyName: supplier is null ? null : supplier.CompanyName ?? $"{supplier.FirstName} {supplier.LastName}".Trim(),
            CompanyVatId: supplier?.VatId,
            CompanyAddress: supplier is null ? null : $"{supplier.Street}, {supplier.PostalCode} {supplier.City}",
            CompanyCity: supplier?.City,
            CompanyEmail: supplier?.Email,
            PolicyVersionDate: _policyVersionDate,
            PrivacyNoticeText: PrivacyNoticeText,
            Items: items,
            PatientName: _customer.DisplayName,
            ConsentDate: DateOnly.FromDateTime(DateTime.Today),
            Decisions: decisions);
    }

    /// <summary>
    /// If the history query fails, the list already shown is kept; on success it is replaced
    /// completely.
    /// </summary>
    private async Task RefreshConsentHistoryAsync()
    {
        var result = await _sender.Send(new GetConsentHistoryQuery(_customer.Id));
        if (result.IsError) return;

        ConsentHistory.Clear();
        foreach (var record in result.Value)
            ConsentHistory.Add(new ConsentHistoryRowViewModel(record));
        HasConsentHistory = ConsentHistory.Count > 0;
    }
}
