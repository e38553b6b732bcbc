// Stands in for the BLite library: the model builder used in OnModelCreating, and value converters.
using System.Linq.Expressions;
using BLite.Core.Indexing;

namespace BLite.Core.Metadata;

/// <summary>Converts a model value (e.g. a strongly typed id) to the stored form and back.</summary>
public abstract class ValueConverter<TModel, TProvider>
{
    public abstract TProvider ConvertToProvider(TModel model);
    public abstract TModel ConvertFromProvider(TProvider provider);
}

/// <summary>Collects per-entity configuration: conversions, indexes, retention and vector indexes.</summary>
public sealed class ModelBuilder
{
    private readonly Dictionary<Type, object> _entities = new();

    public EntityTypeBuilder<T> Entity<T>() where T : class
    {
        if (!_entities.TryGetValue(typeof(T), out var builder))
            _entities[typeof(T)] = builder = new EntityTypeBuilder<T>();
        return (EntityTypeBuilder<T>)builder;
    }
}

public sealed class EntityTypeBuilder<T> where T : class
{
    internal Dictionary<string, Type> Conversions { get; } = new();
    internal List<CollectionIndexInfo> Indexes { get; } = new();
    internal List<(string Field, TimeSpan MaxAge)> Retention { get; } = new();
    internal Dictionary<string, (Func<T, float[]?> Selector, int Dimensions, VectorMetric Metric)> VectorIndexes { get; } = new();

    public PropertyBuilder<T, TProp> Property<TProp>(Expression<Func<T, TProp>> selector) => new(this, PathOf(selector));

    /// <summary>Declares a B-tree index on one property (recorded; lookups scan the documents).</summary>
    public EntityTypeBuilder<T> HasIndex<TProp>(Expression<Func<T, TProp>> selector)
    {
        var path = PathOf(selector);
        Indexes.Add(new CollectionIndexInfo { Name = "idx_" + path.ToLowerInvariant(), Type = IndexType.BTree, PropertyPaths = [path] });
        return this;
    }

    /// <summary>Records how long documents are kept, counted from a date field (recorded, nothing is purged).</summary>
    public EntityTypeBuilder<T> HasRetentionPolicy(Action<RetentionPolicyBuilder<T>> configure)
    {
        configure(new RetentionPolicyBuilder<T>(this));
        return this;
    }

    /// <summary>Registers the vector that <c>VectorSearchAsync(name, ...)</c> compares.</summary>
    public EntityTypeBuilder<T> HasVectorIndex(Expression<Func<T, float[]>> selector, int dimensions, VectorMetric metric, string name)
    {
        VectorIndexes[name] = (selector.Compile(), dimensions, metric);
        return this;
    }

    internal static string PathOf(LambdaExpression selector)
    {
        var body = selector.Body is UnaryExpression { NodeType: ExpressionType.Convert } u ? u.Operand : selector.Body;
        return body is MemberExpression m ? m.Member.Name : body.ToString();
    }
}

public sealed class PropertyBuilder<T, TProp> where T : class
{
    private readonly EntityTypeBuilder<T> _entity;
    private readonly string _path;

    internal PropertyBuilder(EntityTypeBuilder<T> entity, string path)
    {
        _entity = entity;
        _path = path;
    }

    /// <summary>Records the converter; the generated mappers apply it themselves.</summary>
    public PropertyBuilder<T, TProp> HasConversion<TConverter>() where TConverter : new()
    {
        _entity.Conversions[_path] = typeof(TConverter);
        return this;
    }
}

public sealed class RetentionPolicyBuilder<T> where T : class
{
    private readonly EntityTypeBuilder<T> _entity;
    private string? _field;

    internal RetentionPolicyBuilder(EntityTypeBuilder<T> entity) => _entity = entity;

    public RetentionPolicyBuilder<T> OnField<TField>(Expression<Func<T, TField>> selector)
    {
        _field = EntityTypeBuilder<T>.PathOf(selector);
        return this;
    }

    public RetentionPolicyBuilder<T> MaxAge(TimeSpan maxAge)
    {
        _entity.Retention.Add((_field ?? throw new InvalidOperationException("OnField must come before MaxAge."), maxAge));
        return this;
    }
}
