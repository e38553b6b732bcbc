/*
 * Availability states and a contract that loads a model through EnsureLoadedAsync and streams an
 * answer as strings from a question and context chunks. AvailabilityChanged reports state changes.
 */
namespace Lorrenix.Application.Help;

public enum LlmAvailability { NotSupported, ModelMissing, Loading, Ready, Faulted }

public enum LlmChatFormat { ChatML }

public interface ILlmGeneratorService
{
    LlmAvailability Availability { get; }
    LlmModelInfo ModelInfo { get; }
    event Action AvailabilityChanged;

    Task EnsureLoadedAsync(CancellationToken cancellationToken);

    IAsyncEnumerable<string> GenerateAsync(
        string question,
        IReadOnlyList<string> contextChunks,
        CancellationToken cancellationToken);
}
