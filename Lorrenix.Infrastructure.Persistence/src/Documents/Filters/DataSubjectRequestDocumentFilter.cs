using Lorrenix.Infrastructure.Persistence.Documents;
using BLite.Core.Indexing;
using BLite.Core.Query;
using BLite.Bson;

namespace Lorrenix.Infrastructure.Persistence.Documents.Filters;

/// <summary>
/// Pre-typed filter factory for <see cref="DataSubjectRequestDocument"/>.
/// Use from your service/repository to build index-aware queries without touching IDocumentCollection directly.
/// </summary>
public static class DataSubjectRequestDocumentFilter
{
    // ── CustomerId ────────────────────────────────────────────────────────

    /// <summary>Equal — <c>CustomerId == v</c></summary>
    public static IndexQueryPlan CustomerIdEq(
        string v,
        IEnumerable<CollectionIndexInfo> indexes)
        => Resolve(indexes, "CustomerId")?.Exact(IndexKey.Create<string>(v))
           ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Eq<string>("customerid", v));

    /// <summary>Greater — <c>CustomerId &gt; v</c></summary>
    public static IndexQueryPlan CustomerIdGt(
        string v,
        IEnumerable<CollectionIndexInfo> indexes)
        => Resolve(indexes, "CustomerId")?.Range(IndexKey.Create<string>(v), IndexKey.MaxKey).And(BsonPredicateBuilder.Gt<string>("customerid", v))
           ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Gt<string>("customerid", v));

    /// <summary>Greater or equal — <c>CustomerId &gt;= v</c></summary>
    public static IndexQueryPlan CustomerIdGte(
        string v,
        IEnumerable<CollectionIndexInfo> indexes)
        => Resolve(indexes, "CustomerId")?.Range(IndexKey.Create<string>(v), IndexKey.MaxKey)
           ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Gte<string>("customerid", v));

    /// <summary>Less — <c>CustomerId &lt; v</c></summary>
    public static IndexQueryPlan CustomerIdLt(
        string v,
        IEnumerable<CollectionIndexInfo> indexes)
        => Resolve(indexes, "CustomerId")?.Range(IndexKey.MinKey, IndexKey.Create<string>(v)).And(BsonPredicateBuilder.Lt<string>("customerid", v))
           ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Lt<string>("customerid", v));

    /// <summary>Less or equal — <c>CustomerId &lt;= v</c></summary>
    public static IndexQueryPlan CustomerIdLte(
        string v,
        IEnumerable<CollectionIndexInfo> indexes)
        => Resolve(indexes, "CustomerId")?.Range(IndexKey.MinKey, IndexKey.Create<string>(v))
           ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Lte<string>("customerid", v));

    /// <summary>Between — <c>CustomerId BETWEEN lo AND hi</c></summary>
    public static IndexQueryPlan CustomerIdBetween(
        string lo, string hi,
        IEnumerable<CollectionIndexInfo> indexes)
        => Resolve(indexes, "CustomerId")?.Range(IndexKey.Create<string>(lo), IndexKey.Create<string>(hi))
           ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Between<string>("customerid", lo, hi));

    /// <summary>In-set — <c>CustomerId IN (v1, v2, ...)</c></summary>
    public static IndexQueryPlan CustomerIdIn(
        IEnumerable<string> vs,
        IEnumerable<CollectionIndexInfo> indexes)
        => Resolve(indexes, "CustomerId")?.In(vs.Select(v => IndexKey.Create<string>(v)))
           ?? IndexQueryPlan.Scan(BsonPredicateBuilder.In<string>("customerid", vs));

    /// <summary>Contains — <c>CustomerId.Contains(v)</c> (always full scan)</summary>
    public static BsonReaderPredicate CustomerIdContains(string v)
        => BsonPredicateBuilder.Contains("customerid", v);

    /// <summary>StartsWith — <c>CustomerId.StartsWith(v)</c> (always full scan)</summary>
    public static BsonReaderPredicate CustomerIdStartsWith(string v)
        => BsonPredicateBuilder.StartsWith("customerid", v);

    /// <summary>EndsWith — <c>CustomerId.EndsWith(v)</c> (always full scan)</summary>
    public static BsonReaderPredicate CustomerIdEndsWith(string v)
        => BsonPredicateBuilder.EndsWith("customerid", v);

    /// <summary>Null check — <c>CustomerId == null</c></summary>
    public static BsonReaderPredicate CustomerIdIsNull()
        => BsonPredicateBuilder.IsNull("customerid");

    /// <summary>Not-null check — <c>CustomerId != null</c></summary>
    public static BsonReaderPredicate CustomerIdIsNotNull()
        => BsonPredicateBuilder.IsNotNull("customerid");

    // ── CustomerDisplayName ────────────────────────────────────────────────────────

    /// <summary>Equal — <c>CustomerDisplayName == v</c></summary>
    public static BsonReaderPredicate CustomerDisplayNameEq(string v)
        => BsonPredicateBuilder.Eq<string>("customerdisplayname", v);

    /// <summary>Contains — <c>CustomerDisplayName.Contains(v)</c> (always full scan)</summary>
    public static BsonReaderPredicate CustomerDisplayNameContains(string v)
        => BsonPredicateBuilder.Contains("customerdisplayname", v);

    /// <summary>StartsWith — <c>CustomerDisplayName.StartsWith(v)</c> (always full scan)</summary>
    public static BsonReaderPredicate CustomerDisplayNameStartsWith(string v)
        => BsonPredicateBuilder.StartsWith("customerdisplayname", v);

    /// <summary>EndsWith — <c>CustomerDisplayName.EndsWith(v)</c> (always full scan)</summary>
    public static BsonReaderPredicate CustomerDisplayNameEndsWith(string v)
        => BsonPredicateBuilder.EndsWith("customerdisplayname", v);

    /// <summary>Null check — <c>CustomerDisplayName == null</c></summary>
    public static BsonReaderPredicate CustomerDisplayNameIsNull()
        => BsonPredicateBuilder.IsNull("customerdisplayname");

    /// <summary>Not-null check — <c>CustomerDisplayName != null</c></summary>
    public static BsonReaderPredicate CustomerDisplayNameIsNotNull()
        => BsonPredicateBuilder.IsNotNull("customerdisplayname");

    // ── RequestType ────────────────────────────────────────────────────────

    /// <summary>Equal — <c>RequestType == v</c></summary>
    public static BsonReaderPredicate RequestTypeEq(string v)
        => BsonPredicateBuilder.Eq<string>("requesttype", v);

    /// <summary>Contains — <c>RequestType.Contains(v)</c> (always full scan)</summary>
    public static BsonReaderPredicate RequestTypeContains(string v)
        => BsonPredicateBuilder.Contains("requesttype", v);

    /// <summary>StartsWith — <c>RequestType.StartsWith(v)</c> (always full scan)</summary>
    public static BsonReaderPredicate RequestTypeStartsWith(string v)
        => BsonPredicateBuilder.StartsWith("requesttype", v);

    /// <summary>EndsWith — <c>RequestType.EndsWith(v)</c> (always full scan)</summary>
    public static BsonReaderPredicate RequestTypeEndsWith(string v)
        => BsonPredicateBuilder.EndsWith("requesttype", v);

    /// <summary>Null check — <c>RequestType == null</c></summary>
    public static BsonReaderPredicate RequestTypeIsNull()
        => BsonPredicateBuilder.IsNull("requesttype");

    /// <summary>Not-null check — <c>RequestType != null</c></summary>
    public static BsonReaderPredicate RequestTypeIsNotNull()
        => BsonPredicateBuilder.IsNotNull("requesttype");

    // ── ReceivedOn ────────────────────────────────────────────────────────

    /// <summary>Equal — <c>ReceivedOn == v</c></summary>
    public static BsonReaderPredicate ReceivedOnEq(DateTime v)
        => BsonPredicateBuilder.Eq<DateTime>("receivedon", v);

    /// <summary>Greater — <c>ReceivedOn &gt; v</c></summary>
    public static BsonReaderPredicate ReceivedOnGt(DateTime v)
        => BsonPredicateBuilder.Gt<DateTime>("receivedon", v);

    /// <summary>Greater or equal — <c>ReceivedOn &gt;= v</c></summary>
    public static BsonReaderPredicate ReceivedOnGte(DateTime v)
        => BsonPredicateBuilder.Gte<DateTime>("receivedon", v);

    /// <summary>Less — <c>ReceivedOn &lt; v</c></summary>
    public static BsonReaderPredicate ReceivedOnLt(DateTime v)
        => BsonPredicateBuilder.Lt<DateTime>("receivedon", v);

    /// <summary>Less or equal — <c>ReceivedOn &lt;= v</c></summary>
    public static BsonReaderPredicate ReceivedOnLte(DateTime v)
        => BsonPredicateBuilder.Lte<DateTime>("receivedon", v);

    /// <summary>Between — <c>ReceivedOn BETWEEN lo AND hi</c></summary>
    public static BsonReaderPredicate ReceivedOnBetween(DateTime lo, DateTime hi)
        => BsonPredicateBuilder.Between<DateTime>("receivedon", lo, hi);

    /// <summary>In-set — <c>ReceivedOn IN (v1, v2, ...)</c></summary>
    public static BsonReaderPredicate ReceivedOnIn(IEnumerable<DateTime> vs)
        => BsonPredicateBuilder.In<DateTime>("receivedon", vs);

    // ── ResponseDeadline ────────────────────────────────────────────────────

    /// <summary>Equal — <c>ResponseDeadline == v</c></summary>
    public static IndexQueryPlan ResponseDeadlineEq(
        DateTime v,
        IEnumerable<CollectionIndexInfo> indexes)
        => Resolve(indexes, "ResponseDeadline")?.Exact(IndexKey.Create<DateTime>(v))
           ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Eq<DateTime>("responsedeadline", v));

    /// <summary>Greater — <c>ResponseDeadline &gt; v</c></summary>
    public static IndexQueryPlan ResponseDeadlineGt(
        DateTime v,
        IEnumerable<CollectionIndexInfo> indexes)
        => Resolve(indexes, "ResponseDeadline")?.Range(IndexKey.Create<DateTime>(v), IndexKey.MaxKey).And(BsonPredicateBuilder.Gt<DateTime>("responsedeadline", v))
           ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Gt<DateTime>("responsedeadline", v));

    /// <summary>Greater or equal — <c>ResponseDeadline &gt;= v</c></summary>
    public static IndexQueryPlan ResponseDeadlineGte(
        DateTime v,
        IEnumerable<CollectionIndexInfo> indexes)
        => Resolve(indexes, "ResponseDeadline")?.Range(IndexKey.Create<DateTime>(v), IndexKey.MaxKey)
           ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Gte<DateTime>("responsedeadline", v));

    /// <summary>Less — <c>ResponseDeadline &lt; v</c></summary>
    public static IndexQueryPlan ResponseDeadlineLt(
        DateTime v,
        IEnumerable<CollectionIndexInfo> indexes)
        => Resolve(indexes, "ResponseDeadline")?.Range(IndexKey.MinKey, IndexKey.Create<DateTime>(v)).And(BsonPredicateBuilder.Lt<DateTime>("responsedeadline", v))
           ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Lt<DateTime>("responsedeadline", v));

    /// <summary>Less or equal — <c>ResponseDeadline &lt;= v</c></summary>
    public static IndexQueryPlan ResponseDeadlineLte(
        DateTime v,
        IEnumerable<CollectionIndexInfo> indexes)
        => Resolve(indexes, "ResponseDeadline")?.Range(IndexKey.MinKey, IndexKey.Create<DateTime>(v))
           ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Lte<DateTime>("responsedeadline", v));

    /// <summary>Between — <c>ResponseDeadline BETWEEN lo AND hi</c></summary>
    public static IndexQueryPlan ResponseDeadlineBetween(
        DateTime lo, DateTime hi,
        IEnumerable<CollectionIndexInfo> indexes)
        => Resolve(indexes, "ResponseDeadline")?.Range(IndexKey.Create<DateTime>(lo), IndexKey.Create<DateTime>(hi))
           ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Between<DateTime>("responsedeadline", lo, hi));

    /// <summary>In-set — <c>ResponseDeadline IN (v1, v2, ...)</c></summary>
    public static IndexQueryPlan ResponseDeadlineIn(
        IEnumerable<DateTime> vs,
        IEnumerable<CollectionIndexInfo> indexes)
        => Resolve(indexes, "ResponseDeadline")?.In(vs.Select(v => IndexKey.Create<DateTime>(v)))
           ?? IndexQueryPlan.Scan(BsonPredicateBuilder.In<DateTime>("responsedeadline", vs));

    /// <summary>Min aggregation — index-aware helper for <c>ResponseDeadline.Min()</c></summary>
    public static IndexMinMax ResponseDeadlineMin(IReadOnlyList<CollectionIndexInfo> indexes)
        => Resolve(indexes, "ResponseDeadline")?.First()
           ?? IndexMinMax.Scan(BsonAggregator.Min("responsedeadline"));

    /// <summary>Max aggregation — index-aware helper for <c>ResponseDeadline.Max()</c></summary>
    public static IndexMinMax ResponseDeadlineMax(IReadOnlyList<CollectionIndexInfo> indexes)
        => Resolve(indexes, "ResponseDeadline")?.Last()
           ?? IndexMinMax.Scan(BsonAggregator.Max("responsedeadline"));

    // ── Status ────────────────────────────────────────────────────────

    /// <summary>Equal — <c>Status == v</c></summary>
    public static IndexQueryPlan StatusEq(
        string v,
        IEnumerable<CollectionIndexInfo> indexes)
        => Resolve(indexes, "Status")?.Exact(IndexKey.Create<string>(v))
           ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Eq<string>("status", v));

    /// <summary>Greater — <c>Status &gt; v</c></summary>
    public static IndexQueryPlan StatusGt(
        string v,
        IEnumerable<CollectionIndexInfo> indexes)
        => Resolve(indexes, "Status")?.Range(IndexKey.Create<string>(v), IndexKey.MaxKey).And(BsonPredicateBuilder.Gt<string>("status", v))
           ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Gt<string>("status", v));

    /// <summary>Greater or equal — <c>Status &gt;= v</c></summary>
    public static IndexQueryPlan StatusGte(
        string v,
        IEnumerable<CollectionIndexInfo> indexes)
        => Resolve(indexes, "Status")?.Range(IndexKey.Create<string>(v), IndexKey.MaxKey)
           ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Gte<string>("status", v));

    /// <summary>Less — <c>Status &lt; v</c></summary>
    public static IndexQueryPlan StatusLt(
        string v,
        IEnumerable<CollectionIndexInfo> indexes)
        => Resolve(indexes, "Status")?.Range(IndexKey.MinKey, IndexKey.Create<string>(v)).And(BsonPredicateBuilder.Lt<string>("status", v))
           ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Lt<string>("status", v));

    /// <summary>Less or equal — <c>Status &lt;= v</c></summary>
    public static IndexQueryPlan StatusLte(
        string v,
        IEnumerable<CollectionIndexInfo> indexes)
        => Resolve(indexes, "Status")?.Range(IndexKey.MinKey, IndexKey.Create<string>(v))
           ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Lte<string>("status", v));

    /// <summary>Between — <c>Status BETWEEN lo AND hi</c></summary>
    public static IndexQueryPlan StatusBetween(
        string lo, string hi,
        IEnumerable<CollectionIndexInfo> indexes)
        => Resolve(indexes, "Status")?.Range(IndexKey.Create<string>(lo), IndexKey.Create<string>(hi))
           ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Between<string>("status", lo, hi));

    /// <summary>In-set — <c>Status IN (v1, v2, ...)</c></summary>
    public static IndexQueryPlan StatusIn(
        IEnumerable<string> vs,
        IEnumerable<CollectionIndexInfo> indexes)
        => Resolve(indexes, "Status")?.In(vs.Select(v => IndexKey.Create<string>(v)))
           ?? IndexQueryPlan.Scan(BsonPredicateBuilder.In<string>("status", vs));

    /// <summary>Contains — <c>Status.Contains(v)</c> (always full scan)</summary>
    public static BsonReaderPredicate StatusContains(string v)
        => BsonPredicateBuilder.Contains("status", v);

    /// <summary>StartsWith — <c>Status.StartsWith(v)</c> (always full scan)</summary>
    public static BsonReaderPredicate StatusStartsWith(string v)
        => BsonPredicateBuilder.StartsWith("status", v);

    /// <summary>EndsWith — <c>Status.EndsWith(v)</c> (always full scan)</summary>
    public static BsonReaderPredicate StatusEndsWith(string v)
        => BsonPredicateBuilder.EndsWith("status", v);

    /// <summary>Null check — <c>Status == null</c></summary>
    public static BsonReaderPredicate StatusIsNull()
        => BsonPredicateBuilder.IsNull("status");

    /// <summary>Not-null check — <c>Status != null</c></summary>
    public static BsonReaderPredicate StatusIsNotNull()
        => BsonPredicateBuilder.IsNotNull("status");

    // ── ReceivedVia ────────────────────────────────────────────────────────

    /// <summary>Equal — <c>ReceivedVia == v</c></summary>
    public static BsonReaderPredicate ReceivedViaEq(string v)
        => BsonPredicateBuilder.Eq<string>("receivedvia", v);

    /// <summary>Contains — <c>ReceivedVia.Contains(v)</c> (always full scan)</summary>
    public static BsonReaderPredicate ReceivedViaContains(string v)
        => BsonPredicateBuilder.Contains("receivedvia", v);

    /// <summary>StartsWith — <c>ReceivedVia.StartsWith(v)</c> (always full scan)</summary>
    public static BsonReaderPredicate ReceivedViaStartsWith(string v)
        => BsonPredicateBuilder.StartsWith("receivedvia", v);

    /// <summary>EndsWith — <c>ReceivedVia.EndsWith(v)</c> (always full scan)</summary>
    public static BsonReaderPredicate ReceivedViaEndsWith(string v)
        => BsonPredicateBuilder.EndsWith("receivedvia", v);

    /// <summary>Null check — <c>ReceivedVia == null</c></summary>
    public static BsonReaderPredicate ReceivedViaIsNull()
        => BsonPredicateBuilder.IsNull("receivedvia");

    /// <summary>Not-null check — <c>ReceivedVia != null</c></summary>
    public static BsonReaderPredicate ReceivedViaIsNotNull()
        => BsonPredicateBuilder.IsNotNull("receivedvia");

    // ── Notes ────────────────────────────────────────────────────────

    /// <summary>Equal — <c>Notes == v</c></summary>
    public static BsonReaderPredicate NotesEq(string v)
        => BsonPredicateBuilder.Eq<string>("notes", v);

    /// <summary>Contains — <c>Notes.Contains(v)</c> (always full scan)</summary>
    public static BsonReaderPredicate NotesContains(string v)
        => BsonPredicateBuilder.Contains("notes", v);

    /// <summary>StartsWith — <c>Notes.StartsWith(v)</c> (always full scan)</summary>
    public static BsonReaderPredicate NotesStartsWith(string v)
        => BsonPredicateBuilder.StartsWith("notes", v);

    /// <summary>EndsWith — <c>Notes.EndsWith(v)</c> (always full scan)</summary>
    public static BsonReaderPredicate NotesEndsWith(string v)
        => BsonPredicateBuilder.EndsWith("notes", v);

    /// <summary>Null check — <c>Notes == null</c></summary>
    public static BsonReaderPredicate NotesIsNull()
        => BsonPredicateBuilder.IsNull("notes");

    /// <summary>Not-null check — <c>Notes != null</c></summary>
    public static BsonReaderPredicate NotesIsNotNull()
        => BsonPredicateBuilder.IsNotNull("notes");

    // ── ClosedOn (nullable) ────────────────────────────────────────────

    /// <summary>Null check — <c>ClosedOn is null</c></summary>
    public static BsonReaderPredicate ClosedOnIsNull()
        => BsonPredicateBuilder.IsNull("closedon");

    /// <summary>Has value — <c>ClosedOn != null</c></summary>
    public static BsonReaderPredicate ClosedOnHasValue()
        => BsonPredicateBuilder.IsNotNull("closedon");

    /// <summary>Equal — <c>ClosedOn == v</c></summary>
    public static BsonReaderPredicate ClosedOnEq(DateTime v)
        => BsonPredicateBuilder.Eq<DateTime>("closedon", v);

    /// <summary>Greater — <c>ClosedOn &gt; v</c></summary>
    public static BsonReaderPredicate ClosedOnGt(DateTime v)
        => BsonPredicateBuilder.Gt<DateTime>("closedon", v);

    /// <summary>Greater or equal — <c>ClosedOn &gt;= v</c></summary>
    public static BsonReaderPredicate ClosedOnGte(DateTime v)
        => BsonPredicateBuilder.Gte<DateTime>("closedon", v);

    /// <summary>Less — <c>ClosedOn &lt; v</c></summary>
    public static BsonReaderPredicate ClosedOnLt(DateTime v)
        => BsonPredicateBuilder.Lt<DateTime>("closedon", v);

    /// <summary>Less or equal — <c>ClosedOn &lt;= v</c></summary>
    public static BsonReaderPredicate ClosedOnLte(DateTime v)
        => BsonPredicateBuilder.Lte<DateTime>("closedon", v);

    /// <summary>Between — <c>ClosedOn BETWEEN lo AND hi</c></summary>
    public static BsonReaderPredicate ClosedOnBetween(DateTime lo, DateTime hi)
        => BsonPredicateBuilder.Between<DateTime>("closedon", lo, hi);

    /// <summary>In-set — <c>ClosedOn IN (v1, v2, ...)</c></summary>
    public static BsonReaderPredicate ClosedOnIn(IEnumerable<DateTime> vs)
        => BsonPredicateBuilder.In<DateTime>("closedon", vs);

    // ── AssignedOperatorId (nullable) ────────────────────────────────────

    /// <summary>Null check — <c>AssignedOperatorId is null</c></summary>
    public static BsonReaderPredicate AssignedOperatorIdIsNull()
        => BsonPredicateBuilder.IsNull("assignedoperatorid");

    /// <summary>Has value — <c>AssignedOperatorId != null</c></summary>
    public static BsonReaderPredicate AssignedOperatorIdHasValue()
        => BsonPredicateBuilder.IsNotNull("assignedoperatorid");

    /// <summary>Equal — <c>AssignedOperatorId == v</c></summary>
    public static BsonReaderPredicate AssignedOperatorIdEq(Guid v)
        => BsonPredicateBuilder.Eq<Guid>("assignedoperatorid", v);

    /// <summary>Greater — <c>AssignedOperatorId &gt; v</c></summary>
    public static BsonReaderPredicate AssignedOperatorIdGt(Guid v)
        => BsonPredicateBuilder.Gt<Guid>("assignedoperatorid", v);

    /// <summary>Greater or equal — <c>AssignedOperatorId &gt;= v</c></summary>
    public static BsonReaderPredicate AssignedOperatorIdGte(Guid v)
        => BsonPredicateBuilder.Gte<Guid>("assignedoperatorid", v);

    /// <summary>Less — <c>AssignedOperatorId &lt; v</c></summary>
    public static BsonReaderPredicate AssignedOperatorIdLt(Guid v)
        => BsonPredicateBuilder.Lt<Guid>("assignedoperatorid", v);

    /// <summary>Less or equal — <c>AssignedOperatorId &lt;= v</c></summary>
    public static BsonReaderPredicate AssignedOperatorIdLte(Guid v)
        => BsonPredicateBuilder.Lte<Guid>("assignedoperatorid", v);

    /// <summary>Between — <c>AssignedOperatorId BETWEEN lo AND hi</c></summary>
    public static BsonReaderPredicate AssignedOperatorIdBetween(Guid lo, Guid hi)
        => BsonPredicateBuilder.Between<Guid>("assignedoperatorid", lo, hi);

    /// <summary>In-set — <c>AssignedOperatorId IN (v1, v2, ...)</c></summary>
    public static BsonReaderPredicate AssignedOperatorIdIn(IEnumerable<Guid> vs)
        => BsonPredicateBuilder.In<Guid>("assignedoperatorid", vs);

    // ── Index resolution helper ────────────────────────────────────────────

    private static IndexPlanBuilder? Resolve(
        IEnumerable<CollectionIndexInfo> indexes,
        string propertyPath)
    {
        // Returns the first index that qualifies, so if several single-field B-tree indexes cover
        // the same property, enumeration order of the collection decides which one every plan for
        // that property uses.
        foreach (var ix in indexes)
        {
            // Only a B-tree index over exactly one field can serve these plans, because Exact,
            // Range, In, First and Last all rely on ordered keys of that single property; a
            // compound index whose leading field matches is passed over and the caller falls back
            // to a scan.
            if (ix.Type == IndexType.BTree
                && ix.PropertyPaths.Length == 1
                && ix.PropertyPaths[0].Equals(propertyPath, StringComparison.OrdinalIgnoreCase))
            {
                // Only the index name is carried forward; the builder that receives it turns the
                // Exact, Range, In, First or Last call into a plan against that named index.
                return new IndexPlanBuilder(ix.Name);
            }
        }
        // A null result makes every caller's null-conditional chain yield null, which sends it to
        // the scan predicate on the right of the "??". An empty index list therefore always
        // produces a full scan, never an error.
        return null;
    }
}
