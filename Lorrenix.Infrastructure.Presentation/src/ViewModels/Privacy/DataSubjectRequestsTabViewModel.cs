/*
 * Lists data subject requests as row view models and backs a form for creating new ones, both
 * through the sender. Loading passes no status filter, only the overdue flag, and toggling
 * OverdueOnly reloads straight away. Creation errors go to CreateError, apart from the list's
 * ErrorMessage. A successful creation clears some of the form fields and then reloads the list.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Lorrenix.Application.Privacy.Commands.CreateDataSubjectRequest;
using Lorrenix.Application.Privacy.Queries.GetDataSubjectRequests;
using Lorrenix.Domain.Privacy;
using Synaptrix;
using System.Collections.ObjectModel;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.Privacy;

public partial class DataSubjectRequestsTabViewModel : ViewModelBase
{
    private readonly ISender _sender;

    [ObservableProperty]
    private ObservableCollection<DataSubjectRequestRowViewModel> _requests = [];

    [ObservableProperty]
    private string? _errorMessage;

    [ObservableProperty]
    private bool _isLoading;

    [ObservableProperty]
    private bool _overdueOnly;

    // Creation form
    [ObservableProperty]
    private string _newCustomerId = string.Empty;

    [ObservableProperty]
    private DataSubjectRequestType _newRequestType;

    [ObservableProperty]
    private DateTimeOffset _newReceivedOn = DateTimeOffset.Now;

    [ObservableProperty]
    private string? _newReceivedVia;

    [ObservableProperty]
    private string? _newNotes;

    [ObservableProperty]
    private string? _createError;

    /// <summary>
    /// Enum value arrays are computed once per instance and exposed for binding as the available
    /// choices.
    /// </summary>
    public Array RequestTypes { get; } = Enum.GetValues<DataSubjectRequestType>();
    public Array StatusOptions { get; } = Enum.GetValues<DataSubjectRequestStatus>();

    public DataSubjectRequestsTabViewModel(ISender sender)
    {
        _sender = sender;
    }

    [RelayCommand]
    public async Task LoadAsync()
    {
        IsLoading = true;
        ErrorMessage = null;
        var result = await _sender.Send(new GetDataSubjectRequestsQuery(Status: null, OverdueOnly: OverdueOnly));
        IsLoading = false;
        if (result.IsError)
        {
            ErrorMessage = result.FirstError.Description;
            return;
        }
        // Each row receives this view model and the sender, so a row can send its own commands.
        Requests = new ObservableCollection<DataSubjectRequestRowViewModel>(
            result.Value.Select(r => new DataSubjectRequestRowViewModel(r, this, _sender)));
    }

    [RelayCommand]
    private async Task CreateAsync()
    {
        CreateError = null;
        // A blank or whitespace-only ID is rejected before any command is sent. A valid ID is
        // trimmed when it is sent.
        if (string.IsNullOrWhiteSpace(NewCustomerId))
        {
            CreateError = "Inserisci l'ID del cliente.";
            return;
        }
        // The received date is the calendar day of NewReceivedOn in its own offset, with the time
        // dropped. For example, 23:30 at +02:00 keeps that local day, not the UTC one.
        var result = await _sender.Send(new CreateDataSubjectRequestCommand(
            NewCustomerId.Trim(),
            NewRequestType,
            DateOnly.FromDateTime(NewReceivedOn.DateTime),
            NewReceivedVia,
            NewNotes));
        if (result.IsError)
        {
            CreateError = result.FirstError.Description;
            return;
        }
        // NewRequestType and NewReceivedOn are not reset, so consecutive entries reuse them.
        NewCustomerId = string.Empty;
        NewReceivedVia = null;
        NewNotes = null;
        await LoadAsync();
    }

    /// <summary>
    /// The reload is not awaited, so the setter returns before the list refreshes.
    /// </summary>
    partial void OnOverdueOnlyChanged(bool value) => _ = LoadAsync();
}
