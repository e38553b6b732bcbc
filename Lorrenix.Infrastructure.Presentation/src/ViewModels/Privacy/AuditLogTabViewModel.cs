/*
 * Loads the first page of audit entries through the sender and exposes them as bindable
 * properties, together with the total count, a loading flag and any error message. Only page 1 is
 * requested, so TotalCount can exceed the number of entries shown.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Lorrenix.Application.Privacy.DTOs;
using Lorrenix.Application.Privacy.Queries.GetAuditEntries;
using Synaptrix;
using System.Collections.ObjectModel;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.Privacy;

public partial class AuditLogTabViewModel : ViewModelBase
{
    private readonly ISender _sender;
    private const int PageSize = 100;

    [ObservableProperty]
    private ObservableCollection<AuditEntryDto> _entries = [];

    [ObservableProperty]
    private int _totalCount;

    [ObservableProperty]
    private string? _errorMessage;

    [ObservableProperty]
    private bool _isLoading;

    public AuditLogTabViewModel(ISender sender)
    {
        _sender = sender;
    }

    [RelayCommand]
    public async Task LoadAsync()
    {
        IsLoading = true;
        ErrorMessage = null;
        var result = await _sender.Send(new GetAuditEntriesQuery(Page: 1, PageSize: PageSize));
        // The flag is cleared before the error check, so it resets on both the failure and the
        // success path.
        IsLoading = false;
        if (result.IsError)
        {
            ErrorMessage = result.FirstError.Description;
            return;
        }
        // A new collection is assigned rather than filling the old one, so bindings are notified
        // once through the generated property.
        Entries = new ObservableCollection<AuditEntryDto>(result.Value.Items);
        TotalCount = result.Value.TotalCount;
    }
}
