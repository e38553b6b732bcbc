/*
 * Builds query pieces for appointment resource documents stored in BLite, keyed on the lowercase
 * BSON field names ("name", "type", "isarchived" and so on). Only Type and IsArchived take the
 * collection's index list: each of their methods asks Resolve for a plan builder and, when none
 * comes back, the null-conditional chain falls through to a full scan with the matching BSON
 * predicate. The other properties return bare predicates, which the caller has to combine into a
 * plan. The class holds no state, so every call walks the index list again.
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
/// Strongly-typed helpers over <see cref="AppointmentResourceDocument"/> for
/// BLite's BSON expression composition pipeline. Indexed properties return an
/// index query plan when a matching single-property index exists and fall back
/// to a scan predicate otherwise.
/// </summary>
public static class AppointmentResourceDocumentFilter
{
    #region Name (String) — no index, always scan

    /// <summary>
    /// Name has no index, so these predicates are always evaluated document by document against the
    /// "name" field.
    /// </summary>
    public static BsonReaderPredicate NameEq(string v) => BsonPredicateBuilder.Eq<string>("name", v);
    public static BsonReaderPredicate NameContains(string v) => BsonPredicateBuilder.Contains("name", v);
    public static BsonReaderPredicate NameStartsWith(string v) => BsonPredicateBuilder.StartsWith("name", v);
    public static BsonReaderPredicate NameEndsWith(string v) => BsonPredicateBuilder.EndsWith("name", v);
    public static BsonReaderPredicate NameIsNull() => BsonPredicateBuilder.IsNull("name");
    public static BsonReaderPredicate NameIsNotNull() => BsonPredicateBuilder.IsNotNull("name");

    #endregion

    #region Type (String) — indexed

    /// <summary>
    /// If Resolve returns null, the ?. skips Exact and the ?? supplies the scan plan, so the result
    /// is never null.
    /// </summary>
    public static IndexQueryPlan TypeEq(string v, IEnumerable<CollectionIndexInfo> indexes) =>
        Resolve(indexes, "Type")?.Exact(IndexKey.Create(v))
        ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Eq<string>("type", v));

    /// <summary>
    /// The range starts at v and includes it, so the added Gt predicate removes entries equal to v.
    /// With v = "room", the index yields "room" and everything above it, and the filter drops
    /// "room"; without And, the result would behave like Gte.
    /// </summary>
    public static IndexQueryPlan TypeGt(string v, IEnumerable<CollectionIndexInfo> indexes) =>
        Resolve(indexes, "Type")?.Range(IndexKey.Create(v), IndexKey.MaxKey).And(BsonPredicateBuilder.Gt<string>("type", v))
        ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Gt<string>("type", v));
    /// <summary>
    /// No extra predicate is needed here, because an inclusive lower bound at v already matches
    /// Gte.
    /// </summary>
    public static IndexQueryPlan TypeGte(string v, IEnumerable<CollectionIndexInfo> indexes) =>
        Resolve(indexes, "Type")?.Range(IndexKey.Create(v), IndexKey.MaxKey)
        ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Gte<string>("type", v));
    /// <summary>
    /// This mirrors TypeGt: the range from MinKey ends at v inclusive, and the Lt predicate removes
    /// v itself.
    /// </summary>
    public static IndexQueryPlan TypeLt(string v, IEnumerable<CollectionIndexInfo> indexes) =>
        Resolve(indexes, "Type")?.Range(IndexKey.MinKey, IndexKey.Create(v)).And(BsonPredicateBuilder.Lt<string>("type", v))
        ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Lt<string>("type", v));
    public static IndexQueryPlan TypeLte(string v, IEnumerable<CollectionIndexInfo> indexes) =>
        Resolve(indexes, "Type")?.Range(IndexKey.MinKey, IndexKey.Create(v))
        ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Lte<string>("type", v));
    /// <summary>
    /// Neither end is filtered, so the index path treats lo and hi as inclusive, the same way
    /// TypeGte and TypeLte treat their bounds.
    /// </summary>
    public static IndexQueryPlan TypeBetween(string lo, string hi, IEnumerable<CollectionIndexInfo> indexes) =>
        Resolve(indexes, "Type")?.Range(IndexKey.Create(lo), IndexKey.Create(hi))
        ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Between<string>("type", lo, hi));
    /// <summary>
    /// Only one branch consumes vs. The index branch maps each value to a key, and the scan branch
    /// passes the sequence unchanged.
    /// </summary>
    public static IndexQueryPlan TypeIn(IEnumerable<string> vs, IEnumerable<CollectionIndexInfo> indexes) =>
        Resolve(indexes, "Type")?.In(vs.Select(v => IndexKey.Create(v)))
        ?? IndexQueryPlan.Scan(BsonPredicateBuilder.In<string>("type", vs));

    /// <summary>
    /// Substring and null tests on Type have no index form, so they stay scan predicates even when
    /// a Type index exists.
    /// </summary>
    public static BsonReaderPredicate TypeContains(string v) => BsonPredicateBuilder.Contains("type", v);
    public static BsonReaderPredicate TypeStartsWith(string v) => BsonPredicateBuilder.StartsWith("type", v);
    public static BsonReaderPredicate TypeEndsWith(string v) => BsonPredicateBuilder.EndsWith("type", v);
    public static BsonReaderPredicate TypeIsNull() => BsonPredicateBuilder.IsNull("type");
    public static BsonReaderPredicate TypeIsNotNull() => BsonPredicateBuilder.IsNotNull("type");

    #endregion

    #region DefaultDurationMinutes (Int?)

    /// <summary>
    /// The "HasValue" name maps to IsNotNull, which matches a nullable int that is set.
    /// </summary>
    public static BsonReaderPredicate DefaultDurationMinutesIsNull() =>
        BsonPredicateBuilder.IsNull("defaultdurationminutes");
    public static BsonReaderPredicate DefaultDurationMinutesHasValue() =>
        BsonPredicateBuilder.IsNotNull("defaultdurationminutes");

    /// <summary>
    /// These comparisons take a plain int, so a null field can only be found through
    /// DefaultDurationMinutesIsNull.
    /// </summary>
    public static BsonReaderPredicate DefaultDurationMinutesEq(int v) => BsonPredicateBuilder.Eq<int>("defaultdurationminutes", v);
    public static BsonReaderPredicate DefaultDurationMinutesGt(int v) => BsonPredicateBuilder.Gt<int>("defaultdurationminutes", v);
    public static BsonReaderPredicate DefaultDurationMinutesGte(int v) => BsonPredicateBuilder.Gte<int>("defaultdurationminutes", v);
    public static BsonReaderPredicate DefaultDurationMinutesLt(int v) => BsonPredicateBuilder.Lt<int>("defaultdurationminutes", v);
    public static BsonReaderPredicate DefaultDurationMinutesLte(int v) => BsonPredicateBuilder.Lte<int>("defaultdurationminutes", v);
    public static BsonReaderPredicate DefaultDurationMinutesBetween(int lo, int hi) =>
        BsonPredicateBuilder.Between<int>("defaultdurationminutes", lo, hi);
    public static BsonReaderPredicate DefaultDurationMinutesIn(IEnumerable<int> vs) =>
        BsonPredicateBuilder.In<int>("defaultdurationminutes", vs);

    #endregion

    #region IsArchived (Bool) — indexed

    /// <summary>
    /// This follows the same pattern as Type, with bool index keys and the field "isarchived".
    /// </summary>
    public static IndexQueryPlan IsArchivedEq(bool v, IEnumerable<CollectionIndexInfo> indexes) =>
        Resolve(indexes, "IsArchived")?.Exact(IndexKey.Create(v))
        ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Eq<bool>("isarchived", v));
    /// <summary>
    /// As in TypeGt, the range includes v and the Gt predicate drops entries equal to v.
    /// </summary>
    public static IndexQueryPlan IsArchivedGt(bool v, IEnumerable<CollectionIndexInfo> indexes) =>
        Resolve(indexes, "IsArchived")?.Range(IndexKey.Create(v), IndexKey.MaxKey).And(BsonPredicateBuilder.Gt<bool>("isarchived", v))
        ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Gt<bool>("isarchived", v));
    public static IndexQueryPlan IsArchivedGte(bool v, IEnumerable<CollectionIndexInfo> indexes) =>
        Resolve(indexes, "IsArchived")?.Range(IndexKey.Create(v), IndexKey.MaxKey)
        ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Gte<bool>("isarchived", v));
    public static IndexQueryPlan IsArchivedLt(bool v, IEnumerable<CollectionIndexInfo> indexes) =>
        Resolve(indexes, "IsArchived")?.Range(IndexKey.MinKey, IndexKey.Create(v)).And(BsonPredicateBuilder.Lt<bool>("isarchived", v))
        ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Lt<bool>("isarchived", v));
    public static IndexQueryPlan IsArchivedLte(bool v, IEnumerable<CollectionIndexInfo> indexes) =>
        Resolve(indexes, "IsArchived")?.Range(IndexKey.MinKey, IndexKey.Create(v))
        ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Lte<bool>("isarchived", v));
    public static IndexQueryPlan IsArchivedBetween(bool lo, bool hi, IEnumerable<CollectionIndexInfo> indexes) =>
        Resolve(indexes, "IsArchived")?.Range(IndexKey.Create(lo), IndexKey.Create(hi))
        ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Between<bool>("isarchived", lo, hi));
    public static IndexQueryPlan IsArchivedIn(IEnumerable<bool> vs, IEnumerable<CollectionIndexInfo> indexes) =>
        Resolve(indexes, "IsArchived")?.In(vs.Select(v => IndexKey.Create(v)))
        ?? IndexQueryPlan.Scan(BsonPredicateBuilder.In<bool>("isarchived", vs));

    /// <summary>
    /// The index branch takes the first entry in index order for the minimum and the last for the
    /// maximum. Without an index, it aggregates over the field. These methods take an
    /// IReadOnlyList, which Resolve accepts because it only enumerates.
    /// </summary>
    public static IndexMinMax IsArchivedMin(IReadOnlyList<CollectionIndexInfo> indexes) =>
        Resolve(indexes, "IsArchived")?.First() ?? IndexMinMax.Scan(BsonAggregator.Min("isarchived"));
    public static IndexMinMax IsArchivedMax(IReadOnlyList<CollectionIndexInfo> indexes) =>
        Resolve(indexes, "IsArchived")?.Last() ?? IndexMinMax.Scan(BsonAggregator.Max("isarchived"));

    #endregion

    #region LinkedOperatorId (Guid?)

    /// <summary>
    /// LinkedOperatorId is a nullable Guid, and these two predicates test only whether the field is
    /// set.
    /// </summary>
    public static BsonReaderPredicate LinkedOperatorIdIsNull() =>
        BsonPredicateBuilder.IsNull("linkedoperatorid");
    public static BsonReaderPredicate LinkedOperatorIdHasValue() =>
        BsonPredicateBuilder.IsNotNull("linkedoperatorid");

    /// <summary>
    /// The comparisons use whatever Guid ordering BsonPredicateBuilder applies, and none of them
    /// has an index path.
    /// </summary>
    public static BsonReaderPredicate LinkedOperatorIdEq(Guid v) => BsonPredicateBuilder.Eq<Guid>("linkedoperatorid", v);
    public static BsonReaderPredicate LinkedOperatorIdGt(Guid v) => BsonPredicateBuilder.Gt<Guid>("linkedoperatorid", v);
    public static BsonReaderPredicate LinkedOperatorIdGte(Guid v) => BsonPredicateBuilder.Gte<Guid>("linkedoperatorid", v);
    public static BsonReaderPredicate LinkedOperatorIdLt(Guid v) => BsonPredicateBuilder.Lt<Guid>("linkedoperatorid", v);
    public static BsonReaderPredicate LinkedOperatorIdLte(Guid v) => BsonPredicateBuilder.Lte<Guid>("linkedoperatorid", v);
    public static BsonReaderPredicate LinkedOperatorIdBetween(Guid lo, Guid hi) =>
        BsonPredicateBuilder.Between<Guid>("linkedoperatorid", lo, hi);
    public static BsonReaderPredicate LinkedOperatorIdIn(IEnumerable<Guid> vs) =>
        BsonPredicateBuilder.In<Guid>("linkedoperatorid", vs);

    #endregion

    /// <summary>
    /// Returns a builder named after the first qualifying index in enumeration order, or null when
    /// none qualifies, including when the list is empty. Callers pass the property name ("Type"),
    /// not the BSON field name, and the case-insensitive comparison lets either casing match.
    /// </summary>
    private static IndexPlanBuilder? Resolve(IEnumerable<CollectionIndexInfo> indexes, string propertyPath)
    {
        foreach (var idx in indexes)
        {
            // Only regular indexes on exactly one path qualify. A compound index that includes the
            // property is skipped, so a query on that property alone falls back to a scan.
            if (idx.Type == IndexType.Regular && idx.PropertyPaths.Length == 1 &&
                idx.PropertyPaths[0].Equals(propertyPath, StringComparison.OrdinalIgnoreCase))
                return new IndexPlanBuilder(idx.Name);
        }
        // Null tells every caller to take its ?? scan fallback.
        return null;
    }
}
