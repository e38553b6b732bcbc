/*
 * Builds query pieces for consent record documents, one small method per field and operator. For
 * CustomerId and CollectedAt, the equality, range and set methods first call Resolve on the
 * caller's index list. If a matching BTree index exists they return an index-backed
 * IndexQueryPlan, otherwise a full scan over a BsonReaderPredicate. Every other field, and every
 * text or null test, yields only a BsonReaderPredicate that is checked against each document's
 * BSON. Nothing is cached, so every call walks the index list again.
 */
#pragma warning disable
using System;
using System.Collections.Generic;
using System.Linq;
using BLite.Bson;
using BLite.Core.Indexing;
using BLite.Core.Query;

namespace Lorrenix.Infrastructure.Persistence.Documents.Filters;

public static class ConsentRecordDocumentFilter
{
    /// <summary>
    /// Resolve compares "CustomerId" to index paths ignoring case, while the scan predicate names
    /// the stored BSON field in lower case, "customerid". Equality becomes a single exact key
    /// lookup when an index is found.
    /// </summary>
    public static IndexQueryPlan CustomerIdEq(string v, IEnumerable<CollectionIndexInfo> indexes) => Resolve(indexes, "CustomerId")?.Exact(IndexKey.Create(v)) ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Eq("customerid", v));
    /// <summary>
    /// The range runs from v itself up to MaxKey, the same range CustomerIdGte uses with no extra
    /// filter, so the bound includes v. The chained Gt predicate then drops entries equal to v. For
    /// example, v "C100" walks C100, C101 and so on, and the filter keeps C101 onward.
    /// </summary>
    public static IndexQueryPlan CustomerIdGt(string v, IEnumerable<CollectionIndexInfo> indexes) => Resolve(indexes, "CustomerId")?.Range(IndexKey.Create(v), IndexKey.MaxKey).And(BsonPredicateBuilder.Gt("customerid", v)) ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Gt("customerid", v));
    public static IndexQueryPlan CustomerIdGte(string v, IEnumerable<CollectionIndexInfo> indexes) => Resolve(indexes, "CustomerId")?.Range(IndexKey.Create(v), IndexKey.MaxKey) ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Gte("customerid", v));
    /// <summary>
    /// This mirrors CustomerIdGt: the range runs from MinKey up to and including v, and the Lt
    /// predicate removes entries equal to v.
    /// </summary>
    public static IndexQueryPlan CustomerIdLt(string v, IEnumerable<CollectionIndexInfo> indexes) => Resolve(indexes, "CustomerId")?.Range(IndexKey.MinKey, IndexKey.Create(v)).And(BsonPredicateBuilder.Lt("customerid", v)) ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Lt("customerid", v));
    public static IndexQueryPlan CustomerIdLte(string v, IEnumerable<CollectionIndexInfo> indexes) => Resolve(indexes, "CustomerId")?.Range(IndexKey.MinKey, IndexKey.Create(v)) ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Lte("customerid", v));
    /// <summary>
    /// The range takes both bounds as they are, with no extra filter, so lo and hi are both
    /// included, matching the Between predicate used on the scan path.
    /// </summary>
    public static IndexQueryPlan CustomerIdBetween(string lo, string hi, IEnumerable<CollectionIndexInfo> indexes) => Resolve(indexes, "CustomerId")?.Range(IndexKey.Create(lo), IndexKey.Create(hi)) ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Between("customerid", lo, hi));
    /// <summary>
    /// Each value becomes its own index key for the indexed path, while the scan path passes the
    /// raw values to the In predicate.
    /// </summary>
    public static IndexQueryPlan CustomerIdIn(IEnumerable<string> vs, IEnumerable<CollectionIndexInfo> indexes) => Resolve(indexes, "CustomerId")?.In(vs.Select(v => IndexKey.Create(v))) ?? IndexQueryPlan.Scan(BsonPredicateBuilder.In("customerid", vs));
    /// <summary>
    /// Substring, prefix, suffix and null tests never consult the index list, even when a
    /// CustomerId index exists. Callers get a plain predicate evaluated per document.
    /// </summary>
    public static BsonReaderPredicate CustomerIdContains(string v) => BsonPredicateBuilder.Contains("customerid", v);
    public static BsonReaderPredicate CustomerIdStartsWith(string v) => BsonPredicateBuilder.StartsWith("customerid", v);
    public static BsonReaderPredicate CustomerIdEndsWith(string v) => BsonPredicateBuilder.EndsWith("customerid", v);
    public static BsonReaderPredicate CustomerIdIsNull() => BsonPredicateBuilder.IsNull("customerid");
    public static BsonReaderPredicate CustomerIdIsNotNull() => BsonPredicateBuilder.IsNotNull("customerid");
    /// <summary>
    /// CollectedAt follows the CustomerId pattern exactly, with DateTime keys and the lower-case
    /// field name "collectedat" for scans.
    /// </summary>
    public static IndexQueryPlan CollectedAtEq(DateTime v, IEnumerable<CollectionIndexInfo> indexes) => Resolve(indexes, "CollectedAt")?.Exact(IndexKey.Create(v)) ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Eq("collectedat", v));
    /// <summary>
    /// As with CustomerIdGt, the range starting at v includes v, so the Gt predicate strips equal
    /// timestamps.
    /// </summary>
    public static IndexQueryPlan CollectedAtGt(DateTime v, IEnumerable<CollectionIndexInfo> indexes) => Resolve(indexes, "CollectedAt")?.Range(IndexKey.Create(v), IndexKey.MaxKey).And(BsonPredicateBuilder.Gt("collectedat", v)) ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Gt("collectedat", v));
    public static IndexQueryPlan CollectedAtGte(DateTime v, IEnumerable<CollectionIndexInfo> indexes) => Resolve(indexes, "CollectedAt")?.Range(IndexKey.Create(v), IndexKey.MaxKey) ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Gte("collectedat", v));
    /// <summary>
    /// The range ends at v inclusively, and the Lt predicate removes the entry equal to v.
    /// </summary>
    public static IndexQueryPlan CollectedAtLt(DateTime v, IEnumerable<CollectionIndexInfo> indexes) => Resolve(indexes, "CollectedAt")?.Range(IndexKey.MinKey, IndexKey.Create(v)).And(BsonPredicateBuilder.Lt("collectedat", v)) ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Lt("collectedat", v));
    public static IndexQueryPlan CollectedAtLte(DateTime v, IEnumerable<CollectionIndexInfo> indexes) => Resolve(indexes, "CollectedAt")?.Range(IndexKey.MinKey, IndexKey.Create(v)) ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Lte("collectedat", v));
    public static IndexQueryPlan CollectedAtBetween(DateTime lo, DateTime hi, IEnumerable<CollectionIndexInfo> indexes) => Resolve(indexes, "CollectedAt")?.Range(IndexKey.Create(lo), IndexKey.Create(hi)) ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Between("collectedat", lo, hi));
    public static IndexQueryPlan CollectedAtIn(IEnumerable<DateTime> vs, IEnumerable<CollectionIndexInfo> indexes) => Resolve(indexes, "CollectedAt")?.In(vs.Select(v => IndexKey.Create(v))) ?? IndexQueryPlan.Scan(BsonPredicateBuilder.In("collectedat", vs));
    /// <summary>
    /// With an index, the first key in order gives the minimum without reading documents. Without
    /// one, an aggregator scans "collectedat". This method and CollectedAtMax take an
    /// IReadOnlyList, which Resolve accepts as an IEnumerable.
    /// </summary>
    public static IndexMinMax CollectedAtMin(IReadOnlyList<CollectionIndexInfo> indexes) => Resolve(indexes, "CollectedAt")?.First() ?? IndexMinMax.Scan(BsonAggregator.Min("collectedat"));
    /// <summary>
    /// Takes the last index key as the maximum, or falls back to a scanning Max aggregator.
    /// </summary>
    public static IndexMinMax CollectedAtMax(IReadOnlyList<CollectionIndexInfo> indexes) => Resolve(indexes, "CollectedAt")?.Last() ?? IndexMinMax.Scan(BsonAggregator.Max("collectedat"));
    /// <summary>
    /// ContextType has no Resolve call and no ordering or set operators, so each of its methods is
    /// a per-document predicate only.
    /// </summary>
    public static BsonReaderPredicate ContextTypeEq(string v) => BsonPredicateBuilder.Eq("contexttype", v);
    public static BsonReaderPredicate ContextTypeContains(string v) => BsonPredicateBuilder.Contains("contexttype", v);
    public static BsonReaderPredicate ContextTypeStartsWith(string v) => BsonPredicateBuilder.StartsWith("contexttype", v);
    public static BsonReaderPredicate ContextTypeEndsWith(string v) => BsonPredicateBuilder.EndsWith("contexttype", v);
    public static BsonReaderPredicate ContextTypeIsNull() => BsonPredicateBuilder.IsNull("contexttype");
    public static BsonReaderPredicate ContextTypeIsNotNull() => BsonPredicateBuilder.IsNotNull("contexttype");
    /// <summary>
    /// ContextReference offers the same string operations as ContextType, again without any index
    /// path.
    /// </summary>
    public static BsonReaderPredicate ContextReferenceEq(string v) => BsonPredicateBuilder.Eq("contextreference", v);
    public static BsonReaderPredicate ContextReferenceContains(string v) => BsonPredicateBuilder.Contains("contextreference", v);
    public static BsonReaderPredicate ContextReferenceStartsWith(string v) => BsonPredicateBuilder.StartsWith("contextreference", v);
    public static BsonReaderPredicate ContextReferenceEndsWith(string v) => BsonPredicateBuilder.EndsWith("contextreference", v);
    public static BsonReaderPredicate ContextReferenceIsNull() => BsonPredicateBuilder.IsNull("contextreference");
    public static BsonReaderPredicate ContextReferenceIsNotNull() => BsonPredicateBuilder.IsNotNull("contextreference");
    /// <summary>
    /// For this Guid field, IsNull and HasValue are the only presence tests. HasValue maps to
    /// IsNotNull.
    /// </summary>
    public static BsonReaderPredicate CollectedByOperatorIdIsNull() => BsonPredicateBuilder.IsNull("collectedbyoperatorid");
    public static BsonReaderPredicate CollectedByOperatorIdHasValue() => BsonPredicateBuilder.IsNotNull("collectedbyoperatorid");
    /// <summary>
    /// The Guid comparisons are plain predicates, and how Guids order is left to
    /// BsonPredicateBuilder.
    /// </summary>
    public static BsonReaderPredicate CollectedByOperatorIdEq(Guid v) => BsonPredicateBuilder.Eq("collectedbyoperatorid", v);
    public static BsonReaderPredicate CollectedByOperatorIdGt(Guid v) => BsonPredicateBuilder.Gt("collectedbyoperatorid", v);
    public static BsonReaderPredicate CollectedByOperatorIdGte(Guid v) => BsonPredicateBuilder.Gte("collectedbyoperatorid", v);
    public static BsonReaderPredicate CollectedByOperatorIdLt(Guid v) => BsonPredicateBuilder.Lt("collectedbyoperatorid", v);
    public static BsonReaderPredicate CollectedByOperatorIdLte(Guid v) => BsonPredicateBuilder.Lte("collectedbyoperatorid", v);
    /// <summary>
    /// Between passes lo and hi straight through, so which bounds count is decided by
    /// BsonPredicateBuilder.
    /// </summary>
    public static BsonReaderPredicate CollectedByOperatorIdBetween(Guid lo, Guid hi) => BsonPredicateBuilder.Between("collectedbyoperatorid", lo, hi);
    public static BsonReaderPredicate CollectedByOperatorIdIn(IEnumerable<Guid> vs) => BsonPredicateBuilder.In("collectedbyoperatorid", vs);
    public static BsonReaderPredicate CollectedByOperatorNameEq(string v) => BsonPredicateBuilder.Eq("collectedbyoperatorname", v);
    public static BsonReaderPredicate CollectedByOperatorNameContains(string v) => BsonPredicateBuilder.Contains("collectedbyoperatorname", v);
    public static BsonReaderPredicate CollectedByOperatorNameStartsWith(string v) => BsonPredicateBuilder.StartsWith("collectedbyoperatorname", v);
    public static BsonReaderPredicate CollectedByOperatorNameEndsWith(string v) => BsonPredicateBuilder.EndsWith("collectedbyoperatorname", v);
    public static BsonReaderPredicate CollectedByOperatorNameIsNull() => BsonPredicateBuilder.IsNull("collectedbyoperatorname");
    public static BsonReaderPredicate CollectedByOperatorNameIsNotNull() => BsonPredicateBuilder.IsNotNull("collectedbyoperatorname");
    /// <summary>
    /// Notes has only string predicates and no index path.
    /// </summary>
    public static BsonReaderPredicate NotesEq(string v) => BsonPredicateBuilder.Eq("notes", v);
    public static BsonReaderPredicate NotesContains(string v) => BsonPredicateBuilder.Contains("notes", v);
    public static BsonReaderPredicate NotesStartsWith(string v) => BsonPredicateBuilder.StartsWith("notes", v);
    public static BsonReaderPredicate NotesEndsWith(string v) => BsonPredicateBuilder.EndsWith("notes", v);
    public static BsonReaderPredicate NotesIsNull() => BsonPredicateBuilder.IsNull("notes");
    public static BsonReaderPredicate NotesIsNotNull() => BsonPredicateBuilder.IsNotNull("notes");

    /// <summary>
    /// Walks the indexes in the given order and returns a builder for the first BTree index whose
    /// only property path equals propertyPath, ignoring case. A compound index, even one starting
    /// with the property, is skipped, and so is any non-BTree index. A null list throws as soon as
    /// foreach starts.
    /// </summary>
    private static IndexPlanBuilder? Resolve(IEnumerable<CollectionIndexInfo> indexes, string propertyPath)
    {
        foreach (var idx in indexes)
            if (idx.Type == IndexType.BTree && idx.PropertyPaths.Length == 1
                && idx.PropertyPaths[0].Equals(propertyPath, StringComparison.OrdinalIgnoreCase))
                return new IndexPlanBuilder(idx.Name);
        // An empty list or no match returns null, which makes every caller's ?? operator choose
        // the scan fallback.
        return null;
    }
}
