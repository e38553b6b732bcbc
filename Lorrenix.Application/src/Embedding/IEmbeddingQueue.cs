/*
 * Lists the embeddable entity kinds and a queue contract: Enqueue adds items, and DequeueAllAsync
 * streams them to a consumer.
 */
namespace Lorrenix.Application.Embedding;

public enum EmbeddableEntityType
{
    Customer,
    Invoice,
    PurchaseInvoice,
    Product,
    AppointmentResource,
    Appointment
}

public interface IEmbeddingQueue
{
    void Enqueue(EmbeddingQueueItem item);
    IAsyncEnumerable<EmbeddingQueueItem> DequeueAllAsync(CancellationToken ct);
}
