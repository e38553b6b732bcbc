// Stands in for the BLite library: async LINQ terminators, document predicates and aggregates.
using BLite.Bson;

namespace BLite.Core.Query;

public static class BLiteQueryableExtensions
{
    public static Task<List<T>> ToListAsync<T>(this IQueryable<T> source, CancellationToken ct = default)
    {
        ct.ThrowIfCancellationRequested();
        return Task.FromResult(source.ToList());
    }

    public static Task<T?> FirstOrDefaultAsync<T>(this IQueryable<T> source, CancellationToken ct = default)
    {
        ct.ThrowIfCancellationRequested();
        return Task.FromResult(source.FirstOrDefault());
    }

    public static Task<bool> AnyAsync<T>(this IQueryable<T> source, CancellationToken ct = default)
    {
        ct.ThrowIfCancellationRequested();
        return Task.FromResult(source.Any());
    }
}

/// <summary>Predicates over a top-level field of a stored document (field names as stored, lowercase).</summary>
public static class BsonPredicateBuilder
{
    public static BsonReaderPredicate Eq<T>(string field, T value) =>
        r => Read(r, field, out var v) ? BsonValueComparer.Compare(v, value) == 0 : value is null;

    public static BsonReaderPredicate Gt<T>(string field, T value) => Cmp(field, value, c => c > 0);

    public static BsonReaderPredicate Gte<T>(string field, T value) => Cmp(field, value, c => c >= 0);

    public static BsonReaderPredicate Lt<T>(string field, T value) => Cmp(field, value, c => c < 0);

    public static BsonReaderPredicate Lte<T>(string field, T value) => Cmp(field, value, c => c <= 0);

    public static BsonReaderPredicate Between<T>(string field, T low, T high) =>
        r => Read(r, field, out var v) && v is not null
            && BsonValueComparer.Compare(v, low) >= 0 && BsonValueComparer.Compare(v, high) <= 0;

    public static BsonReaderPredicate In<T>(string field, IEnumerable<T> values)
    {
        var list = values.ToList();
        return r => Read(r, field, out var v) && list.Any(x => BsonValueComparer.Compare(v, x) == 0);
    }

    public static BsonReaderPredicate Contains(string field, string value) =>
        r => Read(r, field, out var v) && v is string s && s.Contains(value, StringComparison.Ordinal);

    public static BsonReaderPredicate StartsWith(string field, string value) =>
        r => Read(r, field, out var v) && v is string s && s.StartsWith(value, StringComparison.Ordinal);

    public static BsonReaderPredicate EndsWith(string field, string value) =>
        r => Read(r, field, out var v) && v is string s && s.EndsWith(value, StringComparison.Ordinal);

    public static BsonReaderPredicate IsNull(string field) => r => !Read(r, field, out var v) || v is null;

    public static BsonReaderPredicate IsNotNull(string field) => r => Read(r, field, out var v) && v is not null;

    private static BsonReaderPredicate Cmp<T>(string field, T value, Func<int, bool> test) =>
        r => Read(r, field, out var v) && v is not null && BsonValueComparer.Compare(v, value) is int c && test(c);

    private static bool Read(BsonSpanReader reader, string field, out object? value) =>
        reader.Fork().TryReadField(field, out value);
}

/// <summary>A Min or Max over one field, to be computed by scanning the documents.</summary>
public sealed class BsonAggregator
{
    private BsonAggregator(string field, bool isMin)
    {
        Field = field;
        IsMin = isMin;
    }

    public string Field { get; }
    public bool IsMin { get; }

    public static BsonAggregator Min(string field) => new(field, true);

    public static BsonAggregator Max(string field) => new(field, false);
}
