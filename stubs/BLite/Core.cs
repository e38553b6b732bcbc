// Stands in for the BLite library: the database context, sessions and the key-value store.
using BLite.Core.Collections;
using BLite.Core.Encryption;
using BLite.Core.Indexing;
using BLite.Core.KeyValue;
using BLite.Core.Metadata;
using BLite.Core.Storage;
using BLite.Core.Transactions;

namespace BLite.Core
{
    /// <summary>
    /// A database in one file. Derived contexts configure the model in <see cref="OnModelCreating"/>
    /// and create their collections in <see cref="InitializeCollections"/>; both run in the constructor.
    /// Contexts opened on the same path in one process share the same data. Dispose closes the file.
    /// </summary>
    public abstract class DocumentDbContext : IDisposable
    {
        protected bool _disposed;
        private readonly StorageEngine _engine;
        private readonly ModelBuilder _model = new();
        private readonly List<object> _collections = new();

        protected DocumentDbContext(string path) : this(path, null, null) { }

        protected DocumentDbContext(string path, PageFileConfig config) : this(path, null, config) { }

        protected DocumentDbContext(string path, CryptoOptions crypto, BLiteKvOptions? kvOptions, PageFileConfig? config)
            : this(path, crypto ?? throw new ArgumentNullException(nameof(crypto)), config) { }

        private DocumentDbContext(string path, CryptoOptions? crypto, PageFileConfig? config)
        {
            _engine = StorageEngine.Acquire(path, crypto, config);
            KvStore = new BLiteKvStore(_engine);
            try
            {
                OnModelCreating(_model);
                InitializeCollections();
            }
            catch
            {
                _engine.Release();
                throw;
            }
        }

        public BLiteKvStore KvStore { get; }

        protected virtual void OnModelCreating(ModelBuilder modelBuilder) { }

        protected virtual void InitializeCollections() { }

        protected DocumentCollection<TId, T> CreateCollection<TId, T>(DocumentMapperBase<TId, T> mapper) where T : class
        {
            var collection = new DocumentCollection<TId, T>(_engine, mapper, _model.Entity<T>(), null);
            _collections.Add(collection);
            return collection;
        }

        /// <summary>The collection created for this pair of types.</summary>
        public virtual IDocumentCollection<TId, T> Set<TId, T>() where T : class =>
            _collections.OfType<IDocumentCollection<TId, T>>().FirstOrDefault()
            ?? throw new InvalidOperationException($"No collection of {typeof(T).Name} keyed by {typeof(TId).Name}.");

        /// <summary>Opens a unit of work: writes through its collections are applied together on commit.</summary>
        public BLiteSession OpenSession()
        {
            ObjectDisposedException.ThrowIf(_disposed, this);
            return new BLiteSession(_engine);
        }

        public IDocumentCollection<TId, T> CreateSessionCollection<TId, T>(DocumentMapperBase<TId, T> mapper, BLiteSession session) where T : class =>
            new DocumentCollection<TId, T>(_engine, mapper, _model.Entity<T>(), session);

        public void Dispose()
        {
            if (_disposed) return;
            _disposed = true;
            _engine.Release();
        }
    }

    /// <summary>
    /// Holds writes until <see cref="CommitAsync"/>, which appends them to the file as one record.
    /// Reads through the session's collections see its own uncommitted writes.
    /// </summary>
    public sealed class BLiteSession : IDisposable
    {
        private readonly StorageEngine _engine;
        private readonly Dictionary<(string, IndexKey), StoreOp> _staged = new();

        internal BLiteSession(StorageEngine engine) => _engine = engine;

        internal void Stage(StoreOp op)
        {
            lock (_staged) _staged[(op.Name, op.Key)] = op;
        }

        internal bool TryGetStaged(string collection, IndexKey key, out byte[]? bytes)
        {
            lock (_staged)
            {
                var found = _staged.TryGetValue((collection, key), out var op);
                bytes = op.Data;
                return found;
            }
        }

        internal void Overlay(string collection, Dictionary<IndexKey, byte[]> documents)
        {
            lock (_staged)
                foreach (var op in _staged.Values.Where(o => o.Name == collection))
                {
                    if (op.Kind == OpKind.Put) documents[op.Key] = op.Data!;
                    else documents.Remove(op.Key);
                }
        }

        public ValueTask CommitAsync(CancellationToken ct = default)
        {
            ct.ThrowIfCancellationRequested();
            lock (_engine.Sync)
            lock (_staged)
            {
                _engine.Commit(_staged.Values.ToList());
                _staged.Clear();
            }
            return ValueTask.CompletedTask;
        }

        /// <summary>The session is the transaction: commit or roll back through the session.</summary>
        public ITransaction BeginTransaction() => new SessionTransaction();

        public void Rollback()
        {
            lock (_staged) _staged.Clear();
        }

        /// <summary>Drops uncommitted writes.</summary>
        public void Dispose() => Rollback();

        private sealed class SessionTransaction : ITransaction
        {
            public void Dispose() { }
        }
    }
}

namespace BLite.Core.Transactions
{
    public interface ITransaction : IDisposable;
}

namespace BLite.Core.KeyValue
{
    /// <summary>Options of the key-value store (none are needed by this stand-in).</summary>
    public sealed class BLiteKvOptions;

    /// <summary>Byte values by string key, kept in the same file as the documents.</summary>
    public sealed class BLiteKvStore
    {
        private readonly StorageEngine _engine;

        internal BLiteKvStore(StorageEngine engine) => _engine = engine;

        public byte[]? Get(string key) => _engine.KvGet(key);

        public void Set(string key, byte[] value) => _engine.Commit([new StoreOp(OpKind.KvSet, key, default, value.ToArray())]);

        public void Delete(string key) => _engine.Commit([new StoreOp(OpKind.KvDelete, key, default, null)]);
    }
}
