/*
 * Builds filters for category documents. Name, description and sortorder filters are always plain
 * BSON predicates that are checked while reading each document. IsArchived filters first ask
 * Resolve for a usable index. If one exists they build an index plan; if not they fall back to a
 * scan with the matching predicate. Index lookup uses the property name "IsArchived", while scan
 * predicates use the stored field name "isarchived".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BLite.Bson;
using BLite.Core.Indexing;
using BLite.Core.Query;

namespace Lorrenix.Infrastructure.Persistence.Documents.Filters;

public static class CategoryDocumentFilter
{
    /// <summary>
    /// Text filters never consult indexes. Each one only wraps the predicate builder for the "name"
    /// or "description" field.
    /// </summary>
    public static BsonReaderPredicate NameEq(string v) =>
        BsonPredicateBuilder.Eq<string>("name", v);

    public static BsonReaderPredicate NameContains(string v) =>
        BsonPredicateBuilder.Contains("name", v);

    public static BsonReaderPredicate NameStartsWith(string v) =>
        BsonPredicateBuilder.StartsWith("name", v);

    public static BsonReaderPredicate NameEndsWith(string v) =>
        BsonPredicateBuilder.EndsWith("name", v);

    public static BsonReaderPredicate NameIsNull() =>
        BsonPredicateBuilder.IsNull("name");

    public static BsonReaderPredicate NameIsNotNull() =>
        BsonPredicateBuilder.IsNotNull("name");

    public static BsonReaderPredicate DescriptionEq(string v) =>
        BsonPredicateBuilder.Eq<string>("description", v);

    public static BsonReaderPredicate DescriptionContains(string v) =>
        BsonPredicateBuilder.Contains("description", v);

    public static BsonReaderPredicate DescriptionStartsWith(string v) =>
        BsonPredicateBuilder.StartsWith("description", v);

    public static BsonReaderPredicate DescriptionEndsWith(string v) =>
        BsonPredicateBuilder.EndsWith("description", v);

    public static BsonReaderPredicate DescriptionIsNull() =>
        BsonPredicateBuilder.IsNull("description");

    public static BsonReaderPredicate DescriptionIsNotNull() =>
        BsonPredicateBuilder.IsNotNull("description");

    /// <summary>
    /// Integer comparisons on "sortorder" are also scan-only predicates, with no index planning.
    /// </summary>
    public static BsonReaderPredicate SortOrderEq(int v) =>
        BsonPredicateBuilder.Eq<int>("sortorder", v);

    public static BsonReaderPredicate SortOrderGt(int v) =>
        BsonPredicateBuilder.Gt<int>("sortorder", v);

    public static BsonReaderPredicate SortOrderGte(int v) =>
        BsonPredicateBuilder.Gte<int>("sortorder", v);

    public static BsonReaderPredicate SortOrderLt(int v) =>
        BsonPredicateBuilder.Lt<int>("sortorder", v);

    public static BsonReaderPredicate SortOrderLte(int v) =>
        BsonPredicateBuilder.Lte<int>("sortorder", v);

    public static BsonReaderPredicate SortOrderBetween(int lo, int hi) =>
        BsonPredicateBuilder.Between<int>("sortorder", lo, hi);

    public static BsonReaderPredicate SortOrderIn(IEnumerable<int> vs) =>
        BsonPredicateBuilder.In<int>("sortorder", vs);

    /// <summary>
    /// An equality test on an index becomes an exact key lookup. Without an index it scans with an
    /// Eq predicate.
    /// </summary>
    public static IndexQueryPlan IsArchivedEq(bool v, IEnumerable<CollectionIndexInfo> indexes) =>
        Resolve(indexes, "IsArchived")?.Exact(IndexKey.Create<bool>(v))
            ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Eq<bool>("isarchived", v));

    /// <summary>
    /// The null-conditional chain short-circuits as a whole, so a null Resolve result skips both
    /// Range and And and reaches the Scan fallback. The range starts at v inclusive, so And adds a
    /// strict predicate to drop keys equal to v. For example, with v=false the range covers
    /// false..max, and the predicate removes the false entries.
    /// </summary>
    public static IndexQueryPlan IsArchivedGt(bool v, IEnumerable<CollectionIndexInfo> indexes) =>
        Resolve(indexes, "IsArchived")?.Range(IndexKey.Create<bool>(v), IndexKey.MaxKey)
            .And(BsonPredicateBuilder.Gt<bool>("isarchived", v))
            ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Gt<bool>("isarchived", v));

    /// <summary>
    /// An inclusive lower bound already matches Gte, so no extra predicate is needed.
    /// </summary>
    public static IndexQueryPlan IsArchivedGte(bool v, IEnumerable<CollectionIndexInfo> indexes) =>
        Resolve(indexes, "IsArchived")?.Range(IndexKey.Create<bool>(v), IndexKey.MaxKey)
            ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Gte<bool>("isarchived", v));

    /// <summary>
    /// Mirrors Gt: the range ends at v, and the Lt predicate removes entries equal to v.
    /// </summary>
    public static IndexQueryPlan IsArchivedLt(bool v, IEnumerable<CollectionIndexInfo> indexes) =>
        Resolve(indexes, "IsArchived")?.Range(IndexKey.MinKey, IndexKey.Create<bool>(v))
            .And(BsonPredicateBuilder.Lt<bool>("isarchived", v))
            ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Lt<bool>("isarchived", v));

    public static IndexQueryPlan IsArchivedLte(bool v, IEnumerable<CollectionIndexInfo> indexes) =>
        Resolve(indexes, "IsArchived")?.Range(IndexKey.MinKey, IndexKey.Create<bool>(v))
            ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Lte<bool>("isarchived", v));

    /// <summary>
    /// Uses lo and hi directly as range bounds, with no extra predicate.
    /// </summary>
    public static IndexQueryPlan IsArchivedBetween(bool lo, bool hi, IEnumerable<CollectionIndexInfo> indexes) =>
        Resolve(indexes, "IsArchived")?.Range(IndexKey.Create<bool>(lo), IndexKey.Create<bool>(hi))
            ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Between<bool>("isarchived", lo, hi));

    /// <summary>
    /// Each bool is turned into an index key lazily. The scan fallback passes the original sequence
    /// to the In predicate instead.
    /// </summary>
    public static IndexQueryPlan IsArchivedIn(IEnumerable<bool> vs, IEnumerable<CollectionIndexInfo> indexes) =>
        Resolve(indexes, "IsArchived")?.In(vs.Select(v => IndexKey.Create<bool>(v)))
            ?? IndexQueryPlan.Scan(BsonPredicateBuilder.In<bool>("isarchived", vs));
    /// <summary>
    /// With an index, the minimum is read from the first index entry. Otherwise a Min aggregation
    /// runs over "isarchived" during a scan.
    /// </summary>
    public static IndexMinMax IsArchivedMin(IReadOnlyList<CollectionIndexInfo> indexes) =>
        Resolve(indexes, "IsArchived")?.First()
            ?? IndexMinMax.Scan(BsonAggregator.Min("isarchived"));

    /// <summary>
    /// Same as the minimum, but it reads the last index entry or runs a Max aggregation.
    /// </summary>
    public static IndexMinMax IsArchivedMax(IReadOnlyList<CollectionIndexInfo> indexes) =>
        Resolve(indexes, "IsArchived")?.Last()
            ?? IndexMinMax.Scan(BsonAggregator.Max("isarchived"));

    /// <summary>
    /// Returns a plan builder for the first index that qualifies, or null so callers fall back to
    /// scanning.
    /// </summary>
    private static IndexPlanBuilder? Resolve(IEnumerable<CollectionIndexInfo> indexes, string propertyPath)
    {
        foreach (var info in indexes)
        {
            // Only single-property BTree indexes qualify, so a composite index is skipped even
            // when its first path matches. Paths are compared without regard to case.
            if (info.Type == IndexType.BTree
                && info.PropertyPaths.Length == 1
                && info.PropertyPaths[0].Equals(propertyPath, StringComparison.OrdinalIgnoreCase))
            {
                return new IndexPlanBuilder(info.Name);
            }
        }
        return null;
    }
}
