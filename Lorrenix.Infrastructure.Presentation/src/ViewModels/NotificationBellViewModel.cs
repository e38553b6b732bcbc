/*
 * Keeps the unread support notifications, newest first, together with their count. The list is
 * reloaded by a polling loop that starts in the constructor, and again after each command. Opening
 * a notification closes the dropdown, marks the item read on the server and passes its ticket id
 * to the callback. Marking all read asks the server and then reloads. Server failures are
 * swallowed, so the bell keeps its last state. Dispose cancels the token that ends the polling
 * loop.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Lorrenix.Infrastructure.Presentation.ViewModels.Support;

namespace Lorrenix.Infrastructure.Presentation.ViewModels;

/// <summary>
/// The bell in the top bar: unread support notifications, refreshed every few minutes while the
/// main view lives. Opening one marks it read and shows its ticket.
/// </summary>
public partial class NotificationBellViewModel : ViewModelBase, IDisposable
{
    private static readonly TimeSpan PollInterval = TimeSpan.FromMinutes(2);

    private readonly ISupportServerClient _client;
    private readonly Action<Guid> _onOpenTicket;
    /// <summary>
    /// Owned by this instance. Dispose cancels it and then disposes it, which stops the loop in
    /// PollAsync.
    /// </summary>
    private readonly CancellationTokenSource _cts = new();

    public ObservableCollection<SupportNotificationDto> Notifications { get; } = new();

    [ObservableProperty, NotifyPropertyChangedFor(nameof(HasUnread))] private int _unreadCount;
    [ObservableProperty] private bool _isOpen;

    public bool HasUnread => UnreadCount > 0;

    public NotificationBellViewModel(ISupportServerClient client, Action<Guid> onOpenTicket)
    {
        _client = client;
        _onOpenTicket = onOpenTicket;
        // The polling task is discarded, so the first refresh starts during construction.
        // RefreshAsync catches every exception, and PollAsync catches cancellation, so the
        // discarded task does not end with an unobserved error.
        _ = PollAsync(_cts.Token);
    }

    public async Task RefreshAsync()
    {
        try
        {
            var items = await _client.GetNotificationsAsync(onlyUnread: true);
            // Clear runs only after the await has returned, so a failed request leaves the
            // previous list on screen.
            Notifications.Clear();
            foreach (var n in items.OrderByDescending(n => n.CreatedAt))
                Notifications.Add(n);
            // Only unread items are requested, so the count of the list is the unread count.
            // Setting it also raises the change for HasUnread.
            UnreadCount = Notifications.Count;
        }
        catch
        {
            // Support server unreachable: the bell keeps what it showed.
        }
    }

    [RelayCommand]
    private void Toggle() => IsOpen = !IsOpen;

    [RelayCommand]
    private async Task OpenNotificationAsync(SupportNotificationDto notification)
    {
        IsOpen = false;
        // Failures are ignored, so the ticket still opens. The refresh that follows shows whatever
        // the server now holds.
        try { await _client.MarkReadAsync(notification.Id); } catch { /* best-effort */ }
        _onOpenTicket(notification.TicketId);
        await RefreshAsync();
    }

    [RelayCommand]
    private async Task MarkAllReadAsync()
    {
        try { await _client.MarkAllReadAsync(); } catch { /* best-effort */ }
        await RefreshAsync();
    }

    private async Task PollAsync(CancellationToken ct)
    {
        try
        {
            while (!ct.IsCancellationRequested)
            {
                await RefreshAsync();
                // The token is passed to the delay, so Dispose interrupts the two-minute wait at
                // once. The resulting OperationCanceledException is caught below.
                await Task.Delay(PollInterval, ct);
            }
        }
        catch (OperationCanceledException) { }
    }

    public void Dispose()
    {
        // Cancel runs before Dispose so the pending delay sees the cancellation before the source
        // is released.
        _cts.Cancel();
        _cts.Dispose();
    }
}
