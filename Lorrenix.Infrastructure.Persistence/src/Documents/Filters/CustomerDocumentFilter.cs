/*
 * Builds BLite query pieces for customer documents, with one static method per property and
 * comparison. For Type, CompanyName, FiscalCode, VatNumber and IsSupplier, the comparisons take
 * the collection's index list and ask Resolve for a single-property BTree index on that property.
 * When one is found they return an index plan; otherwise they return a scan plan wrapping the
 * matching BsonPredicateBuilder predicate on the lowercase field name. Text matching, null checks
 * and every comparison on CreatedAt, IsPseudonymized, SdiCode and PecAddress return bare reader
 * predicates and never look at indexes. No state is shared, and each call searches the list it is
 * given again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using BLite.Core.Indexing;
using BLite.Core.Metadata;
using BLite.Core.Query;

namespace Lorrenix.Infrastructure.Persistence.Documents.Filters;

/// <summary>
/// Index-aware filter primitives for the BsonDocument collection "customers".
/// Each method picks the cheapest BLite query form for the given predicate:
///   • Eq/Range over an indexed property → BTree index plan
///   • In over an indexed property → index In plan
///   • anything else → Predicate scan via BsonPredicateBuilder
/// </summary>
public static class CustomerDocumentFilter
{
    // Type ----------------------------------------------------------------

    public static IndexQueryPlan TypeEq(string v, IEnumerable<CollectionIndexInfo> indexes)
        => Resolve(indexes, "Type")?.Exact(IndexKey.Create(v)) ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Eq<string>("type", v));
    /// <summary>
    /// The index range for Gt starts at v itself, as TypeGte shows by using the same range with no
    /// extra check. The Gt predicate is chained with And to drop documents whose type equals v;
    /// without it Gt would act like Gte. Example: with v = "B" the range reads "B", "C" and onward,
    /// and the predicate removes the "B" entries.
    /// </summary>
    public static IndexQueryPlan TypeGt(string v, IEnumerable<CollectionIndexInfo> indexes)
        => Resolve(indexes, "Type")?.Range(IndexKey.Create(v), IndexKey.MaxKey).And(BsonPredicateBuilder.Gt<string>("type", v)) ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Gt<string>("type", v));
    /// <summary>
    /// This is the same range as TypeGt but with no residual predicate, because documents equal to
    /// v are wanted here.
    /// </summary>
    public static IndexQueryPlan TypeGte(string v, IEnumerable<CollectionIndexInfo> indexes)
        => Resolve(indexes, "Type")?.Range(IndexKey.Create(v), IndexKey.MaxKey) ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Gte<string>("type", v));
    /// <summary>
    /// This mirrors TypeGt at the other end. The range runs from MinKey up to and including v, and
    /// the And-ed Lt predicate removes documents equal to v.
    /// </summary>
    public static IndexQueryPlan TypeLt(string v, IEnumerable<CollectionIndexInfo> indexes)
        => Resolve(indexes, "Type")?.Range(IndexKey.MinKey, IndexKey.Create(v)).And(BsonPredicateBuilder.Lt<string>("type", v)) ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Lt<string>("type", v));
    /// <summary>
    /// Lte keeps the key equal to v, so the MinKey-to-v range is used as is, with no residual
    /// predicate.
    /// </summary>
    public static IndexQueryPlan TypeLte(string v, IEnumerable<CollectionIndexInfo> indexes)
        => Resolve(indexes, "Type")?.Range(IndexKey.MinKey, IndexKey.Create(v)) ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Lte<string>("type", v));
    /// <summary>
    /// Both bounds go straight into the index range with no residual predicate, so the index path
    /// keeps lo and hi, like the Between predicate on the scan path. The order of lo and hi is not
    /// checked here; the pair is passed on as given.
    /// </summary>
    public static IndexQueryPlan TypeBetween(string lo, string hi, IEnumerable<CollectionIndexInfo> indexes)
        => Resolve(indexes, "Type")?.Range(IndexKey.Create(lo), IndexKey.Create(hi)) ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Between<string>("type", lo, hi));
    /// <summary>
    /// Select turns each value into its own IndexKey for the index In plan. On the scan path the
    /// same sequence goes to the In predicate. Duplicates and an empty sequence are passed on
    /// unchanged in both cases.
    /// </summary>
    public static IndexQueryPlan TypeIn(IEnumerable<string> vs, IEnumerable<CollectionIndexInfo> indexes)
        => Resolve(indexes, "Type")?.In(vs.Select(v => IndexKey.Create(v))) ?? IndexQueryPlan.Scan(BsonPredicateBuilder.In<string>("type", vs));
    /// <summary>
    /// Substring matching has no index form in this class, so this method returns a reader
    /// predicate rather than an IndexQueryPlan, even when Type is indexed.
    /// </summary>
    public static BLite.Bson.BsonReaderPredicate TypeContains(string v) => BsonPredicateBuilder.Contains("type", v);
    /// <summary>
    /// Prefix match on "type" is also predicate only; no index range is built from the prefix.
    /// </summary>
    public static BLite.Bson.BsonReaderPredicate TypeStartsWith(string v) => BsonPredicateBuilder.StartsWith("type", v);
    public static BLite.Bson.BsonReaderPredicate TypeEndsWith(string v) => BsonPredicateBuilder.EndsWith("type", v);
    /// <summary>
    /// Null and not-null checks are evaluated per document against the "type" field, with no index
    /// lookup.
    /// </summary>
    public static BLite.Bson.BsonReaderPredicate TypeIsNull() => BsonPredicateBuilder.IsNull("type");
    public static BLite.Bson.BsonReaderPredicate TypeIsNotNull() => BsonPredicateBuilder.IsNotNull("type");

    // CreatedAt ----------------------------------------------------------------

    public static BLite.Bson.BsonReaderPredicate CreatedAtEq(DateTime v) => BsonPredicateBuilder.Eq<DateTime>("createdat", v);
    /// <summary>
    /// CreatedAt has no index-aware overloads. Every comparison returns a predicate over
    /// "createdat", so an index on CreatedAt is never consulted by this class.
    /// </summary>
    public static BLite.Bson.BsonReaderPredicate CreatedAtGt(DateTime v) => BsonPredicateBuilder.Gt<DateTime>("createdat", v);
    public static BLite.Bson.BsonReaderPredicate CreatedAtGte(DateTime v) => BsonPredicateBuilder.Gte<DateTime>("createdat", v);
    public static BLite.Bson.BsonReaderPredicate CreatedAtLt(DateTime v) => BsonPredicateBuilder.Lt<DateTime>("createdat", v);
    public static BLite.Bson.BsonReaderPredicate CreatedAtLte(DateTime v) => BsonPredicateBuilder.Lte<DateTime>("createdat", v);
    /// <summary>
    /// This is inclusive or exclusive exactly as BsonPredicateBuilder.Between defines it for
    /// DateTime. lo and hi are not reordered.
    /// </summary>
    public static BLite.Bson.BsonReaderPredicate CreatedAtBetween(DateTime lo, DateTime hi) => BsonPredicateBuilder.Between<DateTime>("createdat", lo, hi);
    /// <summary>
    /// The DateTime values are handed to the In predicate unchanged, with duplicates kept.
    /// </summary>
    public static BLite.Bson.BsonReaderPredicate CreatedAtIn(IEnumerable<DateTime> vs) => BsonPredicateBuilder.In<DateTime>("createdat", vs);

    // CompanyName ----------------------------------------------------------------

    public static IndexQueryPlan CompanyNameEq(string v, IEnumerable<CollectionIndexInfo> indexes)
        => Resolve(indexes, "CompanyName")?.Exact(IndexKey.Create(v)) ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Eq<string>("companyname", v));
    /// <summary>
    /// This uses the Type pattern. The range starts at v, and the And-ed Gt predicate drops names
    /// equal to v. Example: with v = "Acme", a company named exactly "Acme" is excluded, while
    /// "Acme Srl" passes.
    /// </summary>
    public static IndexQueryPlan CompanyNameGt(string v, IEnumerable<CollectionIndexInfo> indexes)
        => Resolve(indexes, "CompanyName")?.Range(IndexKey.Create(v), IndexKey.MaxKey).And(BsonPredicateBuilder.Gt<string>("companyname", v)) ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Gt<string>("companyname", v));
    /// <summary>
    /// Gte keeps names equal to v, so the open-ended range needs no residual check.
    /// </summary>
    public static IndexQueryPlan CompanyNameGte(string v, IEnumerable<CollectionIndexInfo> indexes)
        => Resolve(indexes, "CompanyName")?.Range(IndexKey.Create(v), IndexKey.MaxKey) ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Gte<string>("companyname", v));
    /// <summary>
    /// The range ends at v inclusive, and the Lt predicate removes names equal to v.
    /// </summary>
    public static IndexQueryPlan CompanyNameLt(string v, IEnumerable<CollectionIndexInfo> indexes)
        => Resolve(indexes, "CompanyName")?.Range(IndexKey.MinKey, IndexKey.Create(v)).And(BsonPredicateBuilder.Lt<string>("companyname", v)) ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Lt<string>("companyname", v));
    /// <summary>
    /// The MinKey-to-v range already includes v, which is what Lte needs.
    /// </summary>
    public static IndexQueryPlan CompanyNameLte(string v, IEnumerable<CollectionIndexInfo> indexes)
        => Resolve(indexes, "CompanyName")?.Range(IndexKey.MinKey, IndexKey.Create(v)) ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Lte<string>("companyname", v));
    /// <summary>
    /// lo and hi become the two range keys directly; on the scan path they go to the Between
    /// predicate.
    /// </summary>
    public static IndexQueryPlan CompanyNameBetween(string lo, string hi, IEnumerable<CollectionIndexInfo> indexes)
        => Resolve(indexes, "CompanyName")?.Range(IndexKey.Create(lo), IndexKey.Create(hi)) ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Between<string>("companyname", lo, hi));
    /// <summary>
    /// Each name becomes one IndexKey for the index In plan; otherwise the sequence goes unchanged
    /// to the In predicate.
    /// </summary>
    public static IndexQueryPlan CompanyNameIn(IEnumerable<string> vs, IEnumerable<CollectionIndexInfo> indexes)
        => Resolve(indexes, "CompanyName")?.In(vs.Select(v => IndexKey.Create(v))) ?? IndexQueryPlan.Scan(BsonPredicateBuilder.In<string>("companyname", vs));
    /// <summary>
    /// Contains, StartsWith, EndsWith and the null checks for CompanyName always return predicates,
    /// so they need no index list.
    /// </summary>
    public static BLite.Bson.BsonReaderPredicate CompanyNameContains(string v) => BsonPredicateBuilder.Contains("companyname", v);
    public static BLite.Bson.BsonReaderPredicate CompanyNameStartsWith(string v) => BsonPredicateBuilder.StartsWith("companyname", v);
    public static BLite.Bson.BsonReaderPredicate CompanyNameEndsWith(string v) => BsonPredicateBuilder.EndsWith("companyname", v);
    /// <summary>
    /// This matches documents whose "companyname" field BsonPredicateBuilder.IsNull treats as null.
    /// </summary>
    public static BLite.Bson.BsonReaderPredicate CompanyNameIsNull() => BsonPredicateBuilder.IsNull("companyname");
    public static BLite.Bson.BsonReaderPredicate CompanyNameIsNotNull() => BsonPredicateBuilder.IsNotNull("companyname");

    // FiscalCode ----------------------------------------------------------------

    public static IndexQueryPlan FiscalCodeEq(string v, IEnumerable<CollectionIndexInfo> indexes)
        => Resolve(indexes, "FiscalCode")?.Exact(IndexKey.Create(v)) ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Eq<string>("fiscalcode", v));
    /// <summary>
    /// Exclusive lower bound: the index range includes v, so the Gt predicate removes fiscal codes
    /// equal to v.
    /// </summary>
    public static IndexQueryPlan FiscalCodeGt(string v, IEnumerable<CollectionIndexInfo> indexes)
        => Resolve(indexes, "FiscalCode")?.Range(IndexKey.Create(v), IndexKey.MaxKey).And(BsonPredicateBuilder.Gt<string>("fiscalcode", v)) ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Gt<string>("fiscalcode", v));
    /// <summary>
    /// This is an inclusive lower bound, so the range from v to MaxKey is returned without a
    /// predicate.
    /// </summary>
    public static IndexQueryPlan FiscalCodeGte(string v, IEnumerable<CollectionIndexInfo> indexes)
        => Resolve(indexes, "FiscalCode")?.Range(IndexKey.Create(v), IndexKey.MaxKey) ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Gte<string>("fiscalcode", v));
    /// <summary>
    /// Exclusive upper bound: the Lt predicate trims the entries equal to v from the MinKey-to-v
    /// range.
    /// </summary>
    public static IndexQueryPlan FiscalCodeLt(string v, IEnumerable<CollectionIndexInfo> indexes)
        => Resolve(indexes, "FiscalCode")?.Range(IndexKey.MinKey, IndexKey.Create(v)).And(BsonPredicateBuilder.Lt<string>("fiscalcode", v)) ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Lt<string>("fiscalcode", v));
    /// <summary>
    /// This is an inclusive upper bound, with no residual predicate.
    /// </summary>
    public static IndexQueryPlan FiscalCodeLte(string v, IEnumerable<CollectionIndexInfo> indexes)
        => Resolve(indexes, "FiscalCode")?.Range(IndexKey.MinKey, IndexKey.Create(v)) ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Lte<string>("fiscalcode", v));
    /// <summary>
    /// Both ends of the range are inclusive on the index path, matching Between on the scan path.
    /// </summary>
    public static IndexQueryPlan FiscalCodeBetween(string lo, string hi, IEnumerable<CollectionIndexInfo> indexes)
        => Resolve(indexes, "FiscalCode")?.Range(IndexKey.Create(lo), IndexKey.Create(hi)) ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Between<string>("fiscalcode", lo, hi));
    /// <summary>
    /// Each code becomes its own IndexKey; an empty or duplicated sequence is passed on as given.
    /// </summary>
    public static IndexQueryPlan FiscalCodeIn(IEnumerable<string> vs, IEnumerable<CollectionIndexInfo> indexes)
        => Resolve(indexes, "FiscalCode")?.In(vs.Select(v => IndexKey.Create(v))) ?? IndexQueryPlan.Scan(BsonPredicateBuilder.In<string>("fiscalcode", vs));
    /// <summary>
    /// Substring search on "fiscalcode" runs only as a per-document predicate.
    /// </summary>
    public static BLite.Bson.BsonReaderPredicate FiscalCodeContains(string v) => BsonPredicateBuilder.Contains("fiscalcode", v);
    public static BLite.Bson.BsonReaderPredicate FiscalCodeStartsWith(string v) => BsonPredicateBuilder.StartsWith("fiscalcode", v);
    public static BLite.Bson.BsonReaderPredicate FiscalCodeEndsWith(string v) => BsonPredicateBuilder.EndsWith("fiscalcode", v);
    public static BLite.Bson.BsonReaderPredicate FiscalCodeIsNull() => BsonPredicateBuilder.IsNull("fiscalcode");
    public static BLite.Bson.BsonReaderPredicate FiscalCodeIsNotNull() => BsonPredicateBuilder.IsNotNull("fiscalcode");

    // VatNumber ----------------------------------------------------------------

    public static IndexQueryPlan VatNumberEq(string v, IEnumerable<CollectionIndexInfo> indexes)
        => Resolve(indexes, "VatNumber")?.Exact(IndexKey.Create(v)) ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Eq<string>("vatnumber", v));
    /// <summary>
    /// As with the other string properties, the range starts at v, and the And-ed Gt predicate
    /// drops VAT numbers equal to v.
    /// </summary>
    public static IndexQueryPlan VatNumberGt(string v, IEnumerable<CollectionIndexInfo> indexes)
        => Resolve(indexes, "VatNumber")?.Range(IndexKey.Create(v), IndexKey.MaxKey).And(BsonPredicateBuilder.Gt<string>("vatnumber", v)) ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Gt<string>("vatnumber", v));
    /// <summary>
    /// This is an inclusive lower bound with no residual check.
    /// </summary>
    public static IndexQueryPlan VatNumberGte(string v, IEnumerable<CollectionIndexInfo> indexes)
        => Resolve(indexes, "VatNumber")?.Range(IndexKey.Create(v), IndexKey.MaxKey) ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Gte<string>("vatnumber", v));
    /// <summary>
    /// The MinKey-to-v range includes v, so the Lt predicate is needed to exclude it.
    /// </summary>
    public static IndexQueryPlan VatNumberLt(string v, IEnumerable<CollectionIndexInfo> indexes)
        => Resolve(indexes, "VatNumber")?.Range(IndexKey.MinKey, IndexKey.Create(v)).And(BsonPredicateBuilder.Lt<string>("vatnumber", v)) ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Lt<string>("vatnumber", v));
    /// <summary>
    /// This is an inclusive upper bound, so the range is used as built.
    /// </summary>
    public static IndexQueryPlan VatNumberLte(string v, IEnumerable<CollectionIndexInfo> indexes)
        => Resolve(indexes, "VatNumber")?.Range(IndexKey.MinKey, IndexKey.Create(v)) ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Lte<string>("vatnumber", v));
    /// <summary>
    /// lo and hi pass straight into the range and are not reordered.
    /// </summary>
    public static IndexQueryPlan VatNumberBetween(string lo, string hi, IEnumerable<CollectionIndexInfo> indexes)
        => Resolve(indexes, "VatNumber")?.Range(IndexKey.Create(lo), IndexKey.Create(hi)) ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Between<string>("vatnumber", lo, hi));
    /// <summary>
    /// Each VAT number becomes an IndexKey for the In plan, or the sequence goes to the In
    /// predicate when no index matches.
    /// </summary>
    public static IndexQueryPlan VatNumberIn(IEnumerable<string> vs, IEnumerable<CollectionIndexInfo> indexes)
        => Resolve(indexes, "VatNumber")?.In(vs.Select(v => IndexKey.Create(v))) ?? IndexQueryPlan.Scan(BsonPredicateBuilder.In<string>("vatnumber", vs));
    /// <summary>
    /// Text and null helpers for VatNumber never use the index list and always return predicates.
    /// </summary>
    public static BLite.Bson.BsonReaderPredicate VatNumberContains(string v) => BsonPredicateBuilder.Contains("vatnumber", v);
    public static BLite.Bson.BsonReaderPredicate VatNumberStartsWith(string v) => BsonPredicateBuilder.StartsWith("vatnumber", v);
    public static BLite.Bson.BsonReaderPredicate VatNumberEndsWith(string v) => BsonPredicateBuilder.EndsWith("vatnumber", v);
    public static BLite.Bson.BsonReaderPredicate VatNumberIsNull() => BsonPredicateBuilder.IsNull("vatnumber");
    public static BLite.Bson.BsonReaderPredicate VatNumberIsNotNull() => BsonPredicateBuilder.IsNotNull("vatnumber");

    // IsSupplier ----------------------------------------------------------------

    public static IndexQueryPlan IsSupplierEq(bool v, IEnumerable<CollectionIndexInfo> indexes)
        => Resolve(indexes, "IsSupplier")?.Exact(IndexKey.Create(v)) ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Eq<bool>("issupplier", v));
    /// <summary>
    /// IndexKey.Create(bool) builds the keys, following the same pattern as the string properties.
    /// The range starts at v, and the Gt predicate removes documents equal to v.
    /// </summary>
    public static IndexQueryPlan IsSupplierGt(bool v, IEnumerable<CollectionIndexInfo> indexes)
        => Resolve(indexes, "IsSupplier")?.Range(IndexKey.Create(v), IndexKey.MaxKey).And(BsonPredicateBuilder.Gt<bool>("issupplier", v)) ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Gt<bool>("issupplier", v));
    /// <summary>
    /// This is an inclusive lower bound, so no residual predicate is added.
    /// </summary>
    public static IndexQueryPlan IsSupplierGte(bool v, IEnumerable<CollectionIndexInfo> indexes)
        => Resolve(indexes, "IsSupplier")?.Range(IndexKey.Create(v), IndexKey.MaxKey) ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Gte<bool>("issupplier", v));
    /// <summary>
    /// The Lt predicate removes documents equal to v from the MinKey-to-v range.
    /// </summary>
    public static IndexQueryPlan IsSupplierLt(bool v, IEnumerable<CollectionIndexInfo> indexes)
        => Resolve(indexes, "IsSupplier")?.Range(IndexKey.MinKey, IndexKey.Create(v)).And(BsonPredicateBuilder.Lt<bool>("issupplier", v)) ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Lt<bool>("issupplier", v));
    /// <summary>
    /// This is an inclusive upper bound, used as built.
    /// </summary>
    public static IndexQueryPlan IsSupplierLte(bool v, IEnumerable<CollectionIndexInfo> indexes)
        => Resolve(indexes, "IsSupplier")?.Range(IndexKey.MinKey, IndexKey.Create(v)) ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Lte<bool>("issupplier", v));
    /// <summary>
    /// The two bool bounds become the range keys directly.
    /// </summary>
    public static IndexQueryPlan IsSupplierBetween(bool lo, bool hi, IEnumerable<CollectionIndexInfo> indexes)
        => Resolve(indexes, "IsSupplier")?.Range(IndexKey.Create(lo), IndexKey.Create(hi)) ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Between<bool>("issupplier", lo, hi));
    /// <summary>
    /// Each bool becomes an IndexKey, and duplicates such as two true values are passed on
    /// unchanged.
    /// </summary>
    public static IndexQueryPlan IsSupplierIn(IEnumerable<bool> vs, IEnumerable<CollectionIndexInfo> indexes)
        => Resolve(indexes, "IsSupplier")?.In(vs.Select(v => IndexKey.Create(v))) ?? IndexQueryPlan.Scan(BsonPredicateBuilder.In<bool>("issupplier", vs));
    /// <summary>
    /// This takes an IReadOnlyList, unlike the comparisons, and returns an IndexMinMax. With a
    /// matching index it asks the builder for First(); without one it returns a scan that computes
    /// Min over "issupplier".
    /// </summary>
    public static IndexMinMax IsSupplierMin(IReadOnlyList<CollectionIndexInfo> indexes)
        => Resolve(indexes, "IsSupplier")?.First() ?? IndexMinMax.Scan(BsonAggregator.Min("issupplier"));
    /// <summary>
    /// This is the counterpart of IsSupplierMin. It uses the builder's Last() with an index, or a
    /// Max aggregate over "issupplier" as a scan.
    /// </summary>
    public static IndexMinMax IsSupplierMax(IReadOnlyList<CollectionIndexInfo> indexes)
        => Resolve(indexes, "IsSupplier")?.Last() ?? IndexMinMax.Scan(BsonAggregator.Max("issupplier"));

    // IsPseudonymized ----------------------------------------------------------------

    public static BLite.Bson.BsonReaderPredicate IsPseudonymizedEq(bool v) => BsonPredicateBuilder.Eq<bool>("ispseudonymized", v);
    /// <summary>
    /// IsPseudonymized has no index-aware overloads, so every comparison is a predicate on
    /// "ispseudonymized" and any index on it is not used here.
    /// </summary>
    public static BLite.Bson.BsonReaderPredicate IsPseudonymizedGt(bool v) => BsonPredicateBuilder.Gt<bool>("ispseudonymized", v);
    public static BLite.Bson.BsonReaderPredicate IsPseudonymizedGte(bool v) => BsonPredicateBuilder.Gte<bool>("ispseudonymized", v);
    public static BLite.Bson.BsonReaderPredicate IsPseudonymizedLt(bool v) => BsonPredicateBuilder.Lt<bool>("ispseudonymized", v);
    public static BLite.Bson.BsonReaderPredicate IsPseudonymizedLte(bool v) => BsonPredicateBuilder.Lte<bool>("ispseudonymized", v);
    /// <summary>
    /// The two bools go to Between as given.
    /// </summary>
    public static BLite.Bson.BsonReaderPredicate IsPseudonymizedBetween(bool lo, bool hi) => BsonPredicateBuilder.Between<bool>("ispseudonymized", lo, hi);
    public static BLite.Bson.BsonReaderPredicate IsPseudonymizedIn(IEnumerable<bool> vs) => BsonPredicateBuilder.In<bool>("ispseudonymized", vs);

    // SdiCode ----------------------------------------------------------------

    public static BLite.Bson.BsonReaderPredicate SdiCodeEq(string v) => BsonPredicateBuilder.Eq<string>("sdicode", v);
    /// <summary>
    /// SdiCode has only Eq plus text and null helpers, all as predicates. There are no range, In or
    /// index-plan forms.
    /// </summary>
    public static BLite.Bson.BsonReaderPredicate SdiCodeContains(string v) => BsonPredicateBuilder.Contains("sdicode", v);
    public static BLite.Bson.BsonReaderPredicate SdiCodeStartsWith(string v) => BsonPredicateBuilder.StartsWith("sdicode", v);
    public static BLite.Bson.BsonReaderPredicate SdiCodeEndsWith(string v) => BsonPredicateBuilder.EndsWith("sdicode", v);
    /// <summary>
    /// This matches documents whose "sdicode" field the IsNull predicate treats as null.
    /// </summary>
    public static BLite.Bson.BsonReaderPredicate SdiCodeIsNull() => BsonPredicateBuilder.IsNull("sdicode");
    public static BLite.Bson.BsonReaderPredicate SdiCodeIsNotNull() => BsonPredicateBuilder.IsNotNull("sdicode");

    // PecAddress ----------------------------------------------------------------

    public static BLite.Bson.BsonReaderPredicate PecAddressEq(string v) => BsonPredicateBuilder.Eq<string>("pecaddress", v);
    /// <summary>
    /// PecAddress follows the SdiCode set: equality, text matching and null checks, all predicate
    /// only on "pecaddress".
    /// </summary>
    public static BLite.Bson.BsonReaderPredicate PecAddressContains(string v) => BsonPredicateBuilder.Contains("pecaddress", v);
    public static BLite.Bson.BsonReaderPredicate PecAddressStartsWith(string v) => BsonPredicateBuilder.StartsWith("pecaddress", v);
    public static BLite.Bson.BsonReaderPredicate PecAddressEndsWith(string v) => BsonPredicateBuilder.EndsWith("pecaddress", v);
    /// <summary>
    /// This is a per-document null check on "pecaddress".
    /// </summary>
    public static BLite.Bson.BsonReaderPredicate PecAddressIsNull() => BsonPredicateBuilder.IsNull("pecaddress");
    public static BLite.Bson.BsonReaderPredicate PecAddressIsNotNull() => BsonPredicateBuilder.IsNotNull("pecaddress");

    /// <summary>
    /// The JIT treats AggressiveInlining as a hint; the method behaves the same whether or not it
    /// is inlined.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private static IndexPlanBuilder? Resolve(IEnumerable<CollectionIndexInfo> indexes, string propertyPath)
    {
        // The loop walks the list in order and returns on the first match, so when two qualifying
        // indexes exist the earlier one wins. An empty list yields null, while a null list makes
        // foreach throw NullReferenceException.
        foreach (var idx in indexes)
        {
            // Only BTree indexes are accepted, and the Exact, Range, In, First and Last plans are
            // built on that result; every other index type is skipped.
            if (idx.Type != IndexType.BTree)
                continue;
            // Compound indexes are skipped because the callers build each key from one value; only
            // an index over exactly one path qualifies.
            if (idx.PropertyPaths.Length != 1)
                continue;
            // The ordinal case-insensitive comparison lets the PascalCase name passed by callers,
            // such as "CompanyName", match a stored path in any casing, such as "companyname".
            if (!idx.PropertyPaths[0].Equals(propertyPath, StringComparison.OrdinalIgnoreCase))
                continue;

            // Only the index name goes into the builder, and the caller chains the plan method
            // onto it.
            return new IndexPlanBuilder(idx.Name);
        }

        // Returning null makes every caller's ?? fall back to a scan plan or a scan aggregate.
        return null;
    }
}
