/*
 * Shows one support ticket and lets the user reply. The constructor starts a load without awaiting
 * it, and the load copies the ticket's messages into the bound collection. A send posts the reply,
 * then either shows an error or clears the box and reloads.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Lorrenix.Infrastructure.Invoice.Folder;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.Support;

public sealed partial class TicketDetailViewModel : ViewModelBase
{
    private readonly ISupportServerClient _client;
    private readonly Action _onBack;

    public Guid TicketId { get; }

    private SupportTicketDetailDto? _ticket;
    public SupportTicketDetailDto? Ticket
    {
        get => _ticket;
        private set => SetProperty(ref _ticket, value);
    }

    public ObservableCollection<SupportMessageDto> Messages { get; } = new();

    [ObservableProperty]
    private bool _isLoading = true;

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(SendReplyCommand))]
    private bool _isSending;

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(SendReplyCommand))]
    private string _replyBody = string.Empty;

    [ObservableProperty]
    private string? _errorMessage;

    public TicketDetailViewModel(Guid ticketId, ISupportServerClient client, Action onBack)
    {
        TicketId = ticketId;
        _client = client;
        _onBack = onBack;
        // Not awaited, so exceptions from this first load are not observed here. IsLoading starts
        // true so the view shows loading at once.
        _ = LoadAsync();
    }

    [RelayCommand]
    private async Task LoadAsync()
    {
        IsLoading = true;
        var detail = await _client.GetTicketAsync(TicketId);
        Ticket = detail;
        // Refills the same collection the view is bound to. A null ticket leaves it empty.
        Messages.Clear();
        if (Ticket is not null)
            foreach (var msg in Ticket.Messages)
                Messages.Add(msg);
        IsLoading = false;
    }

    [RelayCommand(CanExecute = nameof(CanSend))]
    private async Task SendReplyAsync()
    {
        if (string.IsNullOrWhiteSpace(ReplyBody)) return;
        IsSending = true;
        ErrorMessage = null;

        var result = await _client.AddMessageAsync(TicketId, ReplyBody);

        if (result.IsError)
        {
            // Only the first error's description is shown. The reply text is kept so the user can
            // retry.
            ErrorMessage = result.Errors[0].Description;
        }
        else
        {
            ReplyBody = string.Empty;
            await LoadAsync();
        }

        IsSending = false;
    }

    /// <summary>
    /// The NotifyCanExecuteChangedFor attributes re-check this whenever ReplyBody or IsSending
    /// changes, so sending is disabled while a send runs.
    /// </summary>
    private bool CanSend => !string.IsNullOrWhiteSpace(ReplyBody) && !IsSending;

    [RelayCommand]
    private void Back() => _onBack();

    /// <summary>
    /// Unknown status values pass through unchanged, and null gives an empty string.
    /// </summary>
    public static string StatusLabel(string status) => status switch
    {
        "Open"               => "Aperto",
        "InProgress"         => "In lavorazione",
        "WaitingForCustomer" => "In attesa risposta",
        "Resolved"           => "Risolto",
        "Closed"             => "Chiuso",
        _                    => status ?? string.Empty,
    };
}
