/*
 * Drives the patient-file screens end to end over a persistence host that also registers the PDF
 * export service. SetUpAsync brings each async test to the same starting point: the operators
 * module is active, the admin is signed in, Privacy and patient files are enabled, and one
 * mandatory clinical-file consent item is defined. The first test creates a patient, grants
 * consent and opens an osteopath file. It then saves a section, reopens it from the stored list
 * and exports two PDFs through a substituted picker that writes real files. The second test checks
 * the editors' LoadFrom/Build round trip without a host. The third collects consent from the
 * patient detail panel and waits for the file gate to open.
 */
using Avalonia.Platform.Storage;
using Lifter.Avalonia;
using Lorrenix.Application.Customers.Commands;
using Lorrenix.Application.Operators.Commands.ActivateOperatorsModule;
using Lorrenix.Application.Operators.Commands.LoginOperator;
using Lorrenix.Application.Modules;
using Lorrenix.Application.PatientFiles.Commands.ExportPatientFile;
using Lorrenix.Application.PatientFiles.Pdf;
using Lorrenix.Domain.Modules;
using Lorrenix.Domain.Operators;
using Lorrenix.Domain.PatientFiles;
using Lorrenix.Domain.PatientFiles.Components;
using Lorrenix.Domain.Privacy;
using Lorrenix.Infrastructure.Invoice.Folder;
using Lorrenix.Infrastructure.Invoice.Xml.Services;
using Lorrenix.Infrastructure.Presentation.Services;
using Lorrenix.Infrastructure.Presentation.ViewModels.PatientFiles;
using Lorrenix.Infrastructure.Presentation.ViewModels.PatientFiles.Editors;
using Lorrenix.Infrastructure.Presentation.ViewModels.Privacy;
using Lorrenix.Tests.InvoiceXml;
using Lorrenix.Tests.Persistence;
using Microsoft.Extensions.DependencyInjection;
using NSubstitute;
using Synaptrix;
using static Lorrenix.Tests.Wait;

namespace Lorrenix.Tests.Jobs;

public sealed class PatientFileJobTests : IDisposable
{
    /// <summary>
    /// Each test opens its own provider from this host; Dispose releases the host once the test
    /// ends.
    /// </summary>
    private readonly PersistenceHost _host = new()
    {
        Register = sc => sc.AddSingleton<IPatientRecordExportService, PatientRecordExportService>()
    };

    public void Dispose() => _host.Dispose();

    /// <summary>The admin signed in, Privacy and patient files on, one mandatory clinical consent item.</summary>
    private static async Task<ISender> SetUpAsync(IServiceProvider sp)
    {
        var sender = sp.GetRequiredService<ISender>();
        // The same PIN first activates the operators module and then signs the admin in. Each
        // setup step asserts no error, so a broken setup fails here rather than as a timeout in a
        // later wait.
        Assert.False((await sender.Send(new ActivateOperatorsModuleCommand("4821"))).IsError);
        Assert.False((await sender.Send(new LoginOperatorCommand(OperatorId.Admin.Value, "4821"))).IsError);
        var modules = sp.GetRequiredService<IModuleRegistry>();
        Assert.False((await modules.SetEnabledAsync(LorrenixModule.DataPrivacy, true)).IsError);
        Assert.False((await modules.SetEnabledAsync(LorrenixModule.PatientFiles, true)).IsError);
        // NewCategory and NewIsMandatory are set before the default text is applied and the item
        // is added, so the one item becomes a mandatory clinical-file consent. Later tests address
        // it as Items[0] because it is the only item.
        var consent = new ConsentDefinitionTabViewModel(sender) { NewCategory = ConsentTreatmentCategory.ClinicalFile, NewIsMandatory = true };
        consent.ApplyDefaultTextCommand.Execute(null);
        await consent.AddItemCommand.ExecuteAsync(null);
        return sender;
    }

    [Fact]
    public async Task A_new_patient_with_clinical_consent_gets_a_file_whose_sections_are_saved_and_exported()
    {
        await using var sp = await _host.OpenAsync();
        var sender = await SetUpAsync(sp);

        var saved = new List<string>();
        var picker = Substitute.For<IStorageProvider>();
        // Any SaveFilePickerAsync call gets a storage file whose write stream creates a real file
        // in the host directory, named by the suggested file name. Each path is recorded so the
        // exports can be counted and read back.
        picker.SaveFilePickerAsync(default!).ReturnsForAnyArgs(call =>
        {
            var path = Path.Combine(_host.Dir, call.Arg<FilePickerSaveOptions>().SuggestedFileName!);
            saved.Add(path);
            var file = Substitute.For<IStorageFile>();
            // A lambda is used so each OpenWriteAsync call creates a new file stream instead of
            // reusing one.
            file.OpenWriteAsync().Returns(_ => Task.FromResult<Stream>(File.Create(path)));
            return file;
        });
        var storage = Substitute.For<IStorageProviderAccessor>();
        storage.GetStorageProvider().Returns(picker);
        var screen = new PatientFilesViewModel(sender, storage, new AvaloniaDialogService(), new MunicipalityLookupService());
        // The view model loads asynchronously after construction, so commands are used only once
        // loading has ended.
        await Until(() => !screen.IsLoading);

        screen.NewPatientCommand.Execute(null);
        screen.CreatePatientForm!.FirstName = "Anna";
        screen.CreatePatientForm.LastName = "Verdi";
        await screen.CreatePatientForm.SaveCommand.ExecuteAsync(null);
        // Both the selected customer and the consent label must be present, because
        // HasClinicalConsent is only meaningful after the consent status has loaded.
        await Until(() => screen.SelectedCustomer?.DisplayName == "Anna Verdi" && screen.ConsentStatusLabel is not null);
        Assert.False(screen.HasClinicalConsent);
        screen.OpenConsentFormCommand.Execute(null);
        var form = screen.ConsentForm!;
        await Until(() => !form.IsLoading);
        // Granting the single mandatory item and saving is what turns HasClinicalConsent to true
        // on the screen.
        form.Items[0].IsGranted = true;
        await form.SaveCommand.ExecuteAsync(null);
        Assert.True(screen.HasClinicalConsent);

        // The chosen profile decides which editors the file shows; the test expects exactly one
        // osteopathic systems-review editor.
        screen.SelectedProfile = ProfessionalProfile.Osteopata;
        await screen.OpenFileCommand.ExecuteAsync(null);
        var detail = screen.CurrentDetail!;
        var section = detail.Editors.OfType<RevisioneSistemiOsteopaticaEditorViewModel>().Single();
        section.CardiovascularIssue = true;
        section.CardiovascularNotes = "ipertensione";
        await detail.SaveCommand.ExecuteAsync(null);
        // The status counts only the components that were saved. Only this one section was edited,
        // so the count reads 1.
        Assert.Equal("Salvati 1 componenti.", detail.StatusMessage);

        // Closing the detail and reopening the single stored file reloads it from the store. The
        // values on the reloaded editor therefore prove persistence, not leftover editor state.
        screen.CloseDetailCommand.Execute(null);
        screen.SelectedFile = Assert.Single(screen.PatientFiles);
        await screen.OpenSelectedFileCommand.ExecuteAsync(null);
        var reloaded = screen.CurrentDetail!.Editors.OfType<RevisioneSistemiOsteopaticaEditorViewModel>().Single();
        Assert.Equal((true, "ipertensione"), (reloaded.CardiovascularIssue, reloaded.CardiovascularNotes));
        await screen.CurrentDetail.ExportClinicalProfileCommand.ExecuteAsync(null);
        await screen.CurrentDetail.ExportAuditLogCommand.ExecuteAsync(null);

        Assert.Null(screen.CurrentDetail.ErrorMessage);
        // Two exports mean two picker calls and two files, each starting with the PDF signature.
        // The first saved file is the clinical profile, which must contain the patient's name.
        Assert.Equal(2, saved.Count);
        Assert.All(saved, path => Assert.StartsWith("%PDF", File.ReadAllText(path)[..4]));
        Assert.Contains("Anna Verdi", PdfText.Of(File.ReadAllBytes(saved[0])));
        // The file is not exported under another patient.
        Assert.True((await sender.Send(new ExportPatientFileCommand(Ulid.NewUlid().ToString(), screen.CurrentDetail.Id, "Anna Verdi"))).IsError);
    }

    [Fact]
    public void A_section_saved_again_keeps_the_stored_values_its_editor_does_not_show_and_an_unreadable_number_alone_stores_nothing()
    {
        // The stored components carry values the editors do not show: the genogram JSON and the
        // ADL limitation list. Build after LoadFrom must hand them back unchanged.
        var stored = ClinicalComponents.Empty with
        {
            StoriaPersonaleSviluppo = new StoriaPersonaleSviluppo(Education: "laurea", GenogramJson: "{}"),
            LimitazioniFunzionali = new LimitazioniFunzionali([new FunctionalLimitation("vestirsi", 2)]),
        };
        var history = new StoriaPersonaleSviluppoEditorViewModel();
        history.LoadFrom(stored);
        Assert.Equal("{}", ((StoriaPersonaleSviluppo)history.Build()!).GenogramJson);
        var limits = new LimitazioniFunzionaliEditorViewModel();
        limits.LoadFrom(stored);
        Assert.Equal(stored.LimitazioniFunzionali.Adl, ((LimitazioniFunzionali)limits.Build()!).Adl);

        // When the only input is pack-years text that cannot be read as a number, Build returns
        // null, so no component is stored.
        Assert.Null(new AnamnesiFisiologicaMedicaEditorViewModel { PackYears = "circa dieci" }.Build());
    }

    [Fact]
    public async Task Consent_collected_in_the_patients_detail_uses_the_pages_credits_and_picker_and_opens_the_file_gate()
    {
        await using var sp = await _host.OpenAsync();
        var sender = await SetUpAsync(sp);
        // The patient is created by command before the view model exists, so the initial load
        // lists them as the single customer.
        await sender.Send(new CreatePersonCustomerCommand("Anna", "Verdi"));
        var credits = Substitute.For<ISignatureCreditsProvider>();
        // Credits return 5 for any call, so the form reports HasCredits. The picker returns no
        // files, so the upload runs without a document, and the test only checks that the picker
        // was asked.
        credits.GetCreditsAsync(default).ReturnsForAnyArgs(5);
        var picker = Substitute.For<IStorageProvider>();
        picker.OpenFilePickerAsync(default!).ReturnsForAnyArgs(Array.Empty<IStorageFile>());
        var storage = Substitute.For<IStorageProviderAccessor>();
        storage.GetStorageProvider().Returns(picker);
        // Passes null for the argument before the credits provider, so only the credits substitute
        // is injected.
        var screen = new PatientFilesViewModel(sender, storage, new AvaloniaDialogService(), new MunicipalityLookupService(), null, credits);
        await Until(() => !screen.IsLoading);
        screen.SelectedPatientEntry = Assert.Single(screen.Customers);
        await Until(() => screen.PatientDetail is not null && screen.ConsentStatusLabel is not null);

        screen.PatientDetail!.StartCollectConsentCommand.Execute(null);
        var form = screen.PatientDetail.ConsentForm!;
        await Until(() => !form.IsLoading);
        Assert.True(form.HasCredits);
        form.Items[0].IsGranted = true;
        await form.UploadScannedDocumentCommand.ExecuteAsync(null);
        await picker.ReceivedWithAnyArgs().OpenFilePickerAsync(default!);
        await form.SaveCommand.ExecuteAsync(null);

        // Consent saved from the detail panel must update the page itself: both the consent flag
        // and the file gate have to turn true.
        await Until(() => screen.HasClinicalConsent && screen.CanOpenFile);
    }
}
