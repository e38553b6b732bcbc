/*
 * Declares the BLite store behind the guide search: one string-keyed collection for section chunks
 * and one for whole guide documents. OnModelCreating adds a 384-dimension cosine vector index over
 * HelpChunk.Embedding under a public name. Searches must pass that name to use the index.
 */
using BLite.Core;
using BLite.Core.Collections;
using BLite.Core.Indexing;
using BLite.Core.Metadata;
using Lorrenix.Infrastructure.Help.HelpDbContext_HelpDbContext_Mappers;

namespace Lorrenix.Infrastructure.Help;

/// <summary>
/// The guide database (help.blite): the guide documents and their sections with vectors.
/// </summary>
public class HelpDbContext : DocumentDbContext
{
    public const string ChunkEmbeddingIndex = "idx_helpchunk_embedding";

    public DocumentCollection<string, HelpChunk> HelpChunks { get; set; } = null!;
    public DocumentCollection<string, GuideDocument> GuideDocuments { get; set; } = null!;

    public HelpDbContext(string path) : base(path) { }

    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        modelBuilder.Entity<HelpChunk>()
            .HasVectorIndex(
                x => x.Embedding,
                dimensions: 384,
                metric: VectorMetric.Cosine,
                name: ChunkEmbeddingIndex);
    }

    protected override void InitializeCollections()
    {
        // Each collection is created from its mapper here. Until this runs, the properties hold
        // null despite their non-null type.
        HelpChunks = CreateCollection(new Lorrenix_Infrastructure_Help_HelpChunkMapper());
        GuideDocuments = CreateCollection(new Lorrenix_Infrastructure_Help_GuideDocumentMapper());
    }
}
