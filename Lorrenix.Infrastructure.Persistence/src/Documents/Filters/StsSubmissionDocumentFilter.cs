using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Text.Json;
using System.Threading.Channels;
using BLite.Bson;
using BLite.Core.Collections;
using BLite.Core.Indexing;
using BLite.Core.Metadata;
using BLite.Core.Query.Filter;
using BLite.Core.Storage;
using BLite.Core.Transactions;
using Lorrenix.Infrastructure.Persistence.Documents;
using Lorrenix.Infrastructure.Persistence.Context;
using Lorrenix.Domain.Catalog;
using Lorrenix.Domain.Customers;
using Lorrenix.Domain.Companies;
using Lorrenix.Domain.PatientFiles;
using Lorrenix.Domain.Appointments;
using Lorrenix.Domain.Invoices;
using Lorrenix.Domain.Privacy.Consents;
using Lorrenix.Domain.Privacy.Audit;

namespace Lorrenix.Infrastructure.Persistence.Documents.Filters;

/// <summary>
/// Auto-generated typed filter helpers for <see cref="StsSubmissionDocument"/>.
/// Provides compile-time-safe static methods for common query patterns on each property.
/// </summary>
public static class StsSubmissionDocumentFilter
{
    /// <summary>Creates an equality predicate for the InvoiceId property.</summary>
    public static BsonReaderPredicate InvoiceIdEq(string v) => BLite.Core.Query.BsonPredicateBuilder.Eq<string>("invoiceid", v);

    /// <summary>Creates a contains predicate for the InvoiceId property.</summary>
    public static BsonReaderPredicate InvoiceIdContains(string v) => BLite.Core.Query.BsonPredicateBuilder.Contains("invoiceid", v);

    /// <summary>Creates a starts-with predicate for the InvoiceId property.</summary>
    public static BsonReaderPredicate InvoiceIdStartsWith(string v) => BLite.Core.Query.BsonPredicateBuilder.StartsWith("invoiceid", v);

    /// <summary>Creates an ends-with predicate for the InvoiceId property.</summary>
    public static BsonReaderPredicate InvoiceIdEndsWith(string v) => BLite.Core.Query.BsonPredicateBuilder.EndsWith("invoiceid", v);

    /// <summary>Creates an is-null predicate for the InvoiceId property.</summary>
    public static BsonReaderPredicate InvoiceIdIsNull() => BLite.Core.Query.BsonPredicateBuilder.IsNull("invoiceid");

    /// <summary>Creates an is-not-null predicate for the InvoiceId property.</summary>
    public static BsonReaderPredicate InvoiceIdIsNotNull() => BLite.Core.Query.BsonPredicateBuilder.IsNotNull("invoiceid");

    /// <summary>Creates an equality predicate for the InvoiceNumber property.</summary>
    public static BsonReaderPredicate InvoiceNumberEq(string v) => BLite.Core.Query.BsonPredicateBuilder.Eq<string>("invoicenumber", v);

    /// <summary>Creates a contains predicate for the InvoiceNumber property.</summary>
    public static BsonReaderPredicate InvoiceNumberContains(string v) => BLite.Core.Query.BsonPredicateBuilder.Contains("invoicenumber", v);

    /// <summary>Creates a starts-with predicate for the InvoiceNumber property.</summary>
    public static BsonReaderPredicate InvoiceNumberStartsWith(string v) => BLite.Core.Query.BsonPredicateBuilder.StartsWith("invoicenumber", v);

    /// <summary>Creates an ends-with predicate for the InvoiceNumber property.</summary>
    public static BsonReaderPredicate InvoiceNumberEndsWith(string v) => BLite.Core.Query.BsonPredicateBuilder.EndsWith("invoicenumber", v);

    /// <summary>Creates an is-null predicate for the InvoiceNumber property.</summary>
    public static BsonReaderPredicate InvoiceNumberIsNull() => BLite.Core.Query.BsonPredicateBuilder.IsNull("invoicenumber");

    /// <summary>Creates an is-not-null predicate for the InvoiceNumber property.</summary>
    public static BsonReaderPredicate InvoiceNumberIsNotNull() => BLite.Core.Query.BsonPredicateBuilder.IsNotNull("invoicenumber");

    /// <summary>Creates an equality predicate for the IssueDate property.</summary>
    public static BsonReaderPredicate IssueDateEq(DateOnly v) => BLite.Core.Query.BsonPredicateBuilder.Eq<DateOnly>("issuedate", v);

    /// <summary>Creates a greater-than predicate for the IssueDate property.</summary>
    public static BsonReaderPredicate IssueDateGt(DateOnly v) => BLite.Core.Query.BsonPredicateBuilder.Gt<DateOnly>("issuedate", v);

    /// <summary>Creates a greater-than-or-equal predicate for the IssueDate property.</summary>
    public static BsonReaderPredicate IssueDateGte(DateOnly v) => BLite.Core.Query.BsonPredicateBuilder.Gte<DateOnly>("issuedate", v);

    /// <summary>Creates a less-than predicate for the IssueDate property.</summary>
    public static BsonReaderPredicate IssueDateLt(DateOnly v) => BLite.Core.Query.BsonPredicateBuilder.Lt<DateOnly>("issuedate", v);

    /// <summary>Creates a less-than-or-equal predicate for the IssueDate property.</summary>
    public static BsonReaderPredicate IssueDateLte(DateOnly v) => BLite.Core.Query.BsonPredicateBuilder.Lte<DateOnly>("issuedate", v);

    /// <summary>Creates a range predicate for the IssueDate property.</summary>
    public static BsonReaderPredicate IssueDateBetween(DateOnly lo, DateOnly hi) => BLite.Core.Query.BsonPredicateBuilder.Between<DateOnly>("issuedate", lo, hi);

    /// <summary>Creates an IN predicate for the IssueDate property.</summary>
    public static BsonReaderPredicate IssueDateIn(IEnumerable<DateOnly> vs) => BLite.Core.Query.BsonPredicateBuilder.In<DateOnly>("issuedate", vs);

    /// <summary>Creates an equality predicate for the CustomerName property.</summary>
    public static BsonReaderPredicate CustomerNameEq(string v) => BLite.Core.Query.BsonPredicateBuilder.Eq<string>("customername", v);

    /// <summary>Creates a contains predicate for the CustomerName property.</summary>
    public static BsonReaderPredicate CustomerNameContains(string v) => BLite.Core.Query.BsonPredicateBuilder.Contains("customername", v);

    /// <summary>Creates a starts-with predicate for the CustomerName property.</summary>
    public static BsonReaderPredicate CustomerNameStartsWith(string v) => BLite.Core.Query.BsonPredicateBuilder.StartsWith("customername", v);

    /// <summary>Creates an ends-with predicate for the CustomerName property.</summary>
    public static BsonReaderPredicate CustomerNameEndsWith(string v) => BLite.Core.Query.BsonPredicateBuilder.EndsWith("customername", v);

    /// <summary>Creates an is-null predicate for the CustomerName property.</summary>
    public static BsonReaderPredicate CustomerNameIsNull() => BLite.Core.Query.BsonPredicateBuilder.IsNull("customername");

    /// <summary>Creates an is-not-null predicate for the CustomerName property.</summary>
    public static BsonReaderPredicate CustomerNameIsNotNull() => BLite.Core.Query.BsonPredicateBuilder.IsNotNull("customername");

    /// <summary>Creates an equality predicate for the CustomerCf property.</summary>
    public static BsonReaderPredicate CustomerCfEq(string v) => BLite.Core.Query.BsonPredicateBuilder.Eq<string>("customercf", v);

    /// <summary>Creates a contains predicate for the CustomerCf property.</summary>
    public static BsonReaderPredicate CustomerCfContains(string v) => BLite.Core.Query.BsonPredicateBuilder.Contains("customercf", v);

    /// <summary>Creates a starts-with predicate for the CustomerCf property.</summary>
    public static BsonReaderPredicate CustomerCfStartsWith(string v) => BLite.Core.Query.BsonPredicateBuilder.StartsWith("customercf", v);

    /// <summary>Creates an ends-with predicate for the CustomerCf property.</summary>
    public static BsonReaderPredicate CustomerCfEndsWith(string v) => BLite.Core.Query.BsonPredicateBuilder.EndsWith("customercf", v);

    /// <summary>Creates an is-null predicate for the CustomerCf property.</summary>
    public static BsonReaderPredicate CustomerCfIsNull() => BLite.Core.Query.BsonPredicateBuilder.IsNull("customercf");

    /// <summary>Creates an is-not-null predicate for the CustomerCf property.</summary>
    public static BsonReaderPredicate CustomerCfIsNotNull() => BLite.Core.Query.BsonPredicateBuilder.IsNotNull("customercf");

    /// <summary>Creates an equality predicate for the TotalAmount property.</summary>
    public static BsonReaderPredicate TotalAmountEq(decimal v) => BLite.Core.Query.BsonPredicateBuilder.Eq<decimal>("totalamount", v);

    /// <summary>Creates a greater-than predicate for the TotalAmount property.</summary>
    public static BsonReaderPredicate TotalAmountGt(decimal v) => BLite.Core.Query.BsonPredicateBuilder.Gt<decimal>("totalamount", v);

    /// <summary>Creates a greater-than-or-equal predicate for the TotalAmount property.</summary>
    public static BsonReaderPredicate TotalAmountGte(decimal v) => BLite.Core.Query.BsonPredicateBuilder.Gte<decimal>("totalamount", v);

    /// <summary>Creates a less-than predicate for the TotalAmount property.</summary>
    public static BsonReaderPredicate TotalAmountLt(decimal v) => BLite.Core.Query.BsonPredicateBuilder.Lt<decimal>("totalamount", v);

    /// <summary>Creates a less-than-or-equal predicate for the TotalAmount property.</summary>
    public static BsonReaderPredicate TotalAmountLte(decimal v) => BLite.Core.Query.BsonPredicateBuilder.Lte<decimal>("totalamount", v);

    /// <summary>Creates a range predicate for the TotalAmount property.</summary>
    public static BsonReaderPredicate TotalAmountBetween(decimal lo, decimal hi) => BLite.Core.Query.BsonPredicateBuilder.Between<decimal>("totalamount", lo, hi);

    /// <summary>Creates an IN predicate for the TotalAmount property.</summary>
    public static BsonReaderPredicate TotalAmountIn(IEnumerable<decimal> vs) => BLite.Core.Query.BsonPredicateBuilder.In<decimal>("totalamount", vs);

    /// <summary>Creates an equality predicate for the Status property.</summary>
    public static BsonReaderPredicate StatusEq(string v) => BLite.Core.Query.BsonPredicateBuilder.Eq<string>("status", v);

    /// <summary>Creates a contains predicate for the Status property.</summary>
    public static BsonReaderPredicate StatusContains(string v) => BLite.Core.Query.BsonPredicateBuilder.Contains("status", v);

    /// <summary>Creates a starts-with predicate for the Status property.</summary>
    public static BsonReaderPredicate StatusStartsWith(string v) => BLite.Core.Query.BsonPredicateBuilder.StartsWith("status", v);

    /// <summary>Creates an ends-with predicate for the Status property.</summary>
    public static BsonReaderPredicate StatusEndsWith(string v) => BLite.Core.Query.BsonPredicateBuilder.EndsWith("status", v);

    /// <summary>Creates an is-null predicate for the Status property.</summary>
    public static BsonReaderPredicate StatusIsNull() => BLite.Core.Query.BsonPredicateBuilder.IsNull("status");

    /// <summary>Creates an is-not-null predicate for the Status property.</summary>
    public static BsonReaderPredicate StatusIsNotNull() => BLite.Core.Query.BsonPredicateBuilder.IsNotNull("status");

    /// <summary>Creates an equality predicate for the ProtocolloSts property.</summary>
    public static BsonReaderPredicate ProtocolloStsEq(string v) => BLite.Core.Query.BsonPredicateBuilder.Eq<string>("protocollosts", v);

    /// <summary>Creates a contains predicate for the ProtocolloSts property.</summary>
    public static BsonReaderPredicate ProtocolloStsContains(string v) => BLite.Core.Query.BsonPredicateBuilder.Contains("protocollosts", v);

    /// <summary>Creates a starts-with predicate for the ProtocolloSts property.</summary>
    public static BsonReaderPredicate ProtocolloStsStartsWith(string v) => BLite.Core.Query.BsonPredicateBuilder.StartsWith("protocollosts", v);

    /// <summary>Creates an ends-with predicate for the ProtocolloSts property.</summary>
    public static BsonReaderPredicate ProtocolloStsEndsWith(string v) => BLite.Core.Query.BsonPredicateBuilder.EndsWith("protocollosts", v);

    /// <summary>Creates an is-null predicate for the ProtocolloSts property.</summary>
    public static BsonReaderPredicate ProtocolloStsIsNull() => BLite.Core.Query.BsonPredicateBuilder.IsNull("protocollosts");

    /// <summary>Creates an is-not-null predicate for the ProtocolloSts property.</summary>
    public static BsonReaderPredicate ProtocolloStsIsNotNull() => BLite.Core.Query.BsonPredicateBuilder.IsNotNull("protocollosts");

    /// <summary>Creates an is-null predicate for the SentAtUtc property.</summary>
    public static BsonReaderPredicate SentAtUtcIsNull() => BLite.Core.Query.BsonPredicateBuilder.IsNull("sentatutc");

    /// <summary>Creates an is-not-null predicate for the SentAtUtc property.</summary>
    public static BsonReaderPredicate SentAtUtcHasValue() => BLite.Core.Query.BsonPredicateBuilder.IsNotNull("sentatutc");

    /// <summary>Creates an equality predicate for the SentAtUtc property.</summary>
    public static BsonReaderPredicate SentAtUtcEq(DateTime v) => BLite.Core.Query.BsonPredicateBuilder.Eq<DateTime>("sentatutc", v);

    /// <summary>Creates a greater-than predicate for the SentAtUtc property.</summary>
    public static BsonReaderPredicate SentAtUtcGt(DateTime v) => BLite.Core.Query.BsonPredicateBuilder.Gt<DateTime>("sentatutc", v);

    /// <summary>Creates a greater-than-or-equal predicate for the SentAtUtc property.</summary>
    public static BsonReaderPredicate SentAtUtcGte(DateTime v) => BLite.Core.Query.BsonPredicateBuilder.Gte<DateTime>("sentatutc", v);

    /// <summary>Creates a less-than predicate for the SentAtUtc property.</summary>
    public static BsonReaderPredicate SentAtUtcLt(DateTime v) => BLite.Core.Query.BsonPredicateBuilder.Lt<DateTime>("sentatutc", v);

    /// <summary>Creates a less-than-or-equal predicate for the SentAtUtc property.</summary>
    public static BsonReaderPredicate SentAtUtcLte(DateTime v) => BLite.Core.Query.BsonPredicateBuilder.Lte<DateTime>("sentatutc", v);

    /// <summary>Creates a range predicate for the SentAtUtc property.</summary>
    public static BsonReaderPredicate SentAtUtcBetween(DateTime lo, DateTime hi) => BLite.Core.Query.BsonPredicateBuilder.Between<DateTime>("sentatutc", lo, hi);

    /// <summary>Creates an IN predicate for the SentAtUtc property.</summary>
    public static BsonReaderPredicate SentAtUtcIn(IEnumerable<DateTime> vs) => BLite.Core.Query.BsonPredicateBuilder.In<DateTime>("sentatutc", vs);

    /// <summary>Creates an equality predicate for the FailureReason property.</summary>
    public static BsonReaderPredicate FailureReasonEq(string v) => BLite.Core.Query.BsonPredicateBuilder.Eq<string>("failurereason", v);

    /// <summary>Creates a contains predicate for the FailureReason property.</summary>
    public static BsonReaderPredicate FailureReasonContains(string v) => BLite.Core.Query.BsonPredicateBuilder.Contains("failurereason", v);

    /// <summary>Creates a starts-with predicate for the FailureReason property.</summary>
    public static BsonReaderPredicate FailureReasonStartsWith(string v) => BLite.Core.Query.BsonPredicateBuilder.StartsWith("failurereason", v);

    /// <summary>Creates an ends-with predicate for the FailureReason property.</summary>
    public static BsonReaderPredicate FailureReasonEndsWith(string v) => BLite.Core.Query.BsonPredicateBuilder.EndsWith("failurereason", v);

    /// <summary>Creates an is-null predicate for the FailureReason property.</summary>
    public static BsonReaderPredicate FailureReasonIsNull() => BLite.Core.Query.BsonPredicateBuilder.IsNull("failurereason");

    /// <summary>Creates an is-not-null predicate for the FailureReason property.</summary>
    public static BsonReaderPredicate FailureReasonIsNotNull() => BLite.Core.Query.BsonPredicateBuilder.IsNotNull("failurereason");

    /// <summary>Creates an equality predicate for the EnqueuedAtUtc property.</summary>
    public static BsonReaderPredicate EnqueuedAtUtcEq(DateTime v) => BLite.Core.Query.BsonPredicateBuilder.Eq<DateTime>("enqueuedatutc", v);

    /// <summary>Creates a greater-than predicate for the EnqueuedAtUtc property.</summary>
    public static BsonReaderPredicate EnqueuedAtUtcGt(DateTime v) => BLite.Core.Query.BsonPredicateBuilder.Gt<DateTime>("enqueuedatutc", v);

    /// <summary>Creates a greater-than-or-equal predicate for the EnqueuedAtUtc property.</summary>
    public static BsonReaderPredicate EnqueuedAtUtcGte(DateTime v) => BLite.Core.Query.BsonPredicateBuilder.Gte<DateTime>("enqueuedatutc", v);

    /// <summary>Creates a less-than predicate for the EnqueuedAtUtc property.</summary>
    public static BsonReaderPredicate EnqueuedAtUtcLt(DateTime v) => BLite.Core.Query.BsonPredicateBuilder.Lt<DateTime>("enqueuedatutc", v);

    /// <summary>Creates a less-than-or-equal predicate for the EnqueuedAtUtc property.</summary>
    public static BsonReaderPredicate EnqueuedAtUtcLte(DateTime v) => BLite.Core.Query.BsonPredicateBuilder.Lte<DateTime>("enqueuedatutc", v);

    /// <summary>Creates a range predicate for the EnqueuedAtUtc property.</summary>
    public static BsonReaderPredicate EnqueuedAtUtcBetween(DateTime lo, DateTime hi) => BLite.Core.Query.BsonPredicateBuilder.Between<DateTime>("enqueuedatutc", lo, hi);

    /// <summary>Creates an IN predicate for the EnqueuedAtUtc property.</summary>
    public static BsonReaderPredicate EnqueuedAtUtcIn(IEnumerable<DateTime> vs) => BLite.Core.Query.BsonPredicateBuilder.In<DateTime>("enqueuedatutc", vs);
}
