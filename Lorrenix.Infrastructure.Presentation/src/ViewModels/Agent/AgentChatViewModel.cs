/*
 * Runs an in-app chat assistant. Each send trims the user's text, optionally wraps it with
 * help-search results, and streams a reply from the chat service together with recent history; the
 * chunks fill an assistant message and a tool indicator. The service calls back into
 * ExecuteToolAsync for tools. Mutative tools wait on a TaskCompletionSource until ConfirmAction,
 * CancelAction or Cancel settles it, and appointment creation is first resolved into a preview.
 * When a support client is present, the conversation can be turned into a ticket. The availability
 * subscription made in the constructor is removed only in Dispose.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Avalonia.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Lorrenix.Application.Agent;
using Lorrenix.Application.Help;
using Lorrenix.Infrastructure.Presentation.ViewModels.Support;
using Synaptrix;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.Agent;

public sealed partial class AgentChatViewModel : ViewModelBase, IDisposable
{
    private readonly IAgentChatService _chatService;
    private readonly AgentToolDispatcher _dispatcher;
    private readonly IHelpSearchService? _helpSearch;
    private readonly ISupportServerClient? _supportClient; // null = mode admin
    private readonly Action? _onBack;                      // null = no back button
    private readonly string _systemPrompt;
    /// <summary>
    /// Created for each send and disposed and cleared in its finally block, so it is non-null only
    /// while a reply is streaming.
    /// </summary>
    private CancellationTokenSource? _generateCts;
    /// <summary>
    /// Set only while a mutative tool waits for the user; ExecuteToolAsync creates it and the
    /// Cancel, ConfirmAction and CancelAction commands settle it.
    /// </summary>
    private TaskCompletionSource<bool>? _confirmationTcs;

    /// <summary>
    /// Changes to Input or IsGenerating re-evaluate CanSend, which enables or disables the send
    /// command.
    /// </summary>
    [ObservableProperty, NotifyCanExecuteChangedFor(nameof(SendCommand))]
    private string _input = string.Empty;

    [ObservableProperty, NotifyCanExecuteChangedFor(nameof(SendCommand))]
    private bool _isGenerating;

    [ObservableProperty]
    private bool _isToolCallActive;

    [ObservableProperty]
    private string? _toolIndicatorText;

    [ObservableProperty]
    private AgentPendingAction? _pendingAction;

    [ObservableProperty]
    private PendingAppointmentViewModel? _pendingAppointment;

    [ObservableProperty]
    private bool _isNotSupported;

    [ObservableProperty]
    private bool _isModelLoading;

    public ObservableCollection<UiChatMessage> Messages { get; } = new();

    public bool IsSupportMode => _supportClient is not null;
    public bool HasBackButton => _onBack is not null;
    public string Title => IsSupportMode ? "Supporto AI" : "Assistente AI";

    public AgentChatViewModel(
        IAgentChatService chatService,
        ISender sender,
        Func<string> getCompanyId,
        string systemPrompt,
        IHelpSearchService? helpSearch = null,
        ISupportServerClient? supportClient = null,
        Action? onBack = null)
    {
        _chatService = chatService;
        _dispatcher = new AgentToolDispatcher(sender, getCompanyId);
        _helpSearch = helpSearch;
        _supportClient = supportClient;
        _onBack = onBack;
        _systemPrompt = systemPrompt;
        // Writes backing fields rather than the generated properties, so no change notifications
        // are raised during construction.
        _isNotSupported = chatService.Availability == LlmAvailability.NotSupported;

        chatService.AvailabilityChanged += OnAvailabilityChanged;

        // When the model is missing, loading starts without being awaited; LoadModelAsync swallows
        // its own failures, so nothing escapes the discarded task.
        if (chatService.Availability == LlmAvailability.ModelMissing)
        {
            _isModelLoading = true;
            _ = LoadModelAsync();
        }
    }

    private async Task LoadModelAsync()
    {
        try { await _chatService.EnsureLoadedAsync(CancellationToken.None); }
        catch { /* lo mostriamo come messaggio quando l'utente chiede */ }
        finally { IsModelLoading = false; }
    }

    private void OnAvailabilityChanged() =>
        Dispatcher.UIThread.Post(() =>
            IsNotSupported = _chatService.Availability == LlmAvailability.NotSupported);

    [RelayCommand(CanExecute = nameof(CanSend))]
    private async Task SendAsync()
    {
        if (string.IsNullOrWhiteSpace(Input)) return;
        var userText = Input.Trim();
        // Input is cleared before any await, which also disables the send command through CanSend.
        Input = string.Empty;

        IsGenerating = true;
        IsToolCallActive = false;
        ToolIndicatorText = null;

        Messages.Add(new UiChatMessage(UiChatSender.User, userText));

        // RAG grounding: cerca contesto nei file md prima di chiamare il modello.
        var effectiveMessage = userText;
        // A null service or one that is not ready skips grounding, and the plain user text is
        // sent.
        if (_helpSearch?.IsReady ?? false)
        {
            var searchResultsOrError = await _helpSearch.SearchAsync(userText, k: 3);
            if (!searchResultsOrError.IsError && searchResultsOrError.Value.Count > 0)
            {
                // With three results, the block holds three "[Section] Title\nContent" entries
                // joined by "---" separators, wrapped in guida tags and followed by "Domanda:" and
                // the original text.
                var groundingBlock = string.Join("\n\n---\n\n",
                    searchResultsOrError.Value
                        .Select(r => $"[{r.Section}] {r.Title}\n{r.Content}"));
                effectiveMessage =
                    $"<guida>\n{groundingBlock}\n</guida>\n\nDomanda: {userText}";
            }
        }

        // Excluding one message drops the user message just added, because it is sent separately
        // as effectiveMessage. The assistant placeholder is added afterwards, so it is not counted
        // either.
        var history = BuildHistory(excludeCount: 1);
        // The placeholder stays marked as loading until the first token arrives; until then,
        // history and the summary skip it.
        var assistantMsg = new UiChatMessage(UiChatSender.Assistant, "") { IsLoading = true };
        Messages.Add(assistantMsg);

        var textBuilder = new StringBuilder();
        _generateCts = new CancellationTokenSource();
        try
        {
            // The tool callback lets the service run tools in the middle of the stream, and the
            // same cancellation token reaches both.
            await foreach (var chunk in _chatService.ChatAsync(
                _systemPrompt, history, effectiveMessage,
                (toolName, args, ct) => ExecuteToolAsync(toolName, args, ct),
                _generateCts.Token))
            {
                switch (chunk.Type)
                {
                    case AgentChunkType.Token:
                        textBuilder.Append(chunk.Token);
                        // Each token rebuilds Content from the whole accumulated text, so the
                        // message always shows the full reply so far.
                        assistantMsg.Content = textBuilder.ToString();
                        assistantMsg.IsLoading = false;
                        break;
                    case AgentChunkType.ToolCallStarted:
                        IsToolCallActive = true;
                        ToolIndicatorText = ToolIndicatorFor(chunk.ToolName);
                        break;
                    case AgentChunkType.ToolCallCompleted:
                        IsToolCallActive = false;
                        ToolIndicatorText = null;
                        break;
                }
            }
        }
        catch (OperationCanceledException) { /* utente ha premuto Cancel */ }
        catch (Exception ex)
        {
            // The error text replaces any partial reply already streamed.
            assistantMsg.Content = $"Errore: {ex.Message}";
        }
        finally
        {
            // A cancelled or empty stream leaves no content, so the message falls back to "Azione
            // annullata.".
            if (string.IsNullOrWhiteSpace(assistantMsg.Content))
                assistantMsg.Content = "Azione annullata.";
            assistantMsg.IsLoading = false;
            IsGenerating = false;
            IsToolCallActive = false;
            ToolIndicatorText = null;
            _generateCts?.Dispose();
            _generateCts = null;
        }
    }

    private bool CanSend => !string.IsNullOrWhiteSpace(Input) && !IsGenerating;

    [RelayCommand]
    private void Cancel()
    {
        // Cancels the stream and any pending confirmation; a cancelled confirmation makes
        // ExecuteToolAsync return "Azione annullata." as the tool result.
        _generateCts?.Cancel();
        _confirmationTcs?.TrySetCanceled();
    }

    [RelayCommand]
    private void ConfirmAction()
    {
        // TrySetResult does nothing if the task has already completed or been cancelled. Both
        // previews are cleared, whichever one was shown.
        _confirmationTcs?.TrySetResult(true);
        PendingAction = null;
        PendingAppointment = null;
        _confirmationTcs = null;
    }

    [RelayCommand]
    private void CancelAction()
    {
        _confirmationTcs?.TrySetResult(false);
        PendingAction = null;
        PendingAppointment = null;
        _confirmationTcs = null;
    }

    [RelayCommand]
    private void Back() => _onBack?.Invoke();

    [RelayCommand]
    private async Task EscalateToSupportAsync()
    {
        // Without a support client, the command does nothing.
        if (_supportClient is null) return;

        var summary = BuildConversationSummary();
        var result = await _supportClient.CreateTicketAsync(
            subject: "Richiesta aperta dall'assistente",
            category: "Support",
            message: summary);

        // Only the first error's description is shown to the user.
        var confirmation = result.IsError
            ? $"Errore nell'apertura del ticket: {result.Errors[0].Description}."
            : "Ho aperto un ticket di supporto con il riepilogo di questa conversazione. Il team ti risponderà presto.";

        Messages.Add(new UiChatMessage(UiChatSender.Assistant, confirmation));
    }

    [RelayCommand]
    private void MarkResolved()
    {
        Messages.Add(new UiChatMessage(UiChatSender.Assistant,
            "Ottimo! Segno questa conversazione come risolta. Se hai altri dubbi, puoi sempre tornare qui."));
        _onBack?.Invoke();
    }

    private async Task<string> ExecuteToolAsync(
        string toolName, System.Collections.Generic.IReadOnlyDictionary<string, string> args, CancellationToken ct)
    {
        var tool = AgentToolRegistry.GetTool(toolName);
        // An unknown tool does not throw; the model receives this sentence as the tool result
        // instead.
        if (tool is null) return "Questa funzionalità non è ancora disponibile nell'assistente.";

        if (tool.Kind == AgentToolKind.Mutative)
        {
            // A new source is made for each mutative call and replaces any earlier one.
            _confirmationTcs = new TaskCompletionSource<bool>();

            PendingAppointmentViewModel? pendingAppointment = null;
            if (toolName == "create_appointment")
            {
                // Appointment arguments are resolved through the dispatcher before the preview is
                // shown, so the user confirms the resolved values.
                var resolved = await _dispatcher.ResolveAppointmentAsync(args, ct);
                pendingAppointment = new PendingAppointmentViewModel(resolved);
                PendingAppointment = pendingAppointment;
            }
            else
            {
                PendingAction = new AgentPendingAction(toolName, args);
            }

            // Cancelling the generation token also cancels the wait for confirmation.
            ct.Register(() => _confirmationTcs?.TrySetCanceled());
            bool confirmed;
            try
            {
                confirmed = await _confirmationTcs.Task;
            }
            catch (OperationCanceledException)
            {
                PendingAction = null;
                PendingAppointment = null;
                // On cancellation, the previews are cleared and the model receives a text result
                // instead of an exception.
                return "Azione annullata.";
            }

            PendingAction = null;
            PendingAppointment = null;
            _confirmationTcs = null;

            // A refusal throws, unlike the cancellation path, which returns text to the model.
            if (!confirmed)
                throw new OperationCanceledException("Azione annullata dall'utente.");

            // A confirmed appointment is created from the preview view model, not from the raw
            // arguments.
            if (pendingAppointment is not null)
                return await _dispatcher.CreateAppointmentFromPendingAsync(pendingAppointment, ct);
        }

        // Read-only tools and confirmed mutative tools other than appointment creation are
        // executed here.
        return await _dispatcher.ExecuteAsync(toolName, args, ct);
    }

    private IReadOnlyList<AgentChatMessage> BuildHistory(int excludeCount = 0)
    {
        // With 7 messages and excludeCount 1, the first 6 are considered; loading or blank ones
        // are dropped and at most the last 10 are kept.
        var count = Math.Max(0, Messages.Count - excludeCount);
        return Messages.Take(count)
            .Where(m => !m.IsLoading && !string.IsNullOrWhiteSpace(m.Content))
            .TakeLast(10)
            .Select(m => new AgentChatMessage(
                m.IsUser ? AgentMessageRole.User : AgentMessageRole.Assistant,
                m.Content))
            .ToList();
    }

    private string BuildConversationSummary()
    {
        var sb = new StringBuilder("Riepilogo conversazione con l'assistente:\n\n");
        // Unlike the history, the summary includes every non-empty, finished message, with no
        // limit of 10.
        foreach (var msg in Messages.Where(m => !m.IsLoading && !string.IsNullOrWhiteSpace(m.Content)))
        {
            var sender = msg.IsUser ? "Utente" : "Assistente";
            sb.AppendLine($"{sender}: {msg.Content}");
        }
        return sb.ToString();
    }

    /// <summary>
    /// Unlisted names fall back to a generic "Eseguo" label; a null name gives an empty name in
    /// that label.
    /// </summary>
    private static string ToolIndicatorFor(string? toolName) => toolName switch
    {
        "search_invoices" => "Ricerca fatture…",
        "search_customers" => "Ricerca clienti…",
        "search_products" => "Ricerca prodotti…",
        "create_invoice_draft" => "Crea bozza fattura…",
        "create_appointment" => "Crea appuntamento…",
        _ => $"Eseguo {toolName}…"
    };

    public void Dispose()
    {
        // Removes the handler added in the constructor, then stops any reply still streaming.
        _chatService.AvailabilityChanged -= OnAvailabilityChanged;
        _generateCts?.Cancel();
        _generateCts?.Dispose();
    }
}
