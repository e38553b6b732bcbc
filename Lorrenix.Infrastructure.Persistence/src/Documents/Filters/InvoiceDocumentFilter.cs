using BLite.Bson;
using BLite.Core.Indexing;
using BLite.Core.Query;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Linq.Expressions;
using Query = BLite.Core.Query;

namespace Lorrenix.Infrastructure.Persistence.Documents.Filters;

/// <summary>
/// Typed filter builders for <c>InvoiceDocument</c>.
/// Ordinary members yield a <see cref="BsonReaderPredicate"/>;
/// indexed members additionally support index-accelerated planning via <c>Resolve(...)</c>.
/// </summary>
public static class InvoiceDocumentFilter
{
    // ---- Type (String, logical default) ----------------------------------------------

    /// <summary>Matches documents whose <c>Type</c> equals <paramref name="v"/>.</summary>
    public static BsonReaderPredicate TypeEq(string v) => Query.BsonPredicateBuilder.Eq<string>("type", v);

    /// <summary>Matches documents whose <c>Type</c> contains <paramref name="v"/> (empty &gt; optimized).</summary>
    public static BsonReaderPredicate TypeContains(string v) => Query.BsonPredicateBuilder.Contains("type", v);

    /// <summary>Matches documents whose <c>Type</c> starts with <paramref name="v"/> (empty &gt; optimized).</summary>
    public static BsonReaderPredicate TypeStartsWith(string v) => Query.BsonPredicateBuilder.StartsWith("type", v);

    /// <summary>Matches documents whose <c>Type</c> ends with <paramref name="v"/> (empty &gt; optimized).</summary>
    public static BsonReaderPredicate TypeEndsWith(string v) => Query.BsonPredicateBuilder.EndsWith("type", v);

    /// <summary>Matches documents whose <c>Type</c> is null.</summary>
    public static BsonReaderPredicate TypeIsNull() => Query.BsonPredicateBuilder.IsNull("type");

    /// <summary>Matches documents whose <c>Type</c> is not null.</summary>
    public static BsonReaderPredicate TypeIsNotNull() => Query.BsonPredicateBuilder.IsNotNull("type");

    // ---- Status (String, indexed) ------------------------------------------------

    /// <summary>Matches documents whose <c>Status</c> equals <paramref name="v"/> (indexed: StrictNullHandling).</summary>
    public static IndexQueryPlan StatusEq(string v, IEnumerable<CollectionIndexInfo> indexes) =>
        Resolve(indexes, "Status")?.Exact(IndexKey.Create(v)) ?? IndexQueryPlan.Scan(Query.BsonPredicateBuilder.Eq<string>("status", v));

    /// <summary>Matches documents whose <c>Status</c> is greater than <paramref name="v"/> (indexed: StrictNullHandling).</summary>
    public static IndexQueryPlan StatusGt(string v, IEnumerable<CollectionIndexInfo> indexes) =>
        Resolve(indexes, "Status")
            ?.Range(IndexKey.Create(v), IndexKey.MaxKey)
            .And(Query.BsonPredicateBuilder.Gt<string>("status", v))
            ?? IndexQueryPlan.Scan(Query.BsonPredicateBuilder.Gt<string>("status", v));

    /// <summary>Matches documents whose <c>Status</c> is greater than or equal to <paramref name="v"/> (indexed: StrictNullHandling).</summary>
    public static IndexQueryPlan StatusGte(string v, IEnumerable<CollectionIndexInfo> indexes) =>
        Resolve(indexes, "Status")
            ?.Range(IndexKey.Create(v), IndexKey.MaxKey)
            ?? IndexQueryPlan.Scan(Query.BsonPredicateBuilder.Gte<string>("status", v));

    /// <summary>Matches documents whose <c>Status</c> is less than <paramref name="v"/> (indexed: StrictNullHandling).</summary>
    public static IndexQueryPlan StatusLt(string v, IEnumerable<CollectionIndexInfo> indexes) =>
        Resolve(indexes, "Status")
            ?.Range(IndexKey.MinKey, IndexKey.Create(v))
            .And(Query.BsonPredicateBuilder.Lt<string>("status", v))
            ?? IndexQueryPlan.Scan(Query.BsonPredicateBuilder.Lt<string>("status", v));

    /// <summary>Matches documents whose <c>Status</c> is less than or equal to <paramref name="v"/> (indexed: StrictNullHandling).</summary>
    public static IndexQueryPlan StatusLte(string v, IEnumerable<CollectionIndexInfo> indexes) =>
        Resolve(indexes, "Status")
            ?.Range(IndexKey.MinKey, IndexKey.Create(v))
            ?? IndexQueryPlan.Scan(Query.BsonPredicateBuilder.Lte<string>("status", v));

    /// <summary>Matches documents whose <c>Status</c> is between <paramref name="lo"/> and <paramref name="hi"/> (indexed: StrictNullHandling).</summary>
    public static IndexQueryPlan StatusBetween(string lo, string hi, IEnumerable<CollectionIndexInfo> indexes) =>
        Resolve(indexes, "Status")
            ?.Range(IndexKey.Create(lo), IndexKey.Create(hi))
            ?? IndexQueryPlan.Scan(Query.BsonPredicateBuilder.Between<string>("status", lo, hi));

    /// <summary>Matches documents whose <c>Status</c> is any of <paramref name="vs"/> (indexed: StrictNullHandling).</summary>
    public static IndexQueryPlan StatusIn(IEnumerable<string?> vs, IEnumerable<CollectionIndexInfo> indexes) =>
        Resolve(indexes, "Status")
            ?.In(vs.Select(v => IndexKey.Create(v)))
            ?? IndexQueryPlan.Scan(Query.BsonPredicateBuilder.In<string>("status", vs));

    // ---- Status (String, same-field string accel) ------------------------------------

    /// <summary>Matches documents whose <c>Status</c> contains <paramref name="v"/> (empty &gt; optimized).</summary>
    public static BsonReaderPredicate StatusContains(string v) => Query.BsonPredicateBuilder.Contains("status", v);

    /// <summary>Matches documents whose <c>Status</c> starts with <paramref name="v"/> (empty &gt; optimized).</summary>
    public static BsonReaderPredicate StatusStartsWith(string v) => Query.BsonPredicateBuilder.StartsWith("status", v);

    /// <summary>Matches documents whose <c>Status</c> ends with <paramref name="v"/> (empty &gt; optimized).</summary>
    public static BsonReaderPredicate StatusEndsWith(string v) => Query.BsonPredicateBuilder.EndsWith("status", v);

    /// <summary>Matches documents whose <c>Status</c> is null.</summary>
    public static BsonReaderPredicate StatusIsNull() => Query.BsonPredicateBuilder.IsNull("status");

    /// <summary>Matches documents whose <c>Status</c> is not null.</summary>
    public static BsonReaderPredicate StatusIsNotNull() => Query.BsonPredicateBuilder.IsNotNull("status");

    // ---- CustomerId (String, indexed) ------------------------------------------------

    /// <summary>Matches documents whose <c>CustomerId</c> equals <paramref name="v"/> (indexed: StrictNullHandling).</summary>
    public static IndexQueryPlan CustomerIdEq(string v, IEnumerable<CollectionIndexInfo> indexes) =>
        Resolve(indexes, "CustomerId")?.Exact(IndexKey.Create(v)) ?? IndexQueryPlan.Scan(Query.BsonPredicateBuilder.Eq<string>("customerid", v));

    /// <summary>Matches documents whose <c>CustomerId</c> is greater than <paramref name="v"/> (indexed: StrictNullHandling).</summary>
    public static IndexQueryPlan CustomerIdGt(string v, IEnumerable<CollectionIndexInfo> indexes) =>
        Resolve(indexes, "CustomerId")
            ?.Range(IndexKey.Create(v), IndexKey.MaxKey)
            .And(Query.BsonPredicateBuilder.Gt<string>("customerid", v))
            ?? IndexQueryPlan.Scan(Query.BsonPredicateBuilder.Gt<string>("customerid", v));

    /// <summary>Matches documents whose <c>CustomerId</c> is greater than or equal to <paramref name="v"/> (indexed: StrictNullHandling).</summary>
    public static IndexQueryPlan CustomerIdGte(string v, IEnumerable<CollectionIndexInfo> indexes) =>
        Resolve(indexes, "CustomerId")
            ?.Range(IndexKey.Create(v), IndexKey.MaxKey)
            ?? IndexQueryPlan.Scan(Query.BsonPredicateBuilder.Gte<string>("customerid", v));

    /// <summary>Matches documents whose <c>CustomerId</c> is less than <paramref name="v"/> (indexed: StrictNullHandling).</summary>
    public static IndexQueryPlan CustomerIdLt(string v, IEnumerable<CollectionIndexInfo> indexes) =>
        Resolve(indexes, "CustomerId")
            ?.Range(IndexKey.MinKey, IndexKey.Create(v))
            .And(Query.BsonPredicateBuilder.Lt<string>("customerid", v))
            ?? IndexQueryPlan.Scan(Query.BsonPredicateBuilder.Lt<string>("customerid", v));

    /// <summary>Matches documents whose <c>CustomerId</c> is less than or equal to <paramref name="v"/> (indexed: StrictNullHandling).</summary>
    public static IndexQueryPlan CustomerIdLte(string v, IEnumerable<CollectionIndexInfo> indexes) =>
        Resolve(indexes, "CustomerId")
            ?.Range(IndexKey.MinKey, IndexKey.Create(v))
            ?? IndexQueryPlan.Scan(Query.BsonPredicateBuilder.Lte<string>("customerid", v));

    /// <summary>Matches documents whose <c>CustomerId</c> is between <paramref name="lo"/> and <paramref name="hi"/> (indexed: StrictNullHandling).</summary>
    public static IndexQueryPlan CustomerIdBetween(string lo, string hi, IEnumerable<CollectionIndexInfo> indexes) =>
        Resolve(indexes, "CustomerId")
            ?.Range(IndexKey.Create(lo), IndexKey.Create(hi))
            ?? IndexQueryPlan.Scan(Query.BsonPredicateBuilder.Between<string>("customerid", lo, hi));

    /// <summary>Matches documents whose <c>CustomerId</c> is any of <paramref name="vs"/> (indexed: StrictNullHandling).</summary>
    public static IndexQueryPlan CustomerIdIn(IEnumerable<string?> vs, IEnumerable<CollectionIndexInfo> indexes) =>
        Resolve(indexes, "CustomerId")
            ?.In(vs.Select(v => IndexKey.Create(v)))
            ?? IndexQueryPlan.Scan(Query.BsonPredicateBuilder.In<string>("customerid", vs));

    // ---- CustomerId (String, same-field string accel) ------------------------------------

    /// <summary>Matches documents whose <c>CustomerId</c> contains <paramref name="v"/> (empty &gt; optimized).</summary>
    public static BsonReaderPredicate CustomerIdContains(string v) => Query.BsonPredicateBuilder.Contains("customerid", v);

    /// <summary>Matches documents whose <c>CustomerId</c> starts with <paramref name="v"/> (empty &gt; optimized).</summary>
    public static BsonReaderPredicate CustomerIdStartsWith(string v) => Query.BsonPredicateBuilder.StartsWith("customerid", v);

    /// <summary>Matches documents whose <c>CustomerId</c> ends with <paramref name="v"/> (empty &gt; optimized).</summary>
    public static BsonReaderPredicate CustomerIdEndsWith(string v) => Query.BsonPredicateBuilder.EndsWith("customerid", v);

    /// <summary>Matches documents whose <c>CustomerId</c> is null.</summary>
    public static BsonReaderPredicate CustomerIdIsNull() => Query.BsonPredicateBuilder.IsNull("customerid");

    /// <summary>Matches documents whose <c>CustomerId</c> is not null.</summary>
    public static BsonReaderPredicate CustomerIdIsNotNull() => Query.BsonPredicateBuilder.IsNotNull("customerid");

    // ---- CompanyId (String, logical default) ----------------------------------------------

    /// <summary>Matches documents whose <c>CompanyId</c> equals <paramref name="v"/>.</summary>
    public static BsonReaderPredicate CompanyIdEq(string v) => Query.BsonPredicateBuilder.Eq<string>("companyid", v);

    /// <summary>Matches documents whose <c>CompanyId</c> contains <paramref name="v"/> (empty &gt; optimized).</summary>
    public static BsonReaderPredicate CompanyIdContains(string v) => Query.BsonPredicateBuilder.Contains("companyid", v);

    /// <summary>Matches documents whose <c>CompanyId</c> starts with <paramref name="v"/> (empty &gt; optimized).</summary>
    public static BsonReaderPredicate CompanyIdStartsWith(string v) => Query.BsonPredicateBuilder.StartsWith("companyid", v);

    /// <summary>Matches documents whose <c>CompanyId</c> ends with <paramref name="v"/> (empty &gt; optimized).</summary>
    public static BsonReaderPredicate CompanyIdEndsWith(string v) => Query.BsonPredicateBuilder.EndsWith("companyid", v);

    /// <summary>Matches documents whose <c>CompanyId</c> is null.</summary>
    public static BsonReaderPredicate CompanyIdIsNull() => Query.BsonPredicateBuilder.IsNull("companyid");

    /// <summary>Matches documents whose <c>CompanyId</c> is not null.</summary>
    public static BsonReaderPredicate CompanyIdIsNotNull() => Query.BsonPredicateBuilder.IsNotNull("companyid");

    // ---- Number (String, logical default) ----------------------------------------------

    /// <summary>Matches documents whose <c>Number</c> equals <paramref name="v"/>.</summary>
    public static BsonReaderPredicate NumberEq(string v) => Query.BsonPredicateBuilder.Eq<string>("number", v);

    /// <summary>Matches documents whose <c>Number</c> contains <paramref name="v"/> (empty &gt; optimized).</summary>
    public static BsonReaderPredicate NumberContains(string v) => Query.BsonPredicateBuilder.Contains("number", v);

    /// <summary>Matches documents whose <c>Number</c> starts with <paramref name="v"/> (empty &gt; optimized).</summary>
    public static BsonReaderPredicate NumberStartsWith(string v) => Query.BsonPredicateBuilder.StartsWith("number", v);

    /// <summary>Matches documents whose <c>Number</c> ends with <paramref name="v"/> (empty &gt; optimized).</summary>
    public static BsonReaderPredicate NumberEndsWith(string v) => Query.BsonPredicateBuilder.EndsWith("number", v);

    /// <summary>Matches documents whose <c>Number</c> is null.</summary>
    public static BsonReaderPredicate NumberIsNull() => Query.BsonPredicateBuilder.IsNull("number");

    /// <summary>Matches documents whose <c>Number</c> is not null.</summary>
    public static BsonReaderPredicate NumberIsNotNull() => Query.BsonPredicateBuilder.IsNotNull("number");

    // ---- IssueDate (DateOnly, indexed) ----------------------------------------------

    /// <summary>Matches documents whose <c>IssueDate</c> equals <paramref name="v"/>.</summary>
    public static IndexQueryPlan IssueDateEq(DateOnly v, IEnumerable<CollectionIndexInfo> indexes) =>
        Resolve(indexes, "IssueDate")?.Exact(IndexKey.Create(v)) ?? IndexQueryPlan.Scan(Query.BsonPredicateBuilder.Eq<DateOnly>("issuedate", v));

    /// <summary>Matches documents whose <c>IssueDate</c> is greater than <paramref name="v"/>.</summary>
    public static IndexQueryPlan IssueDateGt(DateOnly v, IEnumerable<CollectionIndexInfo> indexes) =>
        Resolve(indexes, "IssueDate")
            ?.Range(IndexKey.Create(v), IndexKey.MaxKey)
            .And(Query.BsonPredicateBuilder.Gt<DateOnly>("issuedate", v))
            ?? IndexQueryPlan.Scan(Query.BsonPredicateBuilder.Gt<DateOnly>("issuedate", v));

    /// <summary>Matches documents whose <c>IssueDate</c> is greater than or equal to <paramref name="v"/>.</summary>
    public static IndexQueryPlan IssueDateGte(DateOnly v, IEnumerable<CollectionIndexInfo> indexes) =>
        Resolve(indexes, "IssueDate")
            ?.Range(IndexKey.Create(v), IndexKey.MaxKey)
            ?? IndexQueryPlan.Scan(Query.BsonPredicateBuilder.Gte<DateOnly>("issuedate", v));

    /// <summary>Matches documents whose <c>IssueDate</c> is less than <paramref name="v"/>.</summary>
    public static IndexQueryPlan IssueDateLt(DateOnly v, IEnumerable<CollectionIndexInfo> indexes) =>
        Resolve(indexes, "IssueDate")
            ?.Range(IndexKey.MinKey, IndexKey.Create(v))
            .And(Query.BsonPredicateBuilder.Lt<DateOnly>("issuedate", v))
            ?? IndexQueryPlan.Scan(Query.BsonPredicateBuilder.Lt<DateOnly>("issuedate", v));

    /// <summary>Matches documents whose <c>IssueDate</c> is less than or equal to <paramref name="v"/>.</summary>
    public static IndexQueryPlan IssueDateLte(DateOnly v, IEnumerable<CollectionIndexInfo> indexes) =>
        Resolve(indexes, "IssueDate")
            ?.Range(IndexKey.MinKey, IndexKey.Create(v))
            ?? IndexQueryPlan.Scan(Query.BsonPredicateBuilder.Lte<DateOnly>("issuedate", v));

    /// <summary>Matches documents whose <c>IssueDate</c> is between <paramref name="lo"/> and <paramref name="hi"/>.</summary>
    public static IndexQueryPlan IssueDateBetween(DateOnly lo, DateOnly hi, IEnumerable<CollectionIndexInfo> indexes) =>
        Resolve(indexes, "IssueDate")
            ?.Range(IndexKey.Create(lo), IndexKey.Create(hi))
            ?? IndexQueryPlan.Scan(Query.BsonPredicateBuilder.Between<DateOnly>("issuedate", lo, hi));

    /// <summary>Matches documents whose <c>IssueDate</c> is any of <paramref name="vs"/>.</summary>
    public static IndexQueryPlan IssueDateIn(IEnumerable<DateOnly> vs, IEnumerable<CollectionIndexInfo> indexes) =>
        Resolve(indexes, "IssueDate")
            ?.In(vs.Select(v => IndexKey.Create(v)))
            ?? IndexQueryPlan.Scan(Query.BsonPredicateBuilder.In<DateOnly>("issuedate", vs));

    /// <summary>
    /// This returns the earliest IssueDate. When a single-field BTree index on IssueDate exists,
    /// the smallest key is read from the start of the index, so the cost does not grow with the
    /// number of records. Otherwise a Min aggregate over "issuedate" is built, which visits every
    /// record. Both paths should give the same date. This method, together with IssueDateMax, takes
    /// IReadOnlyList instead of IEnumerable, but Resolve handles the two alike.
    /// </summary>
    public static IndexMinMax IssueDateMin(IReadOnlyList<CollectionIndexInfo> indexes) =>
        Resolve(indexes, "IssueDate")?.First()
            ?? IndexMinMax.Scan(Query.BsonAggregator.Min("issuedate"));

    /// <summary>
    /// This returns the latest IssueDate, and it mirrors IssueDateMin. Last reads the final key in
    /// the ordered BTree, which is the greatest date, and the fallback aggregates Max over
    /// "issuedate" by scanning all records. Used together, the two methods give the full range of
    /// issue dates. Each one resolves the index separately, so if the list holds two matching
    /// indexes, both calls still pick the same one because the list order does not change between
    /// them.
    /// </summary>
    public static IndexMinMax IssueDateMax(IReadOnlyList<CollectionIndexInfo> indexes) =>
        Resolve(indexes, "IssueDate")?.Last()
            ?? IndexMinMax.Scan(Query.BsonAggregator.Max("issuedate"));

    // ---- ReceiptDate (DateOnly?, logical default) ----------------------------------------------

    /// <summary>Matches documents whose <c>ReceiptDate</c> is null.</summary>
    public static BsonReaderPredicate ReceiptDateIsNull() => Query.BsonPredicateBuilder.IsNull("receiptdate");

    /// <summary>Matches documents whose <c>ReceiptDate</c> is not null.</summary>
    public static BsonReaderPredicate ReceiptDateHasValue() => Query.BsonPredicateBuilder.IsNotNull("receiptdate");

    /// <summary>Matches documents whose <c>ReceiptDate</c> equals <paramref name="v"/>.</summary>
    public static BsonReaderPredicate ReceiptDateEq(DateOnly v) => Query.BsonPredicateBuilder.Eq<DateOnly>("receiptdate", v);

    /// <summary>Matches documents whose <c>ReceiptDate</c> is greater than <paramref name="v"/>.</summary>
    public static BsonReaderPredicate ReceiptDateGt(DateOnly v) => Query.BsonPredicateBuilder.Gt<DateOnly>("receiptdate", v);

    /// <summary>Matches documents whose <c>ReceiptDate</c> is greater than or equal to <paramref name="v"/>.</summary>
    public static BsonReaderPredicate ReceiptDateGte(DateOnly v) => Query.BsonPredicateBuilder.Gte<DateOnly>("receiptdate", v);

    /// <summary>Matches documents whose <c>ReceiptDate</c> is less than <paramref name="v"/>.</summary>
    public static BsonReaderPredicate ReceiptDateLt(DateOnly v) => Query.BsonPredicateBuilder.Lt<DateOnly>("receiptdate", v);

    /// <summary>Matches documents whose <c>ReceiptDate</c> is less than or equal to <paramref name="v"/>.</summary>
    public static BsonReaderPredicate ReceiptDateLte(DateOnly v) => Query.BsonPredicateBuilder.Lte<DateOnly>("receiptdate", v);

    /// <summary>Matches documents whose <c>ReceiptDate</c> is between <paramref name="lo"/> and <paramref name="hi"/>.</summary>
    public static BsonReaderPredicate ReceiptDateBetween(DateOnly lo, DateOnly hi) => Query.BsonPredicateBuilder.Between<DateOnly>("receiptdate", lo, hi);

    /// <summary>Matches documents whose <c>ReceiptDate</c> is any of <paramref name="vs"/>.</summary>
    public static BsonReaderPredicate ReceiptDateIn(IEnumerable<DateOnly> vs) => Query.BsonPredicateBuilder.In<DateOnly>("receiptdate", vs);

    // ---- Currency (String, logical default) ----------------------------------------------

    /// <summary>Matches documents whose <c>Currency</c> equals <paramref name="v"/>.</summary>
    public static BsonReaderPredicate CurrencyEq(string v) => Query.BsonPredicateBuilder.Eq<string>("currency", v);

    /// <summary>Matches documents whose <c>Currency</c> contains <paramref name="v"/> (empty &gt; optimized).</summary>
    public static BsonReaderPredicate CurrencyContains(string v) => Query.BsonPredicateBuilder.Contains("currency", v);

    /// <summary>Matches documents whose <c>Currency</c> starts with <paramref name="v"/> (empty &gt; optimized).</summary>
    public static BsonReaderPredicate CurrencyStartsWith(string v) => Query.BsonPredicateBuilder.StartsWith("currency", v);

    /// <summary>Matches documents whose <c>Currency</c> ends with <paramref name="v"/> (empty &gt; optimized).</summary>
    public static BsonReaderPredicate CurrencyEndsWith(string v) => Query.BsonPredicateBuilder.EndsWith("currency", v);

    /// <summary>Matches documents whose <c>Currency</c> is null.</summary>
    public static BsonReaderPredicate CurrencyIsNull() => Query.BsonPredicateBuilder.IsNull("currency");

    /// <summary>Matches documents whose <c>Currency</c> is not null.</summary>
    public static BsonReaderPredicate CurrencyIsNotNull() => Query.BsonPredicateBuilder.IsNotNull("currency");

    // ---- Description (String, logical default) ----------------------------------------------

    /// <summary>Matches documents whose <c>Description</c> equals <paramref name="v"/>.</summary>
    public static BsonReaderPredicate DescriptionEq(string v) => Query.BsonPredicateBuilder.Eq<string>("description", v);

    /// <summary>Matches documents whose <c>Description</c> contains <paramref name="v"/> (empty &gt; optimized).</summary>
    public static BsonReaderPredicate DescriptionContains(string v) => Query.BsonPredicateBuilder.Contains("description", v);

    /// <summary>Matches documents whose <c>Description</c> starts with <paramref name="v"/> (empty &gt; optimized).</summary>
    public static BsonReaderPredicate DescriptionStartsWith(string v) => Query.BsonPredicateBuilder.StartsWith("description", v);

    /// <summary>Matches documents whose <c>Description</c> ends with <paramref name="v"/> (empty &gt; optimized).</summary>
    public static BsonReaderPredicate DescriptionEndsWith(string v) => Query.BsonPredicateBuilder.EndsWith("description", v);

    /// <summary>Matches documents whose <c>Description</c> is null.</summary>
    public static BsonReaderPredicate DescriptionIsNull() => Query.BsonPredicateBuilder.IsNull("description");

    /// <summary>Matches documents whose <c>Description</c> is not null.</summary>
    public static BsonReaderPredicate DescriptionIsNotNull() => Query.BsonPredicateBuilder.IsNotNull("description");

    // ---- CreatedAt (DateTime, logical default) ----------------------------------------------

    /// <summary>Matches documents whose <c>CreatedAt</c> equals <paramref name="v"/>.</summary>
    public static BsonReaderPredicate CreatedAtEq(DateTime v) => Query.BsonPredicateBuilder.Eq<DateTime>("createdat", v);

    /// <summary>Matches documents whose <c>CreatedAt</c> is greater than <paramref name="v"/>.</summary>
    public static BsonReaderPredicate CreatedAtGt(DateTime v) => Query.BsonPredicateBuilder.Gt<DateTime>("createdat", v);

    /// <summary>Matches documents whose <c>CreatedAt</c> is greater than or equal to <paramref name="v"/>.</summary>
    public static BsonReaderPredicate CreatedAtGte(DateTime v) => Query.BsonPredicateBuilder.Gte<DateTime>("createdat", v);

    /// <summary>Matches documents whose <c>CreatedAt</c> is less than <paramref name="v"/>.</summary>
    public static BsonReaderPredicate CreatedAtLt(DateTime v) => Query.BsonPredicateBuilder.Lt<DateTime>("createdat", v);

    /// <summary>Matches documents whose <c>CreatedAt</c> is less than or equal to <paramref name="v"/>.</summary>
    public static BsonReaderPredicate CreatedAtLte(DateTime v) => Query.BsonPredicateBuilder.Lte<DateTime>("createdat", v);

    /// <summary>Matches documents whose <c>CreatedAt</c> is between <paramref name="lo"/> and <paramref name="hi"/>.</summary>
    public static BsonReaderPredicate CreatedAtBetween(DateTime lo, DateTime hi) => Query.BsonPredicateBuilder.Between<DateTime>("createdat", lo, hi);

    /// <summary>Matches documents whose <c>CreatedAt</c> is any of <paramref name="vs"/>.</summary>
    public static BsonReaderPredicate CreatedAtIn(IEnumerable<DateTime> vs) => Query.BsonPredicateBuilder.In<DateTime>("createdat", vs);

    // ---- StampAmount (Decimal?, logical default) ----------------------------------------------

    /// <summary>Matches documents whose <c>StampAmount</c> is null.</summary>
    public static BsonReaderPredicate StampAmountIsNull() => Query.BsonPredicateBuilder.IsNull("stampamount");

    /// <summary>Matches documents whose <c>StampAmount</c> is not null.</summary>
    public static BsonReaderPredicate StampAmountHasValue() => Query.BsonPredicateBuilder.IsNotNull("stampamount");

    /// <summary>Matches documents whose <c>StampAmount</c> equals <paramref name="v"/>.</summary>
    public static BsonReaderPredicate StampAmountEq(decimal v) => Query.BsonPredicateBuilder.Eq<decimal>("stampamount", v);

    /// <summary>Matches documents whose <c>StampAmount</c> is greater than <paramref name="v"/>.</summary>
    public static BsonReaderPredicate StampAmountGt(decimal v) => Query.BsonPredicateBuilder.Gt<decimal>("stampamount", v);

    /// <summary>Matches documents whose <c>StampAmount</c> is greater than or equal to <paramref name="v"/>.</summary>
    public static BsonReaderPredicate StampAmountGte(decimal v) => Query.BsonPredicateBuilder.Gte<decimal>("stampamount", v);

    /// <summary>Matches documents whose <c>StampAmount</c> is less than <paramref name="v"/>.</summary>
    public static BsonReaderPredicate StampAmountLt(decimal v) => Query.BsonPredicateBuilder.Lt<decimal>("stampamount", v);

    /// <summary>Matches documents whose <c>StampAmount</c> is less than or equal to <paramref name="v"/>.</summary>
    public static BsonReaderPredicate StampAmountLte(decimal v) => Query.BsonPredicateBuilder.Lte<decimal>("stampamount", v);

    /// <summary>Matches documents whose <c>StampAmount</c> is between <paramref name="lo"/> and <paramref name="hi"/>.</summary>
    public static BsonReaderPredicate StampAmountBetween(decimal lo, decimal hi) => Query.BsonPredicateBuilder.Between<decimal>("stampamount", lo, hi);

    /// <summary>Matches documents whose <c>StampAmount</c> is any of <paramref name="vs"/>.</summary>
    public static BsonReaderPredicate StampAmountIn(IEnumerable<decimal> vs) => Query.BsonPredicateBuilder.In<decimal>("stampamount", vs);

    // ---- XmlContent (String, logical default) ----------------------------------------------

    /// <summary>Matches documents whose <c>XmlContent</c> equals <paramref name="v"/>.</summary>
    public static BsonReaderPredicate XmlContentEq(string v) => Query.BsonPredicateBuilder.Eq<string>("xmlcontent", v);

    /// <summary>Matches documents whose <c>XmlContent</c> contains <paramref name="v"/> (empty &gt; optimized).</summary>
    public static BsonReaderPredicate XmlContentContains(string v) => Query.BsonPredicateBuilder.Contains("xmlcontent", v);

    /// <summary>Matches documents whose <c>XmlContent</c> starts with <paramref name="v"/> (empty &gt; optimized).</summary>
    public static BsonReaderPredicate XmlContentStartsWith(string v) => Query.BsonPredicateBuilder.StartsWith("xmlcontent", v);

    /// <summary>Matches documents whose <c>XmlContent</c> ends with <paramref name="v"/> (empty &gt; optimized).</summary>
    public static BsonReaderPredicate XmlContentEndsWith(string v) => Query.BsonPredicateBuilder.EndsWith("xmlcontent", v);

    /// <summary>Matches documents whose <c>XmlContent</c> is null.</summary>
    public static BsonReaderPredicate XmlContentIsNull() => Query.BsonPredicateBuilder.IsNull("xmlcontent");

    /// <summary>Matches documents whose <c>XmlContent</c> is not null.</summary>
    public static BsonReaderPredicate XmlContentIsNotNull() => Query.BsonPredicateBuilder.IsNotNull("xmlcontent");

    // ---- EnqueuedSts (Boolean, logical default) ----------------------------------------------

    /// <summary>Matches documents whose <c>EnqueuedSts</c> equals <paramref name="v"/>.</summary>
    public static BsonReaderPredicate EnqueuedStsEq(bool v) => Query.BsonPredicateBuilder.Eq<bool>("enqueuedsts", v);

    /// <summary>Matches documents whose <c>EnqueuedSts</c> is greater than <paramref name="v"/>.</summary>
    public static BsonReaderPredicate EnqueuedStsGt(bool v) => Query.BsonPredicateBuilder.Gt<bool>("enqueuedsts", v);

    /// <summary>Matches documents whose <c>EnqueuedSts</c> is greater than or equal to <paramref name="v"/>.</summary>
    public static BsonReaderPredicate EnqueuedStsGte(bool v) => Query.BsonPredicateBuilder.Gte<bool>("enqueuedsts", v);

    /// <summary>Matches documents whose <c>EnqueuedSts</c> is less than <paramref name="v"/>.</summary>
    public static BsonReaderPredicate EnqueuedStsLt(bool v) => Query.BsonPredicateBuilder.Lt<bool>("enqueuedsts", v);

    /// <summary>Matches documents whose <c>EnqueuedSts</c> is less than or equal to <paramref name="v"/>.</summary>
    public static BsonReaderPredicate EnqueuedStsLte(bool v) => Query.BsonPredicateBuilder.Lte<bool>("enqueuedsts", v);

    /// <summary>Matches documents whose <c>EnqueuedSts</c> is between <paramref name="lo"/> and <paramref name="hi"/>.</summary>
    public static BsonReaderPredicate EnqueuedStsBetween(bool lo, bool hi) => Query.BsonPredicateBuilder.Between<bool>("enqueuedsts", lo, hi);

    /// <summary>Matches documents whose <c>EnqueuedSts</c> is any of <paramref name="vs"/>.</summary>
    public static BsonReaderPredicate EnqueuedStsIn(IEnumerable<bool> vs) => Query.BsonPredicateBuilder.In<bool>("enqueuedsts", vs);

    // ---------- helpers ----------

    private static IndexPlanBuilder? Resolve(IEnumerable<CollectionIndexInfo> indexes, string propertyPath)
    {
        // The sequence is enumerated again on every call, and once per call even when several
        // filters on the same collection are built together. If the caller passes a lazily
        // evaluated sequence, its source is read each time. Passing a materialised list avoids
        // repeating that work. A null argument is not checked here, so enumerating it throws.
        foreach (var info in indexes)
        {
            // Only BTree indexes are accepted because every caller depends on ordered keys. Range
            // walks the keys between two bounds, In looks up several keys, and First and Last in
            // IssueDateMin and IssueDateMax read the two ends of the key order. An index of any
            // other type falls through to the next entry, and if none qualifies the caller scans
            // the records.
            if (info.Type != IndexType.BTree) continue;
            // Only single-field indexes are used. A compound index, even one whose first path is
            // the requested field, is skipped. The plans built from the result treat the index key
            // as one value, as in Exact(IndexKey.Create(v)) and Range(IndexKey.Create(lo),
            // IndexKey.Create(hi)), and such a key would not line up with a multi-part key. An
            // index with zero paths is skipped here too, which also keeps the PropertyPaths[0]
            // access on the next line in range.
            if (info.PropertyPaths.Length != 1) continue;
            // The comparison ignores case because callers pass Pascal-case names such as "Status",
            // "CustomerId" and "IssueDate", while the scan predicates in the same methods use
            // lower-case field names such as "status". An index declared with either casing
            // therefore still matches. OrdinalIgnoreCase compares the characters directly without
            // culture rules, so the result is the same on every machine and under every thread
            // culture. If the comparison were made case-sensitive, an index stored under the
            // lower-case path would stop being found. Every query on that field would then fall
            // back to a full scan without any error.
            if (!info.PropertyPaths[0].Equals(propertyPath, System.StringComparison.OrdinalIgnoreCase)) continue;
            // The first index that qualifies wins, so if two BTree indexes cover the same single
            // field, the enumeration order of the indexes argument decides which one is used. A
            // new builder is created on every call and carries only the index name, so nothing is
            // cached between calls. Adding or dropping an index takes effect on the next call that
            // receives the updated list. In the callers, the strict Gt and Lt variants chain an
            // extra predicate onto the range, while Gte, Lte and Between do not. This shows the
            // range is taken to include its bounds. For example, StatusGt("B") reads keys from "B"
            // to MaxKey, and the added Gt predicate then drops records equal to "B". Any new
            // strict operator needs the same extra predicate, or records equal to the bound will
            // leak into the result.
            return new IndexPlanBuilder(info.Name);
        }
        // Null is the signal for the ?? operator in every caller to build a scan plan from the
        // equivalent field predicate. An empty indexes sequence, or one without a single-field
        // BTree index on the field, always leads here. The query result should be the same on
        // either path, but the cost differs: a scan reads every record.
        return null;
    }
}
