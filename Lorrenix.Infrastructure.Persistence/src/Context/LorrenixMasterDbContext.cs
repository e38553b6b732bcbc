/*
 * Defines a document database context with one collection: company documents keyed by CompanyId,
 * whose key is stored through CompanyIdConverter. InitializeCollections builds that collection
 * with the company mapper, and Set hands it out by key and entity type. OpenTypedSession wraps a
 * storage session with its own collection bound to that session. Changes made through the session
 * are committed, rolled back or dropped through that wrapper.
 */
using BLite.Core;
using BLite.Core.Collections;
using BLite.Core.Encryption;
using BLite.Core.KeyValue;
using BLite.Core.Metadata;
using BLite.Core.Storage;
using Lorrenix.Infrastructure.Persistence.Context.LorrenixMasterDbContext_LorrenixMasterDbContext_Mappers;
using Lorrenix.Infrastructure.Persistence.Documents;

namespace Lorrenix.Infrastructure.Persistence.Context;

public class LorrenixMasterDbContext : DocumentDbContext
{
    public LorrenixMasterDbContext(string path) : base(path) { }
    public LorrenixMasterDbContext(string path, PageFileConfig config) : base(path, config) { }
    /// <summary>
    /// Opens encrypted storage. The key-value options are passed as null, and the page file config
    /// may be left out.
    /// </summary>
    public LorrenixMasterDbContext(string path, CryptoOptions crypto, PageFileConfig? config = null) : base(path, crypto, (BLiteKvOptions)null!, config) { }

    public DocumentCollection<Domain.Companies.CompanyId, CompanyDocument> Companies { get; set; } = null!;

    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        modelBuilder.Entity<CompanyDocument>()
            .Property((CompanyDocument x) => x.Id)
            .HasConversion<CompanyIdConverter>();
    }

    protected override void InitializeCollections()
    {
        Companies = (DocumentCollection<Domain.Companies.CompanyId, CompanyDocument>)(object)CreateCollection<Domain.Companies.CompanyId, CompanyDocument>(new Lorrenix_Infrastructure_Persistence_Documents_CompanyDocumentMapper());
    }

    /// <summary>
    /// Only the CompanyId and CompanyDocument pair resolves; every other type pair throws, and the
    /// message names both types.
    /// </summary>
    public override IDocumentCollection<TId, T> Set<TId, T>()
    {
        if (typeof(TId) == typeof(Domain.Companies.CompanyId) && typeof(T) == typeof(CompanyDocument))
            return (IDocumentCollection<TId, T>)(object)Companies;
        throw new InvalidOperationException($"No collection registered for entity type '{typeof(T).Name}' with key type '{typeof(TId).Name}'.");
    }

    /// <summary>
    /// Each session owns one storage session and a Companies collection bound to it, so edits made
    /// through that collection belong to this session until it commits or rolls back.
    /// </summary>
    public sealed class LorrenixMasterDbContextSession : IDisposable
    {
        private readonly BLiteSession _session;
        public IDocumentCollection<Domain.Companies.CompanyId, CompanyDocument> Companies { get; }

        internal LorrenixMasterDbContextSession(LorrenixMasterDbContext ctx)
        {
            _session = ctx.OpenSession();
            Companies = ctx.CreateSessionCollection<Domain.Companies.CompanyId, CompanyDocument>(new Lorrenix_Infrastructure_Persistence_Documents_CompanyDocumentMapper(), _session);
        }

        /// <summary>
        /// Blocks the calling thread until the asynchronous commit has finished; SaveChangesAsync
        /// below returns the same commit without waiting.
        /// </summary>
        public void SaveChanges() => _session.CommitAsync().GetAwaiter().GetResult();
        public ValueTask SaveChangesAsync(CancellationToken ct = default) => _session.CommitAsync(ct);
        public BLite.Core.Transactions.ITransaction BeginTransaction() => _session.BeginTransaction();
        public void Rollback() => _session.Rollback();
        public void Dispose() => _session.Dispose();
    }

    public LorrenixMasterDbContextSession OpenTypedSession()
    {
        // Refuses to open a session once the context's disposed flag is set, rather than opening a
        // session on a closed context.
        if (_disposed) throw new ObjectDisposedException(GetType().Name);
        return new LorrenixMasterDbContextSession(this);
    }
}
