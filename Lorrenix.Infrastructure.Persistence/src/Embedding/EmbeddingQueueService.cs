using System.Threading.Channels;
using Lorrenix.Application.Embedding;

namespace Lorrenix.Infrastructure.Persistence.Embedding;

/// <summary>
/// In-memory queue of records waiting for a vector. Repositories enqueue after each save; one
/// consumer (the embedding background service) reads the items as a stream.
/// </summary>
internal sealed class EmbeddingQueueService : IEmbeddingQueue
{
    private readonly Channel<EmbeddingQueueItem> _channel =
        Channel.CreateUnbounded<EmbeddingQueueItem>(new UnboundedChannelOptions { SingleReader = true });

    public void Enqueue(EmbeddingQueueItem item) => _channel.Writer.TryWrite(item);

    public IAsyncEnumerable<EmbeddingQueueItem> DequeueAllAsync(CancellationToken ct) =>
        _channel.Reader.ReadAllAsync(ct);
}
