/*
 * Shows the user's support tickets one page at a time, filling Tickets from ISupportServerClient
 * and working out TotalPages from the total that comes back. Opening a ticket and starting a new
 * one are handed to callbacks passed to the constructor. The paging commands change CurrentPage
 * first and then reload, so LoadAsync always fetches the page that CurrentPage names. The
 * constructor starts the first load without awaiting it.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.Support;

public sealed partial class SupportViewModel : ViewModelBase
{
    private readonly ISupportServerClient _client;
    private readonly Action<Guid> _onOpenTicket;
    private readonly Action _onNewTicket;

    [ObservableProperty] private bool _isLoading;

    public bool HasMultiplePages => TotalPages > 1;
    public bool CanGoPrevious => CurrentPage > 1;
    public bool CanGoNext => CurrentPage < TotalPages;

    /// <summary>
    /// CurrentPage starts at 1, so the first load asks for page 1.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasMultiplePages))]
    [NotifyPropertyChangedFor(nameof(CanGoPrevious))]
    [NotifyPropertyChangedFor(nameof(CanGoNext))]
    private int _currentPage = 1;

    /// <summary>
    /// TotalPages does not notify CanGoPrevious, because that depends only on CurrentPage.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasMultiplePages))]
    [NotifyPropertyChangedFor(nameof(CanGoNext))]
    private int _totalPages = 1;

    public ObservableCollection<SupportTicketSummaryDto> Tickets { get; } = [];

    public SupportViewModel(ISupportServerClient client, Action<Guid> onOpenTicket, Action onNewTicket)
    {
        _client = client;
        _onOpenTicket = onOpenTicket;
        _onNewTicket = onNewTicket;
        // Not awaited, so the constructor returns while page 1 is still loading, with IsLoading
        // true until the load completes.
        LoadAsync();
    }

    [RelayCommand]
    private async Task LoadAsync()
    {
        IsLoading = true;
        var result = await _client.GetTicketsAsync(CurrentPage);
        // Clearing happens after the await, so the old rows stay visible during the fetch; a null
        // result leaves the list empty and keeps the previous TotalPages.
        Tickets.Clear();
        if (result is not null)
        {
            foreach (var ticket in result.Items)
                Tickets.Add(ticket);
            // A page size of 25 is assumed; for example, Total 51 gives 2.04, rounded up to 3
            // pages, while Total 0 gives 0, which the next line raises to 1.
            TotalPages = (int)Math.Ceiling(result.Total / 25d);
            if (TotalPages < 1) TotalPages = 1;
        }
        IsLoading = false;
    }

    [RelayCommand]
    private void OpenTicket(SupportTicketSummaryDto ticket) => _onOpenTicket(ticket.Id);

    [RelayCommand]
    private void NewTicket() => _onNewTicket();

    [RelayCommand]
    private async Task PreviousPageAsync()
    {
        // Repeats the CanGoPrevious check, so a call on page 1 does nothing and triggers no
        // reload.
        if (CurrentPage <= 1) return;
        CurrentPage--;
        await LoadAsync();
    }

    [RelayCommand]
    private async Task NextPageAsync()
    {
        // Repeats the CanGoNext check, so a call on the last page does not request a page past the
        // end.
        if (CurrentPage >= TotalPages) return;
        CurrentPage++;
        await LoadAsync();
    }

    /// <summary>
    /// Any status not listed here is shown exactly as received.
    /// </summary>
    public static string StatusLabel(string status) => status switch
    {
        "Open" => "Aperto",
        "InProgress" => "In lavorazione",
        "WaitingForCustomer" => "In attesa risposta",
        "Resolved" => "Risolto",
        "Closed" => "Chiuso",
        _ => status
    };

    /// <summary>
    /// Unknown categories fall through unchanged, and "Bug" maps to the same text.
    /// </summary>
    public static string CategoryLabel(string cat) => cat switch
    {
        "PublicInquiry" => "Richiesta info",
        "Bug" => "Bug",
        "FeatureRequest" => "Funzionalità",
        "Support" => "Supporto",
        _ => cat
    };
}
