/*
 * Contract for a streaming agent chat that yields text tokens and tool-call start and completion
 * events. Tools run through the caller's toolExecutor, which gets a tool name and string arguments
 * and returns a string.
 */
using Lorrenix.Application.Help;

namespace Lorrenix.Application.Agent;

public enum AgentChunkType { Token, ToolCallStarted, ToolCallCompleted }

/// <summary>
/// Every payload field defaults to null, so a chunk can be built with only Type.
/// </summary>
public sealed record AgentChatChunk(
    AgentChunkType Type,
    string? Token = null,
    string? ToolName = null,
    IReadOnlyDictionary<string, string>? ToolArgs = null,
    string? ToolResult = null);

public enum AgentMessageRole { User, Assistant }

public sealed record AgentChatMessage(AgentMessageRole Role, string Content);

public interface IAgentChatService
{
    LlmAvailability Availability { get; }
    event Action AvailabilityChanged;
    Task EnsureLoadedAsync(CancellationToken ct);
    IAsyncEnumerable<AgentChatChunk> ChatAsync(
        string systemPrompt,
        IReadOnlyList<AgentChatMessage> history,
        string userMessage,
        Func<string, IReadOnlyDictionary<string, string>, CancellationToken, Task<string>> toolExecutor,
        CancellationToken ct);
}
