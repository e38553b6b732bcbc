/*
 * Builds query pieces for remote client documents. String and long fields get scan-only
 * BsonReaderPredicate filters like the other filter classes. The IsRevoked flag instead gets
 * IndexQueryPlan and IndexMinMax builders: each one first asks Resolve for a single-property BTree
 * index on that property in the caller's index list and uses it when found, otherwise it wraps the
 * equivalent scan predicate or aggregator. The index list is passed in on every call and nothing
 * is cached, so each plan reflects whatever list the caller supplies.
 */
using BLite.Bson;
using BLite.Core;
using BLite.Core.Indexing;
using BLite.Core.Query;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lorrenix.Infrastructure.Persistence.Documents.Filters;

public static class RemoteClientDocumentFilter
{
    // ------- scan predicates (every property) -------

    public static BsonReaderPredicate DeviceNameEq(string v) => BsonPredicateBuilder.Eq<string>("devicename", v);
    public static BsonReaderPredicate DeviceNameContains(string v) => BsonPredicateBuilder.Contains("devicename", v);
    public static BsonReaderPredicate DeviceNameStartsWith(string v) => BsonPredicateBuilder.StartsWith("devicename", v);
    public static BsonReaderPredicate DeviceNameEndsWith(string v) => BsonPredicateBuilder.EndsWith("devicename", v);
    public static BsonReaderPredicate DeviceNameIsNull() => BsonPredicateBuilder.IsNull("devicename");
    public static BsonReaderPredicate DeviceNameIsNotNull() => BsonPredicateBuilder.IsNotNull("devicename");
    public static BsonReaderPredicate TokenHashEq(string v) => BsonPredicateBuilder.Eq<string>("tokenhash", v);
    public static BsonReaderPredicate TokenHashContains(string v) => BsonPredicateBuilder.Contains("tokenhash", v);
    public static BsonReaderPredicate TokenHashStartsWith(string v) => BsonPredicateBuilder.StartsWith("tokenhash", v);
    public static BsonReaderPredicate TokenHashEndsWith(string v) => BsonPredicateBuilder.EndsWith("tokenhash", v);
    public static BsonReaderPredicate TokenHashIsNull() => BsonPredicateBuilder.IsNull("tokenhash");
    public static BsonReaderPredicate TokenHashIsNotNull() => BsonPredicateBuilder.IsNotNull("tokenhash");
    public static BsonReaderPredicate TokenSaltEq(string v) => BsonPredicateBuilder.Eq<string>("tokensalt", v);
    public static BsonReaderPredicate TokenSaltContains(string v) => BsonPredicateBuilder.Contains("tokensalt", v);
    public static BsonReaderPredicate TokenSaltStartsWith(string v) => BsonPredicateBuilder.StartsWith("tokensalt", v);
    public static BsonReaderPredicate TokenSaltEndsWith(string v) => BsonPredicateBuilder.EndsWith("tokensalt", v);
    public static BsonReaderPredicate TokenSaltIsNull() => BsonPredicateBuilder.IsNull("tokensalt");
    public static BsonReaderPredicate TokenSaltIsNotNull() => BsonPredicateBuilder.IsNotNull("tokensalt");
    /// <summary>
    /// The ticks are compared as a raw long, so callers must convert any time value to the same
    /// long form the document stores before passing it.
    /// </summary>
    public static BsonReaderPredicate RegisteredAtTicksEq(long v) => BsonPredicateBuilder.Eq<long>("registeredatticks", v);
    public static BsonReaderPredicate RegisteredAtTicksGt(long v) => BsonPredicateBuilder.Gt<long>("registeredatticks", v);
    public static BsonReaderPredicate RegisteredAtTicksGte(long v) => BsonPredicateBuilder.Gte<long>("registeredatticks", v);
    public static BsonReaderPredicate RegisteredAtTicksLt(long v) => BsonPredicateBuilder.Lt<long>("registeredatticks", v);
    public static BsonReaderPredicate RegisteredAtTicksLte(long v) => BsonPredicateBuilder.Lte<long>("registeredatticks", v);
    public static BsonReaderPredicate RegisteredAtTicksBetween(long lo, long hi) => BsonPredicateBuilder.Between<long>("registeredatticks", lo, hi);
    public static BsonReaderPredicate RegisteredAtTicksIn(IEnumerable<long> vs) => BsonPredicateBuilder.In<long>("registeredatticks", vs);
    /// <summary>
    /// LastSeenAtTicks has IsNull and HasValue, while RegisteredAtTicks above has none. Clients
    /// never seen can be matched with LastSeenAtTicksIsNull.
    /// </summary>
    public static BsonReaderPredicate LastSeenAtTicksIsNull() => BsonPredicateBuilder.IsNull("lastseenatticks");
    public static BsonReaderPredicate LastSeenAtTicksHasValue() => BsonPredicateBuilder.IsNotNull("lastseenatticks");
    public static BsonReaderPredicate LastSeenAtTicksEq(long v) => BsonPredicateBuilder.Eq<long>("lastseenatticks", v);
    public static BsonReaderPredicate LastSeenAtTicksGt(long v) => BsonPredicateBuilder.Gt<long>("lastseenatticks", v);
    public static BsonReaderPredicate LastSeenAtTicksGte(long v) => BsonPredicateBuilder.Gte<long>("lastseenatticks", v);
    public static BsonReaderPredicate LastSeenAtTicksLt(long v) => BsonPredicateBuilder.Lt<long>("lastseenatticks", v);
    public static BsonReaderPredicate LastSeenAtTicksLte(long v) => BsonPredicateBuilder.Lte<long>("lastseenatticks", v);
    public static BsonReaderPredicate LastSeenAtTicksBetween(long lo, long hi) => BsonPredicateBuilder.Between<long>("lastseenatticks", lo, hi);
    public static BsonReaderPredicate LastSeenAtTicksIn(IEnumerable<long> vs) => BsonPredicateBuilder.In<long>("lastseenatticks", vs);

    // ------- indexed plans (use a single-property BTree index when present) -------

    public static IndexQueryPlan IsRevokedEq(bool v, IEnumerable<CollectionIndexInfo> indexes)
    {
        // Resolve is given the PascalCase property name, while the scan fallback uses the
        // lowercase field name. Resolve compares ignoring case, so an index whose path is spelled
        // either way is found.
        var b = Resolve(indexes, "IsRevoked");
        return b is not null
            ? b.Exact(IndexKey.Create<bool>(v))
            : IndexQueryPlan.Scan(BsonPredicateBuilder.Eq<bool>("isrevoked", v));
    }

    public static IndexQueryPlan IsRevokedGt(bool v, IEnumerable<CollectionIndexInfo> indexes)
    {
        var b = Resolve(indexes, "IsRevoked");
        return b is not null
            ? b.Range(IndexKey.Create<bool>(v), IndexKey.MaxKey).And(BsonPredicateBuilder.Gt<bool>("isrevoked", v))
            : IndexQueryPlan.Scan(BsonPredicateBuilder.Gt<bool>("isrevoked", v));
    }

    public static IndexQueryPlan IsRevokedGte(bool v, IEnumerable<CollectionIndexInfo> indexes)
    {
        var b = Resolve(indexes, "IsRevoked");
        return b is not null
            ? b.Range(IndexKey.Create<bool>(v), IndexKey.MaxKey)
            : IndexQueryPlan.Scan(BsonPredicateBuilder.Gte<bool>("isrevoked", v));
    }

    public static IndexQueryPlan IsRevokedLt(bool v, IEnumerable<CollectionIndexInfo> indexes)
    {
        var b = Resolve(indexes, "IsRevoked");
        return b is not null
            ? b.Range(IndexKey.MinKey, IndexKey.Create<bool>(v)).And(BsonPredicateBuilder.Lt<bool>("isrevoked", v))
            : IndexQueryPlan.Scan(BsonPredicateBuilder.Lt<bool>("isrevoked", v));
    }

    public static IndexQueryPlan IsRevokedLte(bool v, IEnumerable<CollectionIndexInfo> indexes)
    {
        var b = Resolve(indexes, "IsRevoked");
        return b is not null
            ? b.Range(IndexKey.MinKey, IndexKey.Create<bool>(v))
            : IndexQueryPlan.Scan(BsonPredicateBuilder.Lte<bool>("isrevoked", v));
    }

    public static IndexQueryPlan IsRevokedBetween(bool lo, bool hi, IEnumerable<CollectionIndexInfo> indexes)
    {
        var b = Resolve(indexes, "IsRevoked");
        return b is not null
            ? b.Range(IndexKey.Create<bool>(lo), IndexKey.Create<bool>(hi))
            : IndexQueryPlan.Scan(BsonPredicateBuilder.Between<bool>("isrevoked", lo, hi));
    }

    public static IndexQueryPlan IsRevokedIn(IEnumerable<bool> vs, IEnumerable<CollectionIndexInfo> indexes)
    {
        var b = Resolve(indexes, "IsRevoked");
        return b is not null
            ? b.In(vs.Select(static v => IndexKey.Create<bool>(v)))
            : IndexQueryPlan.Scan(BsonPredicateBuilder.In<bool>("isrevoked", vs));
    }

    // ------- aggregator helpers (single-result index read for Min / Max) -------

    public static IndexMinMax IsRevokedMin(IReadOnlyList<CollectionIndexInfo> indexes)
    {
        var b = Resolve(indexes, "IsRevoked");
        return b is not null
            ? b.First()
            : IndexMinMax.Scan(BsonAggregator.Min("isrevoked"));
    }

    public static IndexMinMax IsRevokedMax(IReadOnlyList<CollectionIndexInfo> indexes)
    {
        var b = Resolve(indexes, "IsRevoked");
        return b is not null
            ? b.Last()
            : IndexMinMax.Scan(BsonAggregator.Max("isrevoked"));
    }

    /// <summary>
    /// Returns a plan builder for the first index in the list that qualifies, so when several
    /// qualify the list order decides which one is used. Returns null when none qualifies, and
    /// every caller then falls back to a scan.
    /// </summary>
    private static IndexPlanBuilder? Resolve(IEnumerable<CollectionIndexInfo> indexes, string propertyPath)
    {
        foreach (var idx in indexes)
        {
            // Only BTree indexes are considered. Other index types are skipped even if they cover
            // the property.
            if (idx.Type != IndexType.BTree) continue;
            // Composite indexes are skipped, even when their first path is this property.
            if (idx.PropertyPaths.Length != 1) continue;
            if (!idx.PropertyPaths[0].Equals(propertyPath, StringComparison.OrdinalIgnoreCase)) continue;
            // The builder is identified only by the index name. The ! operator only silences the
            // nullable warning and adds no runtime check.
            return new IndexPlanBuilder(idx.Name!);
        }
        // Reached when the list is empty or no entry matches. Callers then use the scan predicate
        // or aggregator path.
        return null;
    }
}
