/*
 * Answers guide questions by embedding the query, running a nearest-neighbour vector search over
 * the stored section vectors and reporting each hit with a cosine score. A background task started
 * in the constructor rebuilds the store when the stored guide fingerprint differs from the shipped
 * guide's. IsReady turns true only when that task finishes without error. Both public methods
 * await the task first, so calls made during indexing wait instead of reading a half-built store,
 * and Dispose cancels and joins it.
 */
using ErrorOr;
using Lorrenix.Application.Embedding;
using Lorrenix.Application.Help;
using Microsoft.Extensions.Logging;

namespace Lorrenix.Infrastructure.Help;

/// <summary>
/// Searches the guide sections in help.blite by cosine between the question's vector and the
/// vectors stored with the sections. On start the guide shipped with the program is indexed into
/// help.blite when the file does not hold this version of it yet; IsReady turns true once done.
/// </summary>
public sealed class HelpSearchService : IHelpSearchService, IDisposable
{
    private const string GuideVersionKey = "guide-version";
    private readonly HelpDbContext _db;
    private readonly ITextEmbeddingService _embedding;
    private readonly ILogger<HelpSearchService> _logger;
    private readonly Task _initialization;
    private readonly CancellationTokenSource _stopping = new();
    private volatile bool _isReady;

    public HelpSearchService(HelpDbContext db, ITextEmbeddingService embedding, ILogger<HelpSearchService> logger)
    {
        _db = db;
        _embedding = embedding;
        _logger = logger;
        // Task.Run keeps the constructor from blocking on inference and database writes. The task
        // is kept so that callers and Dispose can wait on it.
        _initialization = Task.Run(InitializeAsync);
    }

    public bool IsReady => _isReady;

    public async ValueTask<ErrorOr<IReadOnlyList<HelpResultDto>>> SearchAsync(
        string query,
        int k = 5,
        CancellationToken cancellationToken = default)
    {
        // WaitAsync stops only this caller's wait on cancellation; indexing goes on.
        // InitializeAsync catches its own failures, so the task does not fault, and a failed index
        // shows up as _isReady being false.
        await _initialization.WaitAsync(cancellationToken);
        if (!_isReady)
            return Error.Failure("Help.NotReady", "Servizio guida non disponibile.");

        var vector = _embedding.GenerateEmbedding(query);
        var results = new List<HelpResultDto>();
        // k is the number of nearest sections asked from the index. The search yields only the
        // chunks, so the score shown is recomputed from both vectors.
        await foreach (var chunk in _db.HelpChunks.VectorSearchAsync(HelpDbContext.ChunkEmbeddingIndex, vector, k).WithCancellation(cancellationToken))
            results.Add(new HelpResultDto(chunk.Section, chunk.Title, chunk.Content, Cosine(vector, chunk.Embedding),
                chunk.SourceFile, chunk.Anchor));
        return results;
    }

    public async ValueTask<ErrorOr<GuideDocumentDto>> GetDocumentAsync(
        string path,
        CancellationToken cancellationToken = default)
    {
        await _initialization.WaitAsync(cancellationToken);
        // Does not check _isReady. After a failed or skipped index, it returns a document left by
        // an earlier run, or NotFound if the store lacks the path.
        var document = await _db.GuideDocuments.FindByIdAsync(path, cancellationToken);
        if (document is null)
            return Error.NotFound("Help.DocumentNotFound", $"Documento della guida non trovato: {path}.");
        return new GuideDocumentDto(document.Path, document.Title, document.Markdown);
    }

    private async Task InitializeAsync()
    {
        try
        {
            if (!_embedding.IsReady)
            {
                _logger.LogWarning("Guida non disponibile: modello di embedding assente.");
                return;
            }

            var documents = GuideSource.LoadDocuments();
            var version = GuideSource.Version(documents);
            var stored = _db.KvStore.Get(GuideVersionKey);
            // Example: a fingerprint from an older guide, or none on a new file, triggers a full
            // rebuild. An equal fingerprint skips straight to ready and keeps the stored sections.
            if (stored is null || System.Text.Encoding.UTF8.GetString(stored) != version)
            {
                // Everything is cleared before inserting, because section ids come from path and
                // heading and a changed guide could leave stale ones. ToList snapshots each
                // collection so deletes do not run during the query.
                foreach (var old in _db.HelpChunks.AsQueryable().ToList())
                    await _db.HelpChunks.DeleteAsync(old.Id);
                foreach (var old in _db.GuideDocuments.AsQueryable().ToList())
                    await _db.GuideDocuments.DeleteAsync(old.Path);

                foreach (var document in documents)
                {
                    // Cancellation is checked once per document, so Dispose waits at most for the
                    // current document's sections to be embedded and written.
                    _stopping.Token.ThrowIfCancellationRequested();
                    await _db.GuideDocuments.InsertAsync(document);
                    foreach (var chunk in GuideSource.SplitSections(document))
                    {
                        // The document title and section heading go before the body so both weigh
                        // in the vector. The question in SearchAsync is embedded alone.
                        chunk.Embedding = _embedding.GenerateEmbedding($"{chunk.Section}: {chunk.Title}\n{chunk.Content}");
                        await _db.HelpChunks.InsertAsync(chunk);
                    }
                }
                // The fingerprint is written last. A run stopped before this point leaves the old
                // key or none, so the next start rebuilds again.
                _db.KvStore.Set(GuideVersionKey, System.Text.Encoding.UTF8.GetBytes(version));
                _logger.LogInformation("Guida indicizzata: {Count} documenti.", documents.Count);
            }
            _isReady = true;
        }
        catch (OperationCanceledException) when (_stopping.IsCancellationRequested)
        {
        }
        catch (Exception ex)
        {
            // Any other failure leaves _isReady false. Searches then return Help.NotReady for the
            // life of this instance.
            _logger.LogError(ex, "Indicizzazione della guida non riuscita.");
        }
    }

    /// <summary>
    /// Stops the indexing and waits for it, so the embedding model and help.blite that it uses are
    /// not disposed under it (the container disposes this service before them).
    /// </summary>
    public void Dispose()
    {
        // Wait blocks until InitializeAsync returns. Since that task catches its own exceptions,
        // Wait does not throw here.
        _stopping.Cancel();
        _initialization.Wait();
        _stopping.Dispose();
    }

    private static float Cosine(float[] a, float[] b)
    {
        // Vectors of different lengths score 0 instead of throwing.
        if (a.Length != b.Length) return 0;
        double dot = 0, na = 0, nb = 0;
        for (var i = 0; i < a.Length; i++)
        {
            dot += a[i] * b[i];
            na += a[i] * a[i];
            nb += b[i] * b[i];
        }
        // A zero vector also scores 0, which avoids dividing by zero. Example: a=(1,0), b=(1,1)
        // give dot 1 and norms 1 and 2, so the result is 1/√2 ≈ 0.707.
        return na == 0 || nb == 0 ? 0 : (float)(dot / Math.Sqrt(na * nb));
    }
}
