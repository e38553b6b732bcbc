/*
 * Backs the treatment records tab. LoadAsync queries the records and replaces Records with one row
 * view model per DTO. CreateAsync sends a new record built from the form fields, clears the form
 * on success and reloads. Each row keeps a reference to this tab and the same sender, so a
 * successful delete can trigger the tab's reload. Errors are kept apart: ErrorMessage is for
 * loading, CreateError is for the form, and each row has its own ErrorMessage for deletes.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Lorrenix.Application.Privacy.Commands.CreateTreatmentRecord;
using Lorrenix.Application.Privacy.Commands.DeleteTreatmentRecord;
using Lorrenix.Application.Privacy.DTOs;
using Lorrenix.Application.Privacy.Queries.GetTreatmentRecords;
using Lorrenix.Domain.Privacy;
using Synaptrix;
using System.Collections.ObjectModel;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.Privacy;

public partial class TreatmentRecordsTabViewModel : ViewModelBase
{
    private readonly ISender _sender;

    public TreatmentRecordsTabViewModel(ISender sender) => _sender = sender;

    /// <summary>
    /// Replaced as a whole on each load rather than edited in place, so the generated setter raises
    /// one change notification for the whole list.
    /// </summary>
    [ObservableProperty] private ObservableCollection<TreatmentRecordRowViewModel> _records = [];
    [ObservableProperty] private string? _errorMessage;
    [ObservableProperty] private bool _isLoading;

    // New record form
    [ObservableProperty] private string _newName = string.Empty;
    [ObservableProperty] private string _newPurpose = string.Empty;
    /// <summary>
    /// Contract is only the starting value. After a create, the legal basis keeps the user's last
    /// choice, because the form reset leaves it alone.
    /// </summary>
    [ObservableProperty] private LegalBasis _newLegalBasis = LegalBasis.Contract;
    [ObservableProperty] private string _newDataCategories = string.Empty;
    [ObservableProperty] private string _newDataSubjectCategories = string.Empty;
    [ObservableProperty] private string? _newRecipients;
    [ObservableProperty] private int? _newRetentionMonths;
    [ObservableProperty] private string? _newSecurityMeasures;
    [ObservableProperty] private string? _createError;

    /// <summary>
    /// All LegalBasis values, for binding a picker to NewLegalBasis.
    /// </summary>
    public Array LegalBases { get; } = Enum.GetValues<LegalBasis>();

    /// <summary>
    /// Public so that rows can call it after a delete. RelayCommand also exposes it as LoadCommand.
    /// </summary>
    [RelayCommand]
    public async Task LoadAsync()
    {
        IsLoading = true;
        ErrorMessage = null;
        var result = await _sender.Send(new GetTreatmentRecordsQuery());
        // Cleared before the result is checked, so IsLoading ends false on both success and
        // failure.
        IsLoading = false;
        if (result.IsError) { ErrorMessage = result.FirstError.Description; return; }

        // On failure the earlier Records stay as they were. On success each DTO gets a row linked
        // back to this tab.
        Records = new ObservableCollection<TreatmentRecordRowViewModel>(
            result.Value.Select(t => new TreatmentRecordRowViewModel(t, this, _sender)));
    }

    [RelayCommand]
    private async Task CreateAsync()
    {
        CreateError = null;
        // The required text fields are trimmed, but the optional ones are sent as typed.
        // ThirdCountryTransfers has no form field and is always sent as null.
        var result = await _sender.Send(new CreateTreatmentRecordCommand(
            NewName.Trim(),
            NewPurpose.Trim(),
            NewLegalBasis,
            NewDataCategories.Trim(),
            NewDataSubjectCategories.Trim(),
            NewRecipients,
            ThirdCountryTransfers: null,
            NewRetentionMonths,
            NewSecurityMeasures));

        // On failure the form keeps its input so the user can correct it and try again.
        if (result.IsError) { CreateError = result.FirstError.Description; return; }

        // The chained assignment sets all four text fields to the empty string.
        NewName = NewPurpose = NewDataCategories = NewDataSubjectCategories = string.Empty;
        NewRecipients = null; NewRetentionMonths = null; NewSecurityMeasures = null;
        await LoadAsync();
    }
}

public partial class TreatmentRecordRowViewModel : ViewModelBase
{
    private readonly TreatmentRecordsTabViewModel _parent;
    private readonly ISender _sender;

    public TreatmentRecordRowViewModel(TreatmentRecordDto dto, TreatmentRecordsTabViewModel parent, ISender sender)
    {
        Dto = dto; _parent = parent; _sender = sender;
    }

    public TreatmentRecordDto Dto { get; }
    public Guid Id => Dto.Id;
    public string Name => Dto.Name;
    public string Purpose => Dto.Purpose;
    public string LegalBasis => Dto.LegalBasis.ToString();
    public string DataCategories => Dto.DataCategories;
    public string SubjectCategories => Dto.DataSubjectCategories;
    public string? Recipients => Dto.Recipients;
    public int? RetentionMonths => Dto.RetentionMonths;
    public bool IsSystemDefined => Dto.IsSystemDefined;
    /// <summary>
    /// System-defined records offer no delete option in the view.
    /// </summary>
    public bool CanDelete => !Dto.IsSystemDefined;

    /// <summary>
    /// A per-row error, so a failed delete shows next to its own record and does not touch the
    /// tab's ErrorMessage.
    /// </summary>
    [ObservableProperty] private string? _errorMessage;

    [RelayCommand]
    private async Task DeleteAsync()
    {
        ErrorMessage = null;
        var result = await _sender.Send(new DeleteTreatmentRecordCommand(Id));
        if (result.IsError) { ErrorMessage = result.FirstError.Description; return; }
        // The reload replaces the tab's Records, so after a successful delete this row object is
        // no longer in the list.
        await _parent.LoadAsync();
    }
}
