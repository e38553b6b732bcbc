/*
 * Collects a subject, category and message for a new support ticket and sends them through the
 * support client. On success it passes the new ticket's id to the creation callback; on failure it
 * shows the first error. Submit is enabled only while both text fields are non-blank and no send
 * is running, and editing either field re-checks it. Categories pairs each value sent as Category
 * with its display label.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.Support;

public sealed record CategoryItem(string Value, string Label);

public sealed partial class NewTicketViewModel : ViewModelBase
{
    private readonly ISupportServerClient _client;
    private readonly Action<Guid>         _onCreated;
    private readonly Action               _onCancel;

    [ObservableProperty] [NotifyCanExecuteChangedFor(nameof(SubmitCommand))]
    private string _subject = string.Empty;

    [ObservableProperty] [NotifyCanExecuteChangedFor(nameof(SubmitCommand))]
    private string _message = string.Empty;

    /// <summary>
    /// The default matches the value of one entry in Categories, so a selector bound to it starts
    /// on a listed item.
    /// </summary>
    [ObservableProperty] private string _category = "Support";
    [ObservableProperty] [NotifyPropertyChangedFor(nameof(SendButtonText))]
    private bool   _isSending;
    [ObservableProperty] private string? _errorMessage;

    /// <summary>
    /// Changes when IsSending changes, because IsSending raises a notification for this property.
    /// </summary>
    public string SendButtonText => IsSending ? "Invio…" : "Invia richiesta";

    public NewTicketViewModel(
        ISupportServerClient client,
        Action<Guid>         onCreated,
        Action               onCancel)
    {
        _client    = client;
        _onCreated = onCreated;
        _onCancel  = onCancel;
    }

    private bool CanSubmit => !string.IsNullOrWhiteSpace(Subject)
                           && !string.IsNullOrWhiteSpace(Message)
                           && !IsSending;

    [RelayCommand(CanExecute = nameof(CanSubmit))]
    private async Task SubmitAsync()
    {
        IsSending    = true;
        ErrorMessage = null;

        var result = await _client.CreateTicketAsync(Subject, Category, Message);
        // On success IsSending is left true, so the button keeps its sending label and CanSubmit
        // stays false while the creation callback takes over.
        if (!result.IsError)
            _onCreated(result.Value.Id);
        else
        {
            // Only the first error's description is shown, and IsSending is reset so the user can
            // edit and submit again.
            ErrorMessage = result.Errors[0].Description;
            IsSending    = false;
        }
    }

    [RelayCommand]
    private void Cancel() => _onCancel();

    public static IReadOnlyList<CategoryItem> Categories { get; } =
    [
        new("Bug",            "Bug / Problema"),
        new("FeatureRequest", "Suggerimento funzionalità"),
        new("Support",        "Supporto tecnico")
    ];
}
