/*
 * Builds the privacy screen from four tab view models that all share one sender. The optional PDF
 * generator and storage accessor are passed only to the consent tab. Construction starts loading
 * every tab without awaiting, so each tab fills in when its own query completes.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Lorrenix.Application.Privacy;
using Lorrenix.Infrastructure.Invoice.Folder;
using Synaptrix;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.Privacy;

public partial class PrivacyHubViewModel : ViewModelBase
{
    private readonly ISender _sender;

    [ObservableProperty]
    private int _selectedTab;

    public AuditLogTabViewModel AuditLog { get; }
    public DataSubjectRequestsTabViewModel Requests { get; }
    public TreatmentRecordsTabViewModel TreatmentRecords { get; }
    public ConsentDefinitionTabViewModel Consent { get; }

    public PrivacyHubViewModel(
        ISender sender,
        IPrivacyPolicyPdfGenerator? pdfGenerator = null,
        IStorageProviderAccessor? storageProvider = null)
    {
        _sender = sender;
        AuditLog = new AuditLogTabViewModel(sender);
        Requests = new DataSubjectRequestsTabViewModel(sender);
        TreatmentRecords = new TreatmentRecordsTabViewModel(sender);
        Consent = new ConsentDefinitionTabViewModel(sender, pdfGenerator, storageProvider);
        // Not awaited: the constructor returns before any tab has data.
        _ = LoadAllAsync();
    }

    /// <summary>
    /// All four loads start before any is awaited. Each tab keeps its own loading and error state.
    /// </summary>
    private async Task LoadAllAsync()
        => await Task.WhenAll(AuditLog.LoadAsync(), Requests.LoadAsync(), TreatmentRecords.LoadAsync(), Consent.LoadAsync());
}
