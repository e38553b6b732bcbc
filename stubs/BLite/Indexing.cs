// Stands in for the BLite library: index keys, index descriptions and the query plans the generated filters build.
using BLite.Bson;
using BLite.Core.Query;

namespace BLite.Core.Indexing;

/// <summary>An orderable key: a scalar value, or the bounds <see cref="MinKey"/> and <see cref="MaxKey"/>.</summary>
public readonly struct IndexKey : IEquatable<IndexKey>, IComparable<IndexKey>
{
    private readonly object? _value;
    private readonly sbyte _bound;

    private IndexKey(object? value, sbyte bound)
    {
        _value = value;
        _bound = bound;
    }

    public static IndexKey Create<T>(T value) => new(value, 0);

    public static IndexKey MinKey { get; } = new(null, -1);

    public static IndexKey MaxKey { get; } = new(null, 1);

    public T As<T>() => (T)_value!;

    internal object? Value => _value;

    public int CompareTo(IndexKey other)
    {
        if (_bound != other._bound) return _bound.CompareTo(other._bound);
        return BsonValueComparer.Compare(_value, other._value)
            ?? string.CompareOrdinal(_value?.GetType().FullName, other._value?.GetType().FullName);
    }

    public bool Equals(IndexKey other) => _bound == other._bound && Equals(_value, other._value);

    public override bool Equals(object? obj) => obj is IndexKey other && Equals(other);

    public override int GetHashCode() => HashCode.Combine(_bound, _value);

    public override string ToString() => _bound switch { -1 => "MinKey", 1 => "MaxKey", _ => _value?.ToString() ?? "null" };
}

public enum VectorMetric
{
    Cosine,
}

public enum IndexType
{
    BTree,
    Regular,
    Scalar,
}

/// <summary>Describes one secondary index of a collection.</summary>
public sealed class CollectionIndexInfo
{
    public string Name { get; init; } = "";
    public IndexType Type { get; init; }
    public string[] PropertyPaths { get; init; } = [];
}

/// <summary>Builds plans that read one named index.</summary>
public sealed class IndexPlanBuilder(string indexName)
{
    public string IndexName { get; } = indexName;

    public IndexQueryPlan Exact(IndexKey key) => new(IndexName, key, key, null, null);

    public IndexQueryPlan Range(IndexKey lo, IndexKey hi) => new(IndexName, lo, hi, null, null);

    public IndexQueryPlan In(IEnumerable<IndexKey> keys) => new(IndexName, null, null, keys.ToArray(), null);

    public IndexMinMax First() => new(IndexName, null, first: true);

    public IndexMinMax Last() => new(IndexName, null, first: false);
}

/// <summary>
/// How to find documents: an index range or key list (with an optional residual filter), or a
/// full scan with a filter. <see cref="Matches"/> evaluates the filter part on a document.
/// </summary>
public sealed class IndexQueryPlan
{
    internal IndexQueryPlan(string? indexName, IndexKey? lower, IndexKey? upper, IndexKey[]? keys, BsonReaderPredicate? filter)
    {
        IndexName = indexName;
        Lower = lower;
        Upper = upper;
        Keys = keys;
        Filter = filter;
    }

    public string? IndexName { get; }
    public IndexKey? Lower { get; }
    public IndexKey? Upper { get; }
    public IReadOnlyList<IndexKey>? Keys { get; }
    public BsonReaderPredicate? Filter { get; }

    public static IndexQueryPlan Scan(BsonReaderPredicate predicate) => new(null, null, null, null, predicate);

    public IndexQueryPlan And(BsonReaderPredicate residual)
    {
        var first = Filter;
        return new(IndexName, Lower, Upper, Keys?.ToArray(),
            first is null ? residual : r => first(r.Fork()) && residual(r.Fork()));
    }

    public bool Matches(BsonSpanReader document) => Filter is null || Filter(document.Fork());
}

/// <summary>The smallest or largest value of a field: read from an index end, or aggregated by a scan.</summary>
public sealed class IndexMinMax
{
    internal IndexMinMax(string? indexName, BsonAggregator? aggregator, bool first)
    {
        IndexName = indexName;
        Aggregator = aggregator;
        First = first;
    }

    public string? IndexName { get; }
    public BsonAggregator? Aggregator { get; }
    public bool First { get; }

    public static IndexMinMax Scan(BsonAggregator aggregator) => new(null, aggregator, aggregator.IsMin);
}
