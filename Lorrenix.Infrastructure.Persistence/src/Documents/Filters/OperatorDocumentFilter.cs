/*
 * Builds query filters for operator documents in a BLite collection, with one factory method per
 * field and comparison. The string fields and MustChangePinOnNextLogin only yield BSON reader
 * predicates, which test each document as it is read. For IsAdmin and IsArchived, the caller
 * passes the collection's index descriptions. Resolve looks among them for a single-field B-tree
 * index on that property. If one is found, the method returns an index plan; otherwise it returns
 * a scan plan built from the matching predicate. Index lookup matches the property name
 * case-insensitively, while predicates and aggregates name the lowercase BSON field, so both
 * spellings must stay in step with the stored documents.
 */
using BLite.Core.Indexing;
using BLite.Core.Query;

namespace Lorrenix.Infrastructure.Persistence.Documents.Filters;

public static class OperatorDocumentFilter
{
    // ─── Name ───────────────────────────────────────────────────────

    public static BLite.Bson.BsonReaderPredicate NameEq(string v) => BsonPredicateBuilder.Eq<string>("name", v);
    /// <summary>
    /// The partial-match helpers take no index list, like NameEq, so the caller always gets a
    /// predicate that is evaluated during a scan of the "name" field.
    /// </summary>
    public static BLite.Bson.BsonReaderPredicate NameContains(string v) => BsonPredicateBuilder.Contains("name", v);
    public static BLite.Bson.BsonReaderPredicate NameStartsWith(string v) => BsonPredicateBuilder.StartsWith("name", v);
    public static BLite.Bson.BsonReaderPredicate NameEndsWith(string v) => BsonPredicateBuilder.EndsWith("name", v);
    public static BLite.Bson.BsonReaderPredicate NameIsNull() => BsonPredicateBuilder.IsNull("name");
    public static BLite.Bson.BsonReaderPredicate NameIsNotNull() => BsonPredicateBuilder.IsNotNull("name");

    // ─── IsAdmin ─────────────────────────────────────────────────────

    public static IndexQueryPlan IsAdminEq(bool v, IEnumerable<CollectionIndexInfo> indexes) =>
        Resolve(indexes, "IsAdmin")?.Exact(IndexKey.Create(v)) ??
        IndexQueryPlan.Scan(BsonPredicateBuilder.Eq<bool>("isadmin", v));

    /// <summary>
    /// Gte uses this same range with no extra filter, which shows that the range includes v itself.
    /// The And with a Gt predicate therefore drops documents equal to v. With v = false, a document
    /// whose isadmin is false falls inside the range but fails the Gt test.
    /// </summary>
    public static IndexQueryPlan IsAdminGt(bool v, IEnumerable<CollectionIndexInfo> indexes) =>
        Resolve(indexes, "IsAdmin")?.Range(IndexKey.Create(v), IndexKey.MaxKey).And(BsonPredicateBuilder.Gt<bool>("isadmin", v)) ??
        IndexQueryPlan.Scan(BsonPredicateBuilder.Gt<bool>("isadmin", v));

    /// <summary>
    /// No residual predicate is needed here, because the inclusive lower bound already gives
    /// greater-or-equal.
    /// </summary>
    public static IndexQueryPlan IsAdminGte(bool v, IEnumerable<CollectionIndexInfo> indexes) =>
        Resolve(indexes, "IsAdmin")?.Range(IndexKey.Create(v), IndexKey.MaxKey) ??
        IndexQueryPlan.Scan(BsonPredicateBuilder.Gte<bool>("isadmin", v));

    /// <summary>
    /// This mirrors Gt from the low end: the range runs from MinKey up to and including v, and the
    /// And with Lt removes the entries equal to v.
    /// </summary>
    public static IndexQueryPlan IsAdminLt(bool v, IEnumerable<CollectionIndexInfo> indexes) =>
        Resolve(indexes, "IsAdmin")?.Range(IndexKey.MinKey, IndexKey.Create(v)).And(BsonPredicateBuilder.Lt<bool>("isadmin", v)) ??
        IndexQueryPlan.Scan(BsonPredicateBuilder.Lt<bool>("isadmin", v));

    /// <summary>
    /// The inclusive upper bound already gives less-or-equal, so the plan is the range alone.
    /// </summary>
    public static IndexQueryPlan IsAdminLte(bool v, IEnumerable<CollectionIndexInfo> indexes) =>
        Resolve(indexes, "IsAdmin")?.Range(IndexKey.MinKey, IndexKey.Create(v)) ??
        IndexQueryPlan.Scan(BsonPredicateBuilder.Lte<bool>("isadmin", v));

    /// <summary>
    /// Both bounds go straight into the range with no residual predicate, so the index path treats
    /// lo and hi as inclusive, like Between on the scan path.
    /// </summary>
    public static IndexQueryPlan IsAdminBetween(bool lo, bool hi, IEnumerable<CollectionIndexInfo> indexes) =>
        Resolve(indexes, "IsAdmin")?.Range(IndexKey.Create(lo), IndexKey.Create(hi)) ??
        IndexQueryPlan.Scan(BsonPredicateBuilder.Between<bool>("isadmin", lo, hi));

    /// <summary>
    /// On the index path, each value in vs becomes a key through a lazy Select. On the scan path,
    /// vs is handed over unchanged.
    /// </summary>
    public static IndexQueryPlan IsAdminIn(IEnumerable<bool> vs, IEnumerable<CollectionIndexInfo> indexes) =>
        Resolve(indexes, "IsAdmin")?.In(vs.Select(v => IndexKey.Create(v))) ??
        IndexQueryPlan.Scan(BsonPredicateBuilder.In<bool>("isadmin", vs));

    /// <summary>
    /// Unlike the query methods, Min and Max take an IReadOnlyList. When an index is found, the
    /// first entry in index order supplies the minimum; otherwise a Min aggregate over isadmin is
    /// computed by scanning.
    /// </summary>
    public static IndexMinMax IsAdminMin(IReadOnlyList<CollectionIndexInfo> indexes) =>
        Resolve(indexes, "IsAdmin")?.First() ?? IndexMinMax.Scan(BsonAggregator.Min("isadmin"));

    /// <summary>
    /// With an index, the last entry in index order gives the maximum; without one, a Max aggregate
    /// scans the field.
    /// </summary>
    public static IndexMinMax IsAdminMax(IReadOnlyList<CollectionIndexInfo> indexes) =>
        Resolve(indexes, "IsAdmin")?.Last() ?? IndexMinMax.Scan(BsonAggregator.Max("isadmin"));

    // ─── PinHash ─────────────────────────────────────────────────────

    public static BLite.Bson.BsonReaderPredicate PinHashEq(string v) => BsonPredicateBuilder.Eq<string>("pinhash", v);
    /// <summary>
    /// PinHash follows the Name pattern against the "pinhash" field. None of these take an index
    /// list, so every call scans.
    /// </summary>
    public static BLite.Bson.BsonReaderPredicate PinHashContains(string v) => BsonPredicateBuilder.Contains("pinhash", v);
    public static BLite.Bson.BsonReaderPredicate PinHashStartsWith(string v) => BsonPredicateBuilder.StartsWith("pinhash", v);
    public static BLite.Bson.BsonReaderPredicate PinHashEndsWith(string v) => BsonPredicateBuilder.EndsWith("pinhash", v);
    public static BLite.Bson.BsonReaderPredicate PinHashIsNull() => BsonPredicateBuilder.IsNull("pinhash");
    public static BLite.Bson.BsonReaderPredicate PinHashIsNotNull() => BsonPredicateBuilder.IsNotNull("pinhash");

    // ─── PinSalt ─────────────────────────────────────────────────────

    public static BLite.Bson.BsonReaderPredicate PinSaltEq(string v) => BsonPredicateBuilder.Eq<string>("pinsalt", v);
    /// <summary>
    /// PinSalt has the same predicate set, applied to the "pinsalt" field.
    /// </summary>
    public static BLite.Bson.BsonReaderPredicate PinSaltContains(string v) => BsonPredicateBuilder.Contains("pinsalt", v);
    public static BLite.Bson.BsonReaderPredicate PinSaltStartsWith(string v) => BsonPredicateBuilder.StartsWith("pinsalt", v);
    public static BLite.Bson.BsonReaderPredicate PinSaltEndsWith(string v) => BsonPredicateBuilder.EndsWith("pinsalt", v);
    public static BLite.Bson.BsonReaderPredicate PinSaltIsNull() => BsonPredicateBuilder.IsNull("pinsalt");
    public static BLite.Bson.BsonReaderPredicate PinSaltIsNotNull() => BsonPredicateBuilder.IsNotNull("pinsalt");

    // ─── MustChangePinOnNextLogin ─────────────────────────────────────

    public static BLite.Bson.BsonReaderPredicate MustChangePinOnNextLoginEq(bool v) => BsonPredicateBuilder.Eq<bool>("mustchangepinonnextlogin", v);
    /// <summary>
    /// This field offers ordered comparisons but no index path. Even Gt, Between and In are
    /// therefore predicates checked during a scan.
    /// </summary>
    public static BLite.Bson.BsonReaderPredicate MustChangePinOnNextLoginGt(bool v) => BsonPredicateBuilder.Gt<bool>("mustchangepinonnextlogin", v);
    public static BLite.Bson.BsonReaderPredicate MustChangePinOnNextLoginGte(bool v) => BsonPredicateBuilder.Gte<bool>("mustchangepinonnextlogin", v);
    public static BLite.Bson.BsonReaderPredicate MustChangePinOnNextLoginLt(bool v) => BsonPredicateBuilder.Lt<bool>("mustchangepinonnextlogin", v);
    public static BLite.Bson.BsonReaderPredicate MustChangePinOnNextLoginLte(bool v) => BsonPredicateBuilder.Lte<bool>("mustchangepinonnextlogin", v);
    public static BLite.Bson.BsonReaderPredicate MustChangePinOnNextLoginBetween(bool lo, bool hi) => BsonPredicateBuilder.Between<bool>("mustchangepinonnextlogin", lo, hi);
    public static BLite.Bson.BsonReaderPredicate MustChangePinOnNextLoginIn(IEnumerable<bool> vs) => BsonPredicateBuilder.In<bool>("mustchangepinonnextlogin", vs);

    // ─── IsArchived ──────────────────────────────────────────────────

    public static IndexQueryPlan IsArchivedEq(bool v, IEnumerable<CollectionIndexInfo> indexes) =>
        Resolve(indexes, "IsArchived")?.Exact(IndexKey.Create(v)) ??
        IndexQueryPlan.Scan(BsonPredicateBuilder.Eq<bool>("isarchived", v));

    /// <summary>
    /// IsArchived repeats the IsAdmin plans with "IsArchived" for index lookup and "isarchived" for
    /// predicates. Each method calls Resolve again, so the index list is walked once per filter
    /// built.
    /// </summary>
    public static IndexQueryPlan IsArchivedGt(bool v, IEnumerable<CollectionIndexInfo> indexes) =>
        Resolve(indexes, "IsArchived")?.Range(IndexKey.Create(v), IndexKey.MaxKey).And(BsonPredicateBuilder.Gt<bool>("isarchived", v)) ??
        IndexQueryPlan.Scan(BsonPredicateBuilder.Gt<bool>("isarchived", v));

    public static IndexQueryPlan IsArchivedGte(bool v, IEnumerable<CollectionIndexInfo> indexes) =>
        Resolve(indexes, "IsArchived")?.Range(IndexKey.Create(v), IndexKey.MaxKey) ??
        IndexQueryPlan.Scan(BsonPredicateBuilder.Gte<bool>("isarchived", v));

    public static IndexQueryPlan IsArchivedLt(bool v, IEnumerable<CollectionIndexInfo> indexes) =>
        Resolve(indexes, "IsArchived")?.Range(IndexKey.MinKey, IndexKey.Create(v)).And(BsonPredicateBuilder.Lt<bool>("isarchived", v)) ??
        IndexQueryPlan.Scan(BsonPredicateBuilder.Lt<bool>("isarchived", v));

    public static IndexQueryPlan IsArchivedLte(bool v, IEnumerable<CollectionIndexInfo> indexes) =>
        Resolve(indexes, "IsArchived")?.Range(IndexKey.MinKey, IndexKey.Create(v)) ??
        IndexQueryPlan.Scan(BsonPredicateBuilder.Lte<bool>("isarchived", v));

    public static IndexQueryPlan IsArchivedBetween(bool lo, bool hi, IEnumerable<CollectionIndexInfo> indexes) =>
        Resolve(indexes, "IsArchived")?.Range(IndexKey.Create(lo), IndexKey.Create(hi)) ??
        IndexQueryPlan.Scan(BsonPredicateBuilder.Between<bool>("isarchived", lo, hi));

    public static IndexQueryPlan IsArchivedIn(IEnumerable<bool> vs, IEnumerable<CollectionIndexInfo> indexes) =>
        Resolve(indexes, "IsArchived")?.In(vs.Select(v => IndexKey.Create(v))) ??
        IndexQueryPlan.Scan(BsonPredicateBuilder.In<bool>("isarchived", vs));

    /// <summary>
    /// This has the same fallback as IsAdminMin, reading the first index entry or scanning with a
    /// Min aggregate.
    /// </summary>
    public static IndexMinMax IsArchivedMin(IReadOnlyList<CollectionIndexInfo> indexes) =>
        Resolve(indexes, "IsArchived")?.First() ?? IndexMinMax.Scan(BsonAggregator.Min("isarchived"));

    public static IndexMinMax IsArchivedMax(IReadOnlyList<CollectionIndexInfo> indexes) =>
        Resolve(indexes, "IsArchived")?.Last() ?? IndexMinMax.Scan(BsonAggregator.Max("isarchived"));

    // ─── Helpers ─────────────────────────────────────────────────────

    private static IndexPlanBuilder? Resolve(IEnumerable<CollectionIndexInfo> indexes, string propertyPath)
    {
        // Only B-tree indexes over exactly one property qualify, so compound and other index types
        // are skipped even if they start with this property. The first match wins when several
        // qualify. A null sequence throws at the foreach.
        foreach (var idx in indexes)
            if (idx.Type == IndexType.BTree && idx.PropertyPaths.Length == 1 &&
                idx.PropertyPaths[0].Equals(propertyPath, StringComparison.OrdinalIgnoreCase))
                return new IndexPlanBuilder(idx.Name);

        // An empty list, or one with no match, ends here. The null makes the callers' ?. chain
        // yield null, and their ?? then falls back to the scan plan.
        return null;
    }
}
