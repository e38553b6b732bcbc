/*
 * Builds BLite query plans and reader predicates for the fields of audit entry documents. For the
 * fields that support indexing, each comparison method asks Resolve whether the caller's index
 * list has a regular index on exactly that one property. If it does, the method builds an index
 * plan from an exact key, a key range, a key set, or the first or last entry. If it does not, a
 * BSON reader predicate on the lowercase field name is wrapped in a scan plan. Text matches, null
 * checks and all operators on fields that never call Resolve return bare reader predicates. No
 * state is kept, so the index list is passed in and walked again on every call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BLite.Bson;
using BLite.Core.Indexing;
using BLite.Core.Query;
using Lorrenix.Infrastructure.Persistence.Documents;

namespace Lorrenix.Infrastructure.Persistence.Documents.Filters;

/// <summary>
/// Per-field filter methods for <see cref="AuditEntryDocument"/>.
/// </summary>
/// <remarks>
/// Generated code. Comparison methods return an <see cref="IndexQueryPlan"/> that uses a
/// single-field regular index when one covers the field and otherwise scans with a
/// <see cref="BsonReaderPredicate"/>. Text and null checks always return a <see cref="BsonReaderPredicate"/>.
/// </remarks>
public static class AuditEntryDocumentFilter
{
    // Comparisons: index plan when available, scan otherwise (generated)
    public static IndexQueryPlan OccurredAtEq(DateTime v, IEnumerable<CollectionIndexInfo> indexes)
        => Resolve(indexes, "OccurredAt")?.Exact(IndexKey.Create(v))
            ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Eq<DateTime>("occurredat", v));

    /// <summary>
    /// Gt uses the same range as Gte, from v up to MaxKey, and then chains a strict Gt predicate.
    /// That predicate drops entries equal to v, which the range still covers. When Resolve returns
    /// null, the null-conditional chain skips both Range and And, and the ?? picks the scan. For
    /// example, with an index and v = 10:00, keys 10:00 and 10:05 both fall in the range, but only
    /// 10:05 passes the predicate.
    /// </summary>
    public static IndexQueryPlan OccurredAtGt(DateTime v, IEnumerable<CollectionIndexInfo> indexes)
        => Resolve(indexes, "OccurredAt")?.Range(IndexKey.Create(v), IndexKey.MaxKey)
            .And(BsonPredicateBuilder.Gt<DateTime>("occurredat", v))
            ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Gt<DateTime>("occurredat", v));

    /// <summary>
    /// Gte needs no extra predicate because its range starts at v and already includes it. Without
    /// a matching index it scans with a Gte predicate.
    /// </summary>
    public static IndexQueryPlan OccurredAtGte(DateTime v, IEnumerable<CollectionIndexInfo> indexes)
        => Resolve(indexes, "OccurredAt")?.Range(IndexKey.Create(v), IndexKey.MaxKey)
            ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Gte<DateTime>("occurredat", v));

    /// <summary>
    /// Lt mirrors Gt. The range runs from MinKey up to and including v, and the chained Lt
    /// predicate removes entries equal to v.
    /// </summary>
    public static IndexQueryPlan OccurredAtLt(DateTime v, IEnumerable<CollectionIndexInfo> indexes)
        => Resolve(indexes, "OccurredAt")?.Range(IndexKey.MinKey, IndexKey.Create(v))
            .And(BsonPredicateBuilder.Lt<DateTime>("occurredat", v))
            ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Lt<DateTime>("occurredat", v));

    /// <summary>
    /// Lte keeps the MinKey-to-v range unchanged, because entries equal to v belong in the result.
    /// </summary>
    public static IndexQueryPlan OccurredAtLte(DateTime v, IEnumerable<CollectionIndexInfo> indexes)
        => Resolve(indexes, "OccurredAt")?.Range(IndexKey.MinKey, IndexKey.Create(v))
            ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Lte<DateTime>("occurredat", v));

    /// <summary>
    /// On the index path the bounds are inclusive at both ends, the same bounds Gte and Lte use.
    /// The scan path passes the same lo and hi to the Between predicate.
    /// </summary>
    public static IndexQueryPlan OccurredAtBetween(DateTime lo, DateTime hi, IEnumerable<CollectionIndexInfo> indexes)
        => Resolve(indexes, "OccurredAt")?.Range(IndexKey.Create(lo), IndexKey.Create(hi))
            ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Between<DateTime>("occurredat", lo, hi));

    /// <summary>
    /// Values become index keys through a lazy Select, so keys are produced from vs only when the
    /// plan enumerates them. The scan path hands vs to the In predicate unchanged.
    /// </summary>
    public static IndexQueryPlan OccurredAtIn(IEnumerable<DateTime> vs, IEnumerable<CollectionIndexInfo> indexes)
        => Resolve(indexes, "OccurredAt")?.In(vs.Select(v => IndexKey.Create(v)))
            ?? IndexQueryPlan.Scan(BsonPredicateBuilder.In<DateTime>("occurredat", vs));

    // Auto: corresponding Min/Max aggregation companions (generated)
    public static IndexMinMax OccurredAtMin(IReadOnlyList<CollectionIndexInfo> indexes)
        => Resolve(indexes, "OccurredAt")?.First() ?? IndexMinMax.Scan(BsonAggregator.Min("occurredat"));

    /// <summary>
    /// Min and Max take the first or last entry of the resolved index, which in key order is the
    /// smallest or largest stored value. Without a matching index, both fall back to a scan that
    /// aggregates the field.
    /// </summary>
    public static IndexMinMax OccurredAtMax(IReadOnlyList<CollectionIndexInfo> indexes)
        => Resolve(indexes, "OccurredAt")?.Last() ?? IndexMinMax.Scan(BsonAggregator.Max("occurredat"));

    // Comparisons: index plan when available, scan otherwise (generated)
    public static IndexQueryPlan ActionEq(string v, IEnumerable<CollectionIndexInfo> indexes)
        => Resolve(indexes, "Action")?.Exact(IndexKey.Create(v))
            ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Eq<string>("action", v));

    /// <summary>
    /// Action comparisons follow the OccurredAt pattern with string keys. Gt again narrows the
    /// inclusive range from v to MaxKey with a strict predicate.
    /// </summary>
    public static IndexQueryPlan ActionGt(string v, IEnumerable<CollectionIndexInfo> indexes)
        => Resolve(indexes, "Action")?.Range(IndexKey.Create(v), IndexKey.MaxKey)
            .And(BsonPredicateBuilder.Gt<string>("action", v))
            ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Gt<string>("action", v));

    /// <summary>
    /// The Gte range includes v itself, so no predicate is chained.
    /// </summary>
    public static IndexQueryPlan ActionGte(string v, IEnumerable<CollectionIndexInfo> indexes)
        => Resolve(indexes, "Action")?.Range(IndexKey.Create(v), IndexKey.MaxKey)
            ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Gte<string>("action", v));

    /// <summary>
    /// The Lt predicate removes the entry equal to v that the MinKey-to-v range keeps.
    /// </summary>
    public static IndexQueryPlan ActionLt(string v, IEnumerable<CollectionIndexInfo> indexes)
        => Resolve(indexes, "Action")?.Range(IndexKey.MinKey, IndexKey.Create(v))
            .And(BsonPredicateBuilder.Lt<string>("action", v))
            ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Lt<string>("action", v));

    /// <summary>
    /// The Lte range keeps v, so no predicate is chained.
    /// </summary>
    public static IndexQueryPlan ActionLte(string v, IEnumerable<CollectionIndexInfo> indexes)
        => Resolve(indexes, "Action")?.Range(IndexKey.MinKey, IndexKey.Create(v))
            ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Lte<string>("action", v));

    /// <summary>
    /// Both lo and hi are included on the index path, as with Gte and Lte.
    /// </summary>
    public static IndexQueryPlan ActionBetween(string lo, string hi, IEnumerable<CollectionIndexInfo> indexes)
        => Resolve(indexes, "Action")?.Range(IndexKey.Create(lo), IndexKey.Create(hi))
            ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Between<string>("action", lo, hi));

    /// <summary>
    /// ActionIn accepts nullable strings even though ActionEq takes a non-null string. A null entry
    /// in vs therefore reaches both IndexKey.Create and the In predicate.
    /// </summary>
    public static IndexQueryPlan ActionIn(IEnumerable<string?> vs, IEnumerable<CollectionIndexInfo> indexes)
        => Resolve(indexes, "Action")?.In(vs.Select(v => IndexKey.Create(v)))
            ?? IndexQueryPlan.Scan(BsonPredicateBuilder.In<string?>("action", vs));

    /// <summary>
    /// Substring, prefix and suffix matches never consult an index. They always return a predicate
    /// that is evaluated against each document it reads.
    /// </summary>
    public static BsonReaderPredicate ActionContains(string v) => BsonPredicateBuilder.Contains("action", v);
    public static BsonReaderPredicate ActionStartsWith(string v) => BsonPredicateBuilder.StartsWith("action", v);
    public static BsonReaderPredicate ActionEndsWith(string v) => BsonPredicateBuilder.EndsWith("action", v);
    /// <summary>
    /// Null checks on Action are plain predicates as well, even though comparisons on the same
    /// field can use an index.
    /// </summary>
    public static BsonReaderPredicate ActionIsNull() => BsonPredicateBuilder.IsNull("action");
    public static BsonReaderPredicate ActionIsNotNull() => BsonPredicateBuilder.IsNotNull("action");

    // Comparisons: index plan when available, scan otherwise (generated)
    public static IndexQueryPlan OperatorIdEq(Guid v, IEnumerable<CollectionIndexInfo> indexes)
        => Resolve(indexes, "OperatorId")?.Exact(IndexKey.Create(v))
            ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Eq<Guid>("operatorid", v));

    /// <summary>
    /// OperatorId comparisons use Guid keys, so index ranges follow the index's key order for Guid
    /// values. Gt narrows the inclusive range with a strict predicate, as for the other fields.
    /// </summary>
    public static IndexQueryPlan OperatorIdGt(Guid v, IEnumerable<CollectionIndexInfo> indexes)
        => Resolve(indexes, "OperatorId")?.Range(IndexKey.Create(v), IndexKey.MaxKey)
            .And(BsonPredicateBuilder.Gt<Guid>("operatorid", v))
            ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Gt<Guid>("operatorid", v));

    /// <summary>
    /// Gte uses the same range as Gt but chains no predicate, because v belongs in the result.
    /// </summary>
    public static IndexQueryPlan OperatorIdGte(Guid v, IEnumerable<CollectionIndexInfo> indexes)
        => Resolve(indexes, "OperatorId")?.Range(IndexKey.Create(v), IndexKey.MaxKey)
            ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Gte<Guid>("operatorid", v));

    /// <summary>
    /// The chained Lt predicate drops entries equal to v from the MinKey-to-v range.
    /// </summary>
    public static IndexQueryPlan OperatorIdLt(Guid v, IEnumerable<CollectionIndexInfo> indexes)
        => Resolve(indexes, "OperatorId")?.Range(IndexKey.MinKey, IndexKey.Create(v))
            .And(BsonPredicateBuilder.Lt<Guid>("operatorid", v))
            ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Lt<Guid>("operatorid", v));

    /// <summary>
    /// Lte returns the MinKey-to-v range as it is.
    /// </summary>
    public static IndexQueryPlan OperatorIdLte(Guid v, IEnumerable<CollectionIndexInfo> indexes)
        => Resolve(indexes, "OperatorId")?.Range(IndexKey.MinKey, IndexKey.Create(v))
            ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Lte<Guid>("operatorid", v));

    /// <summary>
    /// Both bounds are inclusive on the index path, and the scan path uses Between with the same
    /// values.
    /// </summary>
    public static IndexQueryPlan OperatorIdBetween(Guid lo, Guid hi, IEnumerable<CollectionIndexInfo> indexes)
        => Resolve(indexes, "OperatorId")?.Range(IndexKey.Create(lo), IndexKey.Create(hi))
            ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Between<Guid>("operatorid", lo, hi));

    /// <summary>
    /// Each Guid in vs becomes a key lazily on the index path; the scan path passes vs straight to
    /// the In predicate.
    /// </summary>
    public static IndexQueryPlan OperatorIdIn(IEnumerable<Guid> vs, IEnumerable<CollectionIndexInfo> indexes)
        => Resolve(indexes, "OperatorId")?.In(vs.Select(v => IndexKey.Create(v)))
            ?? IndexQueryPlan.Scan(BsonPredicateBuilder.In<Guid>("operatorid", vs));

    // Auto: corresponding Min/Max aggregation companions (generated)
    public static IndexMinMax OperatorIdMin(IReadOnlyList<CollectionIndexInfo> indexes)
        => Resolve(indexes, "OperatorId")?.First() ?? IndexMinMax.Scan(BsonAggregator.Min("operatorid"));

    /// <summary>
    /// Max reads the last entry of the resolved index, or aggregates over a scan when no regular
    /// single-field index on OperatorId is supplied.
    /// </summary>
    public static IndexMinMax OperatorIdMax(IReadOnlyList<CollectionIndexInfo> indexes)
        => Resolve(indexes, "OperatorId")?.Last() ?? IndexMinMax.Scan(BsonAggregator.Max("operatorid"));

    /// <summary>
    /// The null and has-value checks never use an index. They test whether the operatorid field
    /// holds a value in each document.
    /// </summary>
    public static BsonReaderPredicate OperatorIdIsNull() => BsonPredicateBuilder.IsNull("operatorid");
    public static BsonReaderPredicate OperatorIdHasValue() => BsonPredicateBuilder.IsNotNull("operatorid");

    /// <summary>
    /// OperatorName has no Resolve call, so even equality becomes a predicate scan whatever indexes
    /// exist. Eq also accepts null.
    /// </summary>
    public static BsonReaderPredicate OperatorNameEq(string? v) => BsonPredicateBuilder.Eq<string?>("operatorname", v);
    public static BsonReaderPredicate OperatorNameContains(string v) => BsonPredicateBuilder.Contains("operatorname", v);
    public static BsonReaderPredicate OperatorNameStartsWith(string v) => BsonPredicateBuilder.StartsWith("operatorname", v);
    public static BsonReaderPredicate OperatorNameEndsWith(string v) => BsonPredicateBuilder.EndsWith("operatorname", v);
    public static BsonReaderPredicate OperatorNameIsNull() => BsonPredicateBuilder.IsNull("operatorname");
    public static BsonReaderPredicate OperatorNameIsNotNull() => BsonPredicateBuilder.IsNotNull("operatorname");

    // Comparisons: index plan when available, scan otherwise (generated)
    public static IndexQueryPlan CustomerIdEq(string? v, IEnumerable<CollectionIndexInfo> indexes)
        => Resolve(indexes, "CustomerId")?.Exact(IndexKey.Create(v))
            ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Eq<string?>("customerid", v));

    /// <summary>
    /// CustomerIdEq accepts null and passes it unchanged to IndexKey.Create and to the Eq
    /// predicate. The range methods here take non-null strings. Gt narrows the range from v to
    /// MaxKey with a strict predicate.
    /// </summary>
    public static IndexQueryPlan CustomerIdGt(string v, IEnumerable<CollectionIndexInfo> indexes)
        => Resolve(indexes, "CustomerId")?.Range(IndexKey.Create(v), IndexKey.MaxKey)
            .And(BsonPredicateBuilder.Gt<string>("customerid", v))
            ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Gt<string>("customerid", v));

    /// <summary>
    /// The Gte range includes v, so no extra predicate is needed.
    /// </summary>
    public static IndexQueryPlan CustomerIdGte(string v, IEnumerable<CollectionIndexInfo> indexes)
        => Resolve(indexes, "CustomerId")?.Range(IndexKey.Create(v), IndexKey.MaxKey)
            ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Gte<string>("customerid", v));

    /// <summary>
    /// The chained Lt predicate removes the v entry that the MinKey-to-v range still contains.
    /// </summary>
    public static IndexQueryPlan CustomerIdLt(string v, IEnumerable<CollectionIndexInfo> indexes)
        => Resolve(indexes, "CustomerId")?.Range(IndexKey.MinKey, IndexKey.Create(v))
            .And(BsonPredicateBuilder.Lt<string>("customerid", v))
            ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Lt<string>("customerid", v));

    /// <summary>
    /// Lte keeps the MinKey-to-v range unchanged.
    /// </summary>
    public static IndexQueryPlan CustomerIdLte(string v, IEnumerable<CollectionIndexInfo> indexes)
        => Resolve(indexes, "CustomerId")?.Range(IndexKey.MinKey, IndexKey.Create(v))
            ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Lte<string>("customerid", v));

    /// <summary>
    /// Both bounds are inclusive on the index path, matching the Between predicate used when no
    /// index matches.
    /// </summary>
    public static IndexQueryPlan CustomerIdBetween(string lo, string hi, IEnumerable<CollectionIndexInfo> indexes)
        => Resolve(indexes, "CustomerId")?.Range(IndexKey.Create(lo), IndexKey.Create(hi))
            ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Between<string>("customerid", lo, hi));

    /// <summary>
    /// Nullable values are allowed in the set, and each one is turned into a key lazily when the
    /// index path is taken.
    /// </summary>
    public static IndexQueryPlan CustomerIdIn(IEnumerable<string?> vs, IEnumerable<CollectionIndexInfo> indexes)
        => Resolve(indexes, "CustomerId")?.In(vs.Select(v => IndexKey.Create(v)))
            ?? IndexQueryPlan.Scan(BsonPredicateBuilder.In<string?>("customerid", vs));

    /// <summary>
    /// Text operators on CustomerId always scan, even when an index covers the field for
    /// comparisons.
    /// </summary>
    public static BsonReaderPredicate CustomerIdContains(string v) => BsonPredicateBuilder.Contains("customerid", v);
    public static BsonReaderPredicate CustomerIdStartsWith(string v) => BsonPredicateBuilder.StartsWith("customerid", v);
    public static BsonReaderPredicate CustomerIdEndsWith(string v) => BsonPredicateBuilder.EndsWith("customerid", v);
    public static BsonReaderPredicate CustomerIdIsNull() => BsonPredicateBuilder.IsNull("customerid");
    public static BsonReaderPredicate CustomerIdIsNotNull() => BsonPredicateBuilder.IsNotNull("customerid");

    /// <summary>
    /// CustomerDisplayName never resolves an index, so each method returns a predicate that is
    /// tested per document.
    /// </summary>
    public static BsonReaderPredicate CustomerDisplayNameEq(string? v) => BsonPredicateBuilder.Eq<string?>("customerdisplayname", v);
    public static BsonReaderPredicate CustomerDisplayNameContains(string v) => BsonPredicateBuilder.Contains("customerdisplayname", v);
    public static BsonReaderPredicate CustomerDisplayNameStartsWith(string v) => BsonPredicateBuilder.StartsWith("customerdisplayname", v);
    public static BsonReaderPredicate CustomerDisplayNameEndsWith(string v) => BsonPredicateBuilder.EndsWith("customerdisplayname", v);
    public static BsonReaderPredicate CustomerDisplayNameIsNull() => BsonPredicateBuilder.IsNull("customerdisplayname");
    public static BsonReaderPredicate CustomerDisplayNameIsNotNull() => BsonPredicateBuilder.IsNotNull("customerdisplayname");

    /// <summary>
    /// RelatedEntityId offers the full comparison set but never calls Resolve. Every method here is
    /// a reader predicate, and Gt and Lt are strict on their own, with no range to narrow.
    /// </summary>
    public static BsonReaderPredicate RelatedEntityIdIsNull() => BsonPredicateBuilder.IsNull("relatedentityid");
    public static BsonReaderPredicate RelatedEntityIdHasValue() => BsonPredicateBuilder.IsNotNull("relatedentityid");
    public static BsonReaderPredicate RelatedEntityIdEq(Guid v) => BsonPredicateBuilder.Eq<Guid>("relatedentityid", v);
    public static BsonReaderPredicate RelatedEntityIdGt(Guid v) => BsonPredicateBuilder.Gt<Guid>("relatedentityid", v);
    public static BsonReaderPredicate RelatedEntityIdGte(Guid v) => BsonPredicateBuilder.Gte<Guid>("relatedentityid", v);
    public static BsonReaderPredicate RelatedEntityIdLt(Guid v) => BsonPredicateBuilder.Lt<Guid>("relatedentityid", v);
    public static BsonReaderPredicate RelatedEntityIdLte(Guid v) => BsonPredicateBuilder.Lte<Guid>("relatedentityid", v);
    public static BsonReaderPredicate RelatedEntityIdBetween(Guid lo, Guid hi) => BsonPredicateBuilder.Between<Guid>("relatedentityid", lo, hi);
    public static BsonReaderPredicate RelatedEntityIdIn(IEnumerable<Guid> vs) => BsonPredicateBuilder.In<Guid>("relatedentityid", vs);

    /// <summary>
    /// RelatedEntityType has equality, text and null operators only, all of them per-document
    /// predicates.
    /// </summary>
    public static BsonReaderPredicate RelatedEntityTypeEq(string? v) => BsonPredicateBuilder.Eq<string?>("relatedentitytype", v);
    public static BsonReaderPredicate RelatedEntityTypeContains(string v) => BsonPredicateBuilder.Contains("relatedentitytype", v);
    public static BsonReaderPredicate RelatedEntityTypeStartsWith(string v) => BsonPredicateBuilder.StartsWith("relatedentitytype", v);
    public static BsonReaderPredicate RelatedEntityTypeEndsWith(string v) => BsonPredicateBuilder.EndsWith("relatedentitytype", v);
    public static BsonReaderPredicate RelatedEntityTypeIsNull() => BsonPredicateBuilder.IsNull("relatedentitytype");
    public static BsonReaderPredicate RelatedEntityTypeIsNotNull() => BsonPredicateBuilder.IsNotNull("relatedentitytype");

    /// <summary>
    /// Notes operators read the notes field directly from each document. Equality accepts null.
    /// </summary>
    public static BsonReaderPredicate NotesEq(string? v) => BsonPredicateBuilder.Eq<string?>("notes", v);
    public static BsonReaderPredicate NotesContains(string v) => BsonPredicateBuilder.Contains("notes", v);
    public static BsonReaderPredicate NotesStartsWith(string v) => BsonPredicateBuilder.StartsWith("notes", v);
    public static BsonReaderPredicate NotesEndsWith(string v) => BsonPredicateBuilder.EndsWith("notes", v);
    public static BsonReaderPredicate NotesIsNull() => BsonPredicateBuilder.IsNull("notes");
    public static BsonReaderPredicate NotesIsNotNull() => BsonPredicateBuilder.IsNotNull("notes");

    /// <summary>
    /// Looks for an index that a plan can use for propertyPath. It returns a builder for the first
    /// regular index whose only property path equals propertyPath, ignoring case. It returns null
    /// otherwise, and that null is what sends every caller to its scan fallback.
    /// </summary>
    private static IndexPlanBuilder? Resolve(IEnumerable<CollectionIndexInfo> indexes, string propertyPath)
    {
        // The sequence is walked again on each call and the loop stops at the first match, so if
        // two indexes qualify, the one listed first is used. An empty sequence yields null.
        foreach (var idx in indexes)
        {
            // Compound indexes, which have more than one path, and indexes of any non-regular type
            // are skipped even if their first path is this field. A stored path of "occurredat"
            // still matches the "OccurredAt" that callers pass, because the comparison ignores
            // case.
            if (idx.Type == IndexType.Regular &&
                idx.PropertyPaths.Length == 1 &&
                idx.PropertyPaths[0].Equals(propertyPath, System.StringComparison.OrdinalIgnoreCase))
            {
                // The builder receives only the index name. The key values and the kind of plan
                // come from the caller's chained Exact, Range, In, First or Last call.
                return new IndexPlanBuilder(idx.Name);
            }
        }
        // Callers test this null with ?. and ??, so it replaces the whole chained index expression
        // with the scan plan or scan aggregate.
        return null;
    }
}
