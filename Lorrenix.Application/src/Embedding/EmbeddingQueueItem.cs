/*
 * Carries the company id, entity type and entity id that identify one item.
 */
namespace Lorrenix.Application.Embedding;

public sealed record EmbeddingQueueItem(
    string CompanyId,
    EmbeddableEntityType Type,
    string EntityId);
