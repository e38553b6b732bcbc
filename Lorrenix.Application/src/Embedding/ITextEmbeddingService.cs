/*
 * Synchronous contract turning text into a float vector, gated by IsReady.
 */
namespace Lorrenix.Application.Embedding;

public interface ITextEmbeddingService
{
    bool   IsReady { get; }
    float[] GenerateEmbedding(string text);
}
