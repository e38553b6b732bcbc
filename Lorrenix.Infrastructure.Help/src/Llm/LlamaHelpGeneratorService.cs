/*
 * Wraps one local GGUF model, loaded on the first help or chat request, behind two streaming entry
 * points. EnsureLoadedAsync moves availability through Loading to Ready, ModelMissing,
 * NotSupported or Faulted under a one-slot semaphore, so concurrent callers cause a single load,
 * and each change raises AvailabilityChanged. GenerateAsync streams an answer to a question framed
 * with guide excerpts. ChatAsync allows up to MaxToolRounds tool calls and holds each reply back
 * until it is plainly not a tool call. Both build ChatML prompts and stop inference at the
 * end-of-turn marker.
 */
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using Lorrenix.Application.Agent;
using Lorrenix.Application.Help;
using Microsoft.Extensions.Logging;

namespace Lorrenix.Infrastructure.Help;

/// <summary>
/// The local AI model of the chosen variant (a GGUF file in the models folder), loaded on demand
/// with LLamaSharp. It answers help questions from the guide sections given as context, and runs
/// the agent chat: a reply that is a &lt;tool_call&gt; is handed to the tool executor and its result
/// fed back to the model. Without the model file it reports ModelMissing and never loads the
/// native libraries.
/// </summary>
public sealed partial class LlamaHelpGeneratorService : ILlmGeneratorService, IAgentChatService, IDisposable
{
    /// <summary>
    /// Ends each ChatML turn. It is the stop string passed to inference and is also stripped from
    /// every token in case it appears in the output.
    /// </summary>
    private const string EndOfTurn = "<|im_end|>";
    private const string ToolCallOpen = "<tool_call>";
    /// <summary>
    /// Caps tool calls per chat. Rounds 0 to 3 may run a tool; on the fifth round a reply that is
    /// still a tool call is shown as text.
    /// </summary>
    private const int MaxToolRounds = 4;
    private const string HelpSystemPrompt =
        "Sei l'assistente della guida di Lorrenix, un gestionale italiano per la fatturazione e la gestione clinica. " +
        "Rispondi in italiano, in modo conciso e pratico, basandoti sugli estratti della guida tra i tag <guida>. " +
        "Se la guida non contiene la risposta, dillo.";

    private readonly LlmModelVariant _variant;
    private readonly string _modelPath;
    private readonly ILogger<LlamaHelpGeneratorService> _logger;
    private readonly SemaphoreSlim _loadLock = new(1, 1);
    private LlamaModel? _model;
    /// <summary>
    /// Starts as ModelMissing. It is volatile so that Availability and the fast-path checks read
    /// the latest value without taking _loadLock.
    /// </summary>
    private volatile LlmAvailability _availability = LlmAvailability.ModelMissing;

    public LlamaHelpGeneratorService(LlmModelVariant? variant, string modelsDir, ILogger<LlamaHelpGeneratorService> logger)
    {
        // A null variant falls back to LlmModelCatalog.SuggestForAvailableRam. The chosen file
        // name fixes _modelPath for this instance's lifetime.
        _variant = variant ?? LlmModelCatalog.SuggestForAvailableRam();
        _modelPath = Path.Combine(modelsDir, _variant.FileName);
        _logger = logger;
        ModelInfo = _variant.ToModelInfo(_modelPath);
    }

    public LlmAvailability Availability => _availability;

    public LlmModelInfo ModelInfo { get; }

    /// <summary>
    /// Starts as an empty delegate so SetAvailability can invoke it without a null check.
    /// </summary>
    public event Action AvailabilityChanged = delegate { };

    public async Task EnsureLoadedAsync(CancellationToken cancellationToken)
    {
        // Ready and NotSupported are final. ModelMissing and Faulted let a later call try again,
        // for example once the file exists.
        if (_availability is LlmAvailability.Ready or LlmAvailability.NotSupported) return;
        await _loadLock.WaitAsync(cancellationToken);
        try
        {
            // Checked again after the wait, because another caller may have finished loading while
            // this one was queued.
            if (_availability is LlmAvailability.Ready or LlmAvailability.NotSupported) return;
            if (!File.Exists(_modelPath))
            {
                SetAvailability(LlmAvailability.ModelMissing);
                return;
            }

            // Loading is published before the await so subscribers see the load under way. The
            // lock keeps a second load from starting meanwhile.
            SetAvailability(LlmAvailability.Loading);
            _model = await LlamaModel.LoadAsync(_modelPath, _logger, cancellationToken);
            SetAvailability(LlmAvailability.Ready);
            _logger.LogInformation("Modello AI caricato: {Path}", _modelPath);
        }
        catch (OperationCanceledException)
        {
            // A cancelled load reverts to ModelMissing rather than Faulted, so the next call
            // retries. The cancellation still reaches the caller.
            SetAvailability(LlmAvailability.ModelMissing);
            throw;
        }
        catch (Exception ex) when (ex is TypeInitializationException or DllNotFoundException or EntryPointNotFoundException)
        {
            // Native libraries that fail to load mark NotSupported, which the early returns treat
            // as final: no further load is attempted.
            _logger.LogError(ex, "Librerie native del modello AI non caricabili su questa piattaforma.");
            SetAvailability(LlmAvailability.NotSupported);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Caricamento del modello AI non riuscito: {Path}", _modelPath);
            // Any other failure marks Faulted, which a later call may retry.
            SetAvailability(LlmAvailability.Faulted);
        }
        finally
        {
            // Released in finally so a failed or cancelled load does not leave the semaphore held.
            _loadLock.Release();
        }
    }

    public async IAsyncEnumerable<string> GenerateAsync(
        string question,
        IReadOnlyList<string> contextChunks,
        [EnumeratorCancellation] CancellationToken cancellationToken)
    {
        var model = await RequireModelAsync(cancellationToken);
        // Excerpts are separated by a markdown rule inside the <guida> tags that the system prompt
        // tells the model to rely on.
        var user = $"<guida>\n{string.Join("\n\n---\n\n", contextChunks)}\n</guida>\n\nDomanda: {question}";
        await foreach (var token in model.InferAsync(ChatMl(HelpSystemPrompt, [("user", user)]), EndOfTurn, cancellationToken))
        {
            // Pieces left empty after stripping the marker are dropped, so the consumer gets no
            // blank tokens.
            var text = token.Replace(EndOfTurn, string.Empty);
            if (text.Length > 0) yield return text;
        }
    }

    /// <summary>
    /// toolExecutor receives the tool name, its string arguments and the token. The string it
    /// returns is fed back to the model verbatim.
    /// </summary>
    public async IAsyncEnumerable<AgentChatChunk> ChatAsync(
        string systemPrompt,
        IReadOnlyList<AgentChatMessage> history,
        string userMessage,
        Func<string, IReadOnlyDictionary<string, string>, CancellationToken, Task<string>> toolExecutor,
        [EnumeratorCancellation] CancellationToken ct)
    {
        var model = await RequireModelAsync(ct);
        // Only User maps to the user role. Every other role in the history is sent as assistant.
        var turns = history
            .Select(m => (Role: m.Role == AgentMessageRole.User ? "user" : "assistant", m.Content))
            .ToList();
        turns.Add(("user", userMessage));

        // Each round runs one inference over the whole transcript. A tool call appends the call
        // and its result and loops; anything else ends the stream.
        for (var round = 0; ; round++)
        {
            var reply = new StringBuilder();
            var streaming = false;
            await foreach (var token in model.InferAsync(ChatMl(systemPrompt, turns), EndOfTurn, ct))
            {
                var text = token.Replace(EndOfTurn, string.Empty);
                reply.Append(text);
                if (streaming)
                {
                    if (text.Length > 0) yield return new AgentChatChunk(AgentChunkType.Token, Token: text);
                    continue;
                }
                // The reply is held back while it may still be a tool call, then streamed.
                var start = reply.ToString().TrimStart();
                // The reply is held back while the trimmed text is empty, a prefix of <tool_call>,
                // or starts with it. Example: "<too" waits, "<tool_call>{" waits, and "Per" starts
                // streaming.
                if (start.Length == 0 || ToolCallOpen.StartsWith(start, StringComparison.Ordinal)
                    || start.StartsWith(ToolCallOpen, StringComparison.Ordinal))
                    continue;
                streaming = true;
                // The first streamed chunk carries everything held so far, so no text is lost.
                yield return new AgentChatChunk(AgentChunkType.Token, Token: reply.ToString());
            }
            // A streamed reply is final; only a held-back reply can be a tool call.
            if (streaming) yield break;

            var answer = reply.ToString().Trim();
            // Example: a valid tool_call naming x runs tool x at round 0. The same reply at round
            // 4, or one whose JSON does not parse, falls through and is shown as text.
            if (round < MaxToolRounds && TryParseToolCall(answer, out var name, out var args))
            {
                yield return new AgentChatChunk(AgentChunkType.ToolCallStarted, ToolName: name, ToolArgs: args);
                var result = await toolExecutor(name, args, ct);
                yield return new AgentChatChunk(AgentChunkType.ToolCallCompleted, ToolName: name, ToolArgs: args, ToolResult: result);
                // The call is echoed as the assistant turn and its result is wrapped in
                // <tool_response> as a user turn, so the next round sees both.
                turns.Add(("assistant", answer));
                turns.Add(("user", $"<tool_response>\n{result}\n</tool_response>"));
                continue;
            }
            // A held-back reply that is not run as a tool call is sent whole. An empty reply
            // yields nothing.
            if (answer.Length > 0) yield return new AgentChatChunk(AgentChunkType.Token, Token: answer);
            yield break;
        }
    }

    public void Dispose()
    {
        _model?.Dispose();
        _loadLock.Dispose();
    }

    private async Task<LlamaModel> RequireModelAsync(CancellationToken ct)
    {
        await EnsureLoadedAsync(ct);
        // EnsureLoadedAsync reports failures, other than cancellation, through availability
        // instead of throwing. This line turns that state into an exception for callers that need
        // the model.
        return _model ?? throw new InvalidOperationException(_availability switch
        {
            LlmAvailability.ModelMissing => $"Modello AI non scaricato ({_variant.DisplayName}): {_modelPath}",
            LlmAvailability.NotSupported => "Modello AI non supportato su questa piattaforma.",
            _ => "Caricamento del modello AI non riuscito.",
        });
    }

    private void SetAvailability(LlmAvailability availability)
    {
        // A repeated state raises no event. For example, the first missing-file check raises
        // nothing, since the field already starts as ModelMissing.
        if (_availability == availability) return;
        _availability = availability;
        // Raised on the thread that changed the state, while _loadLock is still held.
        AvailabilityChanged();
    }

    /// <summary>ChatML: each turn between &lt;|im_start|&gt;role and &lt;|im_end|&gt;, ending with an open assistant turn.</summary>
    private static string ChatMl(string systemPrompt, IEnumerable<(string Role, string Content)> turns)
    {
        var sb = new StringBuilder();
        sb.Append("<|im_start|>system\n").Append(systemPrompt).Append(EndOfTurn).Append('\n');
        foreach (var (role, content) in turns)
            sb.Append("<|im_start|>").Append(role).Append('\n').Append(content).Append(EndOfTurn).Append('\n');
        // The trailing open assistant header makes the model continue as the assistant.
        sb.Append("<|im_start|>assistant\n");
        return sb.ToString();
    }

    /// <summary>
    /// Reads &lt;tool_call&gt;{"name": "...", "arguments": {...}}&lt;/tool_call&gt;; argument values that are
    /// not strings are kept as their JSON text.
    /// </summary>
    private static bool TryParseToolCall(string reply, out string name, out IReadOnlyDictionary<string, string> args)
    {
        name = string.Empty;
        args = new Dictionary<string, string>();
        // The whole trimmed reply must be one tool call. The closing tag is optional, so a reply
        // cut off after the JSON still parses.
        var match = ToolCallPattern().Match(reply);
        if (!match.Success) return false;
        try
        {
            using var json = JsonDocument.Parse(match.Groups[1].Value);
            // A missing or empty name rejects the call.
            if (!json.RootElement.TryGetProperty("name", out var nameElement) || nameElement.GetString() is not { Length: > 0 } toolName)
                return false;
            var arguments = new Dictionary<string, string>();
            // Arguments that are not an object are ignored, which leaves an empty map. Example:
            // {"n": 3} maps n to "3", and a nested object maps to its raw JSON.
            if (json.RootElement.TryGetProperty("arguments", out var argsElement) && argsElement.ValueKind == JsonValueKind.Object)
                foreach (var p in argsElement.EnumerateObject())
                    arguments[p.Name] = p.Value.ValueKind == JsonValueKind.String ? p.Value.GetString()! : p.Value.GetRawText();
            name = toolName;
            args = arguments;
            return true;
        }
        catch (JsonException)
        {
            return false;
        }
    }

    /// <summary>
    /// Singleline lets .* span newlines. Being greedy, it runs to the last closing brace, so nested
    /// argument objects stay inside the group.
    /// </summary>
    [GeneratedRegex(@"^<tool_call>\s*(\{.*\})\s*(?:</tool_call>)?$", RegexOptions.Singleline)]
    private static partial Regex ToolCallPattern();
}
