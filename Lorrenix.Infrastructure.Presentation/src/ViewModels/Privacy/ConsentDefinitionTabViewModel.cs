/*
 * Backs a tab for editing the consent definition: the privacy notice text, link and version date,
 * and the list of consent items. Every read and write goes through the injected ISender as a query
 * or command object. A failed result is shown through ErrorMessage or AddError. LoadAsync fills
 * the properties and rebuilds Items, and AddItemAsync reloads through it after a successful add.
 * PDF export is optional: it needs both the generator and the storage accessor, and that pairing
 * also enables its command.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Avalonia.Platform.Storage;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Lorrenix.Application.Privacy;
using Lorrenix.Application.Privacy.Commands.AddConsentItem;
using Lorrenix.Application.Privacy.Commands.UpdatePrivacyNotice;
using Lorrenix.Application.Privacy.DTOs;
using Lorrenix.Application.Privacy.Queries.GetConsentDefinition;
using Lorrenix.Infrastructure.Invoice.Folder;
using Lorrenix.Domain.Privacy;
using Synaptrix;
using PazConsentCat = Lorrenix.Domain.Privacy.ConsentTreatmentCategory;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.Privacy;

public partial class ConsentDefinitionTabViewModel : ViewModelBase
{
    /// <summary>
    /// Receives every query and command, and is also handed to each row view model that LoadAsync
    /// creates.
    /// </summary>
    private readonly ISender _sender;
    private readonly IPrivacyPolicyPdfGenerator? _pdfGenerator;
    private readonly IStorageProviderAccessor?   _storageProvider;

    /// <summary>
    /// Serves as CanExecute for GeneratePdfCommand; it reads only readonly fields set in the
    /// constructor, so its value never changes after construction.
    /// </summary>
    public bool CanGeneratePdf => _pdfGenerator is not null && _storageProvider is not null;

    /// <summary>
    /// LoadAsync replaces this collection wholesale rather than editing it, so bindings must follow
    /// the Items property itself and not only the collection's change events.
    /// </summary>
    [ObservableProperty] private ObservableCollection<ConsentItemRowViewModel> _items = [];
    [ObservableProperty] private string? _privacyNoticeText;
    [ObservableProperty] private string? _privacyNoticeUrl;
    /// <summary>
    /// Held as DateTimeOffset for binding; LoadAsync converts the stored DateOnly to midnight of
    /// that day, and the save and PDF paths keep only the date part.
    /// </summary>
    [ObservableProperty] private DateTimeOffset? _policyVersionDate;
    [ObservableProperty] private string? _errorMessage;
    /// <summary>
    /// Success message; save and PDF generation clear it together with ErrorMessage before they
    /// start.
    /// </summary>
    [ObservableProperty] private string? _saveInfo;
    [ObservableProperty] private bool _isLoading;
    [ObservableProperty] private bool _isGeneratingPdf;

    // Add form bindings exposed publicly
    [ObservableProperty] private PazConsentCat _newCategory;
    /// <summary>
    /// AddItemAsync trims these add-form fields before sending and resets them after a success,
    /// while the chosen category is kept.
    /// </summary>
    [ObservableProperty] private string _newTitle = string.Empty;
    [ObservableProperty] private string _newDescription = string.Empty;
    [ObservableProperty] private bool _newIsMandatory;
    [ObservableProperty] private string? _addError;

    /// <summary>
    /// Every value of the category enum, exposed as a non-generic Array for the category selector.
    /// </summary>
    public Array Categories { get; } = Enum.GetValues<PazConsentCat>();

    /// <summary>
    /// The PDF collaborators default to null so the view model can be built without export support.
    /// </summary>
    public ConsentDefinitionTabViewModel(
        ISender sender,
        IPrivacyPolicyPdfGenerator? pdfGenerator = null,
        IStorageProviderAccessor? storageProvider = null)
    {
        _sender           = sender;
        _pdfGenerator     = pdfGenerator;
        _storageProvider  = storageProvider;
    }

    [RelayCommand]
    public async Task LoadAsync()
    {
        IsLoading    = true;
        ErrorMessage = null;

        // Clearing IsLoading right after this await covers both the success and the error branch.
        var result = await _sender.Send(new GetConsentDefinitionQuery());

        IsLoading = false;

        if (result.IsError)
        {
            ErrorMessage = result.FirstError.Description;
            return;
        }

        PrivacyNoticeText = result.Value.PrivacyNoticeText;
        PrivacyNoticeUrl  = result.Value.PrivacyNoticeUrl;
        // A null date stays null; otherwise the DateTime has unspecified kind, so the new
        // DateTimeOffset takes the local offset and keeps the same calendar day.
        PolicyVersionDate = result.Value.PolicyVersionDate is { } d ? new DateTimeOffset(d.ToDateTime(TimeOnly.MinValue)) : null;
        // Each row receives this view model and the sender so it can act on its own item; the
        // previous rows are discarded.
        Items = new ObservableCollection<ConsentItemRowViewModel>(
            result.Value.Items.Select(i => new ConsentItemRowViewModel(i, this, _sender)));
    }

    [RelayCommand]
    private async Task SaveNoticeAsync()
    {
        ErrorMessage = SaveInfo = null;
        // Only the calendar date of the picker value is sent; time and offset are dropped, and an
        // empty picker sends null.
        var date = PolicyVersionDate.HasValue
            ? DateOnly.FromDateTime(PolicyVersionDate.Value.DateTime)
            : (DateOnly?)null;

        var result = await _sender.Send(
            new UpdatePrivacyNoticeCommand(PrivacyNoticeText, PrivacyNoticeUrl, date));

        if (result.IsError) { ErrorMessage = result.FirstError.Description; return; }
        SaveInfo = "Informativa aggiornata.";
    }

    [RelayCommand]
    private void ApplyDefaultText()
    {
        // Overwrites any description already typed with a stock Italian template for the selected
        // category; a category without its own template gets the generic text.
        NewDescription = NewCategory switch
        {
            PazConsentCat.GeneralPersonalData =>
                "Il titolare tratta i Suoi dati anagrafici (nome, cognome, codice fiscale, recapiti) per " +
                "l'esecuzione del contratto di prestazione professionale e per adempiere agli obblighi di legge " +
                "(artt. 6(1)(b) e 6(1)(c) GDPR). Il conferimento è necessario e il rifiuto impedisce l'erogazione del servizio.",

            PazConsentCat.MarketingCommunications =>
                "Il titolare potrà contattarla via e-mail o telefono per inviare comunicazioni commerciali, " +
                "promozioni e informazioni sui propri servizi. Il consenso è facoltativo e revocabile in qualsiasi " +
                "momento senza pregiudicare la regolarità dei servizi già resi.",

            PazConsentCat.ThirdPartyDataSharing =>
                "I Suoi dati potranno essere comunicati a soggetti terzi (es. studi di consulenza, software house, " +
                "enti previdenziali) esclusivamente per finalità connesse all'erogazione del servizio. " +
                "I dati non saranno diffusi. Il consenso è facoltativo.",

            PazConsentCat.ClinicalFile =>
                "Il titolare tratta i Suoi dati relativi alla salute (anamnesi, diagnosi, trattamenti) " +
                "esclusivamente per finalità di cura e terapia (art. 9(2)(h) GDPR). Il conferimento è necessario " +
                "per l'erogazione delle prestazioni sanitarie richieste.",

            _ =>
                "I Suoi dati personali sono trattati per le finalità indicate nella presente informativa, " +
                "nel rispetto del Regolamento UE 2016/679 e del D.Lgs. 196/2003. " +
                "Il conferimento è facoltativo salvo diversa indicazione.",
        };

        // Unlike the description, the title is filled only when blank, so a title the user already
        // wrote is kept.
        if (string.IsNullOrWhiteSpace(NewTitle))
            NewTitle = NewCategory switch
            {
                PazConsentCat.GeneralPersonalData       => "Trattamento dati anagrafici",
                PazConsentCat.MarketingCommunications      => "Comunicazioni commerciali",
                PazConsentCat.ThirdPartyDataSharing  => "Condivisione con terzi",
                PazConsentCat.ClinicalFile   => "Cartella clinica",
                _                            => "Trattamento dati personali",
            };
    }

    [RelayCommand]
    private async Task FillFromCompanyAsync()
    {
        // A failed lookup or missing supplier info ends the command silently and leaves the notice
        // untouched.
        var companyResult = await _sender.Send(new Application.Companies.Queries.GetCompanyQuery());
        if (companyResult.IsError) return;

        var si = companyResult.Value.SupplierInfo;
        if (si is null) return;

        // A company name wins; otherwise first and last name are joined and trimmed, so a missing
        // half leaves no stray space.
        string name = si.CompanyName ?? $"{si.FirstName} {si.LastName}".Trim();
        // Trim strips only outer whitespace, so empty parts keep their separators; with every
        // field empty the result is ",  ()".
        string address = $"{si.Street}, {si.PostalCode} {si.City} ({si.Province})".Trim();
        // Built with its leading comma so the default text can append it straight after the name;
        // it is empty when there is no VAT ID.
        string piva = string.IsNullOrWhiteSpace(si.VatId) ? string.Empty : $", P.IVA {si.VatId}";

        // An empty notice gets the full default text; an existing one only has its bracketed
        // tokens replaced, and the VAT token takes the bare ID, not the comma-prefixed fragment.
        PrivacyNoticeText = string.IsNullOrWhiteSpace(PrivacyNoticeText)
            ? BuildDefaultNoticeText(name, address, piva)
            : PrivacyNoticeText
                .Replace("[NOME TITOLARE]", name)
                .Replace("[INDIRIZZO]",     address)
                .Replace("[P.IVA]",         si.VatId ?? string.Empty);
    }

    [RelayCommand(CanExecute = nameof(CanGeneratePdf))]
    private async Task GeneratePdfAsync()
    {
        // Repeats the CanExecute check and lets the compiler treat both fields as non-null below.
        if (_pdfGenerator is null || _storageProvider is null) return;

        IsGeneratingPdf = true;
        SaveInfo = null;
        ErrorMessage = null;

        try
        {
            // Fetch company info for the PDF header
            var companyResult = await _sender.Send(
                new Application.Companies.Queries.GetCompanyQuery());
            // A failed company lookup does not abort; the PDF is produced with null company
            // fields.
            var supplierInfo = companyResult.IsError ? null : companyResult.Value.SupplierInfo;

            var versionDate = PolicyVersionDate.HasValue
                ? DateOnly.FromDateTime(PolicyVersionDate.Value.DateTime)
                : (DateOnly?)null;

            // The address here omits the province used in FillFromCompanyAsync, and the patient
            // name, consent date and decisions are passed as null.
            var data = new PrivacyPolicyPdfData(
                CompanyName:          supplierInfo is not null
                                          ? supplierInfo.CompanyName ?? $"{supplierInfo.FirstName} {supplierInfo.LastName}".Trim()
                                          : null,
                CompanyVatId:         supplierInfo?.VatId,
                CompanyAddress:       supplierInfo is not null
                                          ? $"{supplierInfo.Street}, {supplierInfo.PostalCode} {supplierInfo.City}"
                                          : null,
                CompanyCity:          supplierInfo?.City,
                CompanyEmail:         supplierInfo?.Email,
                PolicyVersionDate:    versionDate,
                PrivacyNoticeText:    PrivacyNoticeText,
                Items:                Items.Select(i => i.Dto).ToList(),
                PatientName:          null,
                ConsentDate:          null,
                Decisions:            null);

            // The PDF is generated before the save dialog opens, so cancelling the dialog discards
            // the generated bytes.
            var pdf = _pdfGenerator.Generate(data);

            var provider = _storageProvider.GetStorageProvider();
            // This return, like the ones after a cancelled picker or a missing path, still runs
            // the finally block and resets IsGeneratingPdf, but shows no message.
            if (provider is null) return;

            // The suggested file name carries the policy version date, or today's date when none
            // is set, in yyyyMMdd form.
            var dateStr = versionDate?.ToString("yyyyMMdd") ?? DateOnly.FromDateTime(DateTime.Today).ToString("yyyyMMdd");
            var file = await provider.SaveFilePickerAsync(new FilePickerSaveOptions
            {
                Title             = "Salva informativa privacy",
                SuggestedFileName = $"informativa-privacy-{dateStr}.pdf",
                DefaultExtension  = ".pdf",
                FileTypeChoices   = [new FilePickerFileType("PDF") { Patterns = ["*.pdf"] }],
            });

            if (file is null) return;

            // A picked item without a local file-system path ends the command without writing
            // anything.
            var path = file.TryGetLocalPath();
            if (string.IsNullOrWhiteSpace(path)) return;

            await File.WriteAllBytesAsync(path, pdf);
            SaveInfo = "PDF generato e salvato.";
        }
        catch (Exception ex)
        {
            // An exception from the lookup, generation, picker or write lands here and is shown
            // instead of propagating.
            ErrorMessage = $"Errore generazione PDF: {ex.Message}";
        }
        finally
        {
            IsGeneratingPdf = false;
        }
    }

    [RelayCommand]
    private async Task AddItemAsync()
    {
        AddError = null;
        var result = await _sender.Send(
            new AddConsentItemCommand(
                NewCategory,
                NewTitle.Trim(),
                NewDescription.Trim(),
                NewIsMandatory));

        // Failures appear in AddError, and the form keeps its input so it can be corrected.
        if (result.IsError) { AddError = result.FirstError.Description; return; }

        NewTitle       = NewDescription = string.Empty;
        NewIsMandatory = false;
        // A successful reload also reassigns the notice text, link and date from stored values, so
        // unsaved edits to them are replaced.
        await LoadAsync();
    }

    /// <summary>
    /// Builds the Italian default notice naming the controller; piva must already hold its leading
    /// separator or be empty, because it is placed right after the name.
    /// </summary>
    private static string BuildDefaultNoticeText(string name, string address, string piva) =>
        $"Il titolare del trattamento è {name}{piva}, con sede in {address}.\n\n" +
        "I dati personali da Lei forniti saranno trattati per le seguenti finalità:\n" +
        "- Erogazione delle prestazioni professionali richieste\n" +
        "- Adempimento degli obblighi contrattuali e di legge\n" +
        "- Gestione della documentazione clinica (ove applicabile)\n\n" +
        "I dati non saranno diffusi né ceduti a terzi, salvo quanto previsto dalla legge o indicato nella presente informativa.\n\n" +
        "Lei ha diritto di accedere ai propri dati, richiederne la rettifica o la cancellazione, opporsi al trattamento e " +
        "proporre reclamo all'Autorità Garante per la protezione dei dati personali (www.garanteprivacy.it).\n\n" +
        "Per esercitare i Suoi diritti può contattare il titolare ai recapiti indicati.";
}
