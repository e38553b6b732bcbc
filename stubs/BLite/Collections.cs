// Stands in for the BLite library: document collections and the base classes of the generated mappers.
using BLite.Bson;
using BLite.Core.Indexing;
using BLite.Core.Metadata;
using BLite.Core.Storage;

namespace BLite.Core.Collections;

/// <summary>Turns documents into BSON and back; the generated mappers derive from it.</summary>
public abstract class DocumentMapperBase<TId, T> where T : class
{
    public abstract string CollectionName { get; }
    public abstract int Serialize(T entity, BsonSpanWriter writer);
    public abstract T Deserialize(BsonSpanReader reader);
    public abstract TId GetId(T entity);
    public abstract void SetId(T entity, TId id);
    public virtual IndexKey ToIndexKey(TId id) => IndexKey.Create(id);
    public virtual TId FromIndexKey(IndexKey key) => key.As<TId>();
}

public abstract class GuidMapperBase<T> : DocumentMapperBase<Guid, T> where T : class;

public abstract class StringMapperBase<T> : DocumentMapperBase<string, T> where T : class;

public interface IDocumentCollection<TId, T> where T : class
{
    Task<T?> FindByIdAsync(TId id, CancellationToken ct = default);

    /// <summary>Adds the document; a default id (empty Guid or string) is replaced by a new one. Throws on a duplicate id.</summary>
    Task<TId> InsertAsync(T entity, CancellationToken ct = default);

    /// <summary>Replaces the document with the same id; false (and nothing written) when there is none.</summary>
    Task<bool> UpdateAsync(T entity, CancellationToken ct = default);

    /// <summary>Removes the document; false when there is none.</summary>
    Task<bool> DeleteAsync(TId id, CancellationToken ct = default);

    /// <summary>Every document, freshly read, for LINQ in memory.</summary>
    IQueryable<T> AsQueryable();

    /// <summary>The k documents whose vector (registered with HasVectorIndex under that name) is nearest by cosine, best first.</summary>
    IAsyncEnumerable<T> VectorSearchAsync(string indexName, float[] queryVector, int k, int efSearch = 100);
}

/// <summary>
/// A collection of one database file. Without a session every write is appended to the file at
/// once; with a session, writes wait for <see cref="BLiteSession.CommitAsync"/>.
/// </summary>
public sealed class DocumentCollection<TId, T> : IDocumentCollection<TId, T> where T : class
{
    private readonly StorageEngine _engine;
    private readonly DocumentMapperBase<TId, T> _mapper;
    private readonly EntityTypeBuilder<T> _model;
    private readonly BLiteSession? _session;

    internal DocumentCollection(StorageEngine engine, DocumentMapperBase<TId, T> mapper, EntityTypeBuilder<T> model, BLiteSession? session)
    {
        _engine = engine;
        _mapper = mapper;
        _model = model;
        _session = session;
    }

    public string Name => _mapper.CollectionName;

    public Task<T?> FindByIdAsync(TId id, CancellationToken ct = default)
    {
        ct.ThrowIfCancellationRequested();
        var bytes = Load(_mapper.ToIndexKey(id));
        return Task.FromResult(bytes is null ? null : Read(bytes));
    }

    public Task<TId> InsertAsync(T entity, CancellationToken ct = default)
    {
        ct.ThrowIfCancellationRequested();
        var id = _mapper.GetId(entity);
        if (id is null || EqualityComparer<TId>.Default.Equals(id, default!) || id is string { Length: 0 })
        {
            id = typeof(TId) == typeof(Guid) ? (TId)(object)Guid.NewGuid()
                : typeof(TId) == typeof(string) ? (TId)(object)Guid.NewGuid().ToString("N")
                : throw new ArgumentException($"A {typeof(T).Name} needs an id before it is inserted.", nameof(entity));
            _mapper.SetId(entity, id);
        }
        var key = _mapper.ToIndexKey(id);
        var bytes = Write(entity);
        lock (_engine.Sync)
        {
            if (Load(key) is not null)
                throw new InvalidOperationException($"A document with id '{key}' already exists in '{Name}'.");
            Stage(new StoreOp(OpKind.Put, Name, key, bytes));
        }
        return Task.FromResult(id);
    }

    public Task<bool> UpdateAsync(T entity, CancellationToken ct = default)
    {
        ct.ThrowIfCancellationRequested();
        var key = _mapper.ToIndexKey(_mapper.GetId(entity));
        var bytes = Write(entity);
        lock (_engine.Sync)
        {
            if (Load(key) is null) return Task.FromResult(false);
            Stage(new StoreOp(OpKind.Put, Name, key, bytes));
        }
        return Task.FromResult(true);
    }

    public Task<bool> DeleteAsync(TId id, CancellationToken ct = default)
    {
        ct.ThrowIfCancellationRequested();
        var key = _mapper.ToIndexKey(id);
        lock (_engine.Sync)
        {
            if (Load(key) is null) return Task.FromResult(false);
            Stage(new StoreOp(OpKind.Delete, Name, key, null));
        }
        return Task.FromResult(true);
    }

    public IQueryable<T> AsQueryable() => LoadAll().Select(Read).ToList().AsQueryable();

    public IAsyncEnumerable<T> VectorSearchAsync(string indexName, float[] queryVector, int k, int efSearch = 100)
    {
        if (!_model.VectorIndexes.TryGetValue(indexName, out var index))
            throw new InvalidOperationException($"No vector index '{indexName}' on '{Name}'.");
        var best = LoadAll().Select(Read)
            .Select(doc => (doc, score: Cosine(index.Selector(doc), queryVector)))
            .Where(x => x.score is not null)
            .OrderByDescending(x => x.score)
            .Take(k)
            .Select(x => x.doc)
            .ToList();
        return Yield(best);
    }

    private static double? Cosine(float[]? a, float[] b)
    {
        if (a is null || a.Length != b.Length) return null;
        double dot = 0, na = 0, nb = 0;
        for (var i = 0; i < a.Length; i++)
        {
            dot += a[i] * b[i];
            na += a[i] * a[i];
            nb += b[i] * b[i];
        }
        return na == 0 || nb == 0 ? null : dot / Math.Sqrt(na * nb);
    }

    private static async IAsyncEnumerable<T> Yield(List<T> items)
    {
        foreach (var item in items)
        {
            await Task.CompletedTask;
            yield return item;
        }
    }

    private T Read(byte[] bytes) => _mapper.Deserialize(new BsonSpanReader(bytes));

    private byte[] Write(T entity)
    {
        var writer = new BsonSpanWriter();
        _mapper.Serialize(entity, writer);
        return writer.ToArray();
    }

    private byte[]? Load(IndexKey key) =>
        _session is not null && _session.TryGetStaged(Name, key, out var staged) ? staged : _engine.Get(Name, key);

    private IEnumerable<byte[]> LoadAll()
    {
        var docs = _engine.Snapshot(Name);
        _session?.Overlay(Name, docs);
        return docs.Values;
    }

    private void Stage(StoreOp op)
    {
        if (_session is null) _engine.Commit([op]);
        else _session.Stage(op);
    }
}
