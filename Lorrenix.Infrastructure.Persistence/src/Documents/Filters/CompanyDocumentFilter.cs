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
/// Auto-generated typed filter helpers for <see cref="CompanyDocument"/>.
/// Provides compile-time-safe static methods for common query patterns on each property.
/// </summary>
public static class CompanyDocumentFilter
{
    /// <summary>Creates an equality predicate for the CloudId property.</summary>
    public static BsonReaderPredicate CloudIdEq(string v) => BLite.Core.Query.BsonPredicateBuilder.Eq<string>("cloudid", v);

    /// <summary>Creates a contains predicate for the CloudId property.</summary>
    public static BsonReaderPredicate CloudIdContains(string v) => BLite.Core.Query.BsonPredicateBuilder.Contains("cloudid", v);

    /// <summary>Creates a starts-with predicate for the CloudId property.</summary>
    public static BsonReaderPredicate CloudIdStartsWith(string v) => BLite.Core.Query.BsonPredicateBuilder.StartsWith("cloudid", v);

    /// <summary>Creates an ends-with predicate for the CloudId property.</summary>
    public static BsonReaderPredicate CloudIdEndsWith(string v) => BLite.Core.Query.BsonPredicateBuilder.EndsWith("cloudid", v);

    /// <summary>Creates an is-null predicate for the CloudId property.</summary>
    public static BsonReaderPredicate CloudIdIsNull() => BLite.Core.Query.BsonPredicateBuilder.IsNull("cloudid");

    /// <summary>Creates an is-not-null predicate for the CloudId property.</summary>
    public static BsonReaderPredicate CloudIdIsNotNull() => BLite.Core.Query.BsonPredicateBuilder.IsNotNull("cloudid");

    /// <summary>Creates an is-null predicate for the CloudUpdatedAt property.</summary>
    public static BsonReaderPredicate CloudUpdatedAtIsNull() => BLite.Core.Query.BsonPredicateBuilder.IsNull("cloudupdatedat");

    /// <summary>Creates an is-not-null predicate for the CloudUpdatedAt property.</summary>
    public static BsonReaderPredicate CloudUpdatedAtHasValue() => BLite.Core.Query.BsonPredicateBuilder.IsNotNull("cloudupdatedat");

    /// <summary>Creates an equality predicate for the CloudUpdatedAt property.</summary>
    public static BsonReaderPredicate CloudUpdatedAtEq(DateTimeOffset v) => BLite.Core.Query.BsonPredicateBuilder.Eq<DateTimeOffset>("cloudupdatedat", v);

    /// <summary>Creates a greater-than predicate for the CloudUpdatedAt property.</summary>
    public static BsonReaderPredicate CloudUpdatedAtGt(DateTimeOffset v) => BLite.Core.Query.BsonPredicateBuilder.Gt<DateTimeOffset>("cloudupdatedat", v);

    /// <summary>Creates a greater-than-or-equal predicate for the CloudUpdatedAt property.</summary>
    public static BsonReaderPredicate CloudUpdatedAtGte(DateTimeOffset v) => BLite.Core.Query.BsonPredicateBuilder.Gte<DateTimeOffset>("cloudupdatedat", v);

    /// <summary>Creates a less-than predicate for the CloudUpdatedAt property.</summary>
    public static BsonReaderPredicate CloudUpdatedAtLt(DateTimeOffset v) => BLite.Core.Query.BsonPredicateBuilder.Lt<DateTimeOffset>("cloudupdatedat", v);

    /// <summary>Creates a less-than-or-equal predicate for the CloudUpdatedAt property.</summary>
    public static BsonReaderPredicate CloudUpdatedAtLte(DateTimeOffset v) => BLite.Core.Query.BsonPredicateBuilder.Lte<DateTimeOffset>("cloudupdatedat", v);

    /// <summary>Creates a range predicate for the CloudUpdatedAt property.</summary>
    public static BsonReaderPredicate CloudUpdatedAtBetween(DateTimeOffset lo, DateTimeOffset hi) => BLite.Core.Query.BsonPredicateBuilder.Between<DateTimeOffset>("cloudupdatedat", lo, hi);

    /// <summary>Creates an IN predicate for the CloudUpdatedAt property.</summary>
    public static BsonReaderPredicate CloudUpdatedAtIn(IEnumerable<DateTimeOffset> vs) => BLite.Core.Query.BsonPredicateBuilder.In<DateTimeOffset>("cloudupdatedat", vs);

    /// <summary>Creates an equality predicate for the LogoUri property.</summary>
    public static BsonReaderPredicate LogoUriEq(string v) => BLite.Core.Query.BsonPredicateBuilder.Eq<string>("logouri", v);

    /// <summary>Creates a contains predicate for the LogoUri property.</summary>
    public static BsonReaderPredicate LogoUriContains(string v) => BLite.Core.Query.BsonPredicateBuilder.Contains("logouri", v);

    /// <summary>Creates a starts-with predicate for the LogoUri property.</summary>
    public static BsonReaderPredicate LogoUriStartsWith(string v) => BLite.Core.Query.BsonPredicateBuilder.StartsWith("logouri", v);

    /// <summary>Creates an ends-with predicate for the LogoUri property.</summary>
    public static BsonReaderPredicate LogoUriEndsWith(string v) => BLite.Core.Query.BsonPredicateBuilder.EndsWith("logouri", v);

    /// <summary>Creates an is-null predicate for the LogoUri property.</summary>
    public static BsonReaderPredicate LogoUriIsNull() => BLite.Core.Query.BsonPredicateBuilder.IsNull("logouri");

    /// <summary>Creates an is-not-null predicate for the LogoUri property.</summary>
    public static BsonReaderPredicate LogoUriIsNotNull() => BLite.Core.Query.BsonPredicateBuilder.IsNotNull("logouri");

    /// <summary>Creates an equality predicate for the WebSite property.</summary>
    public static BsonReaderPredicate WebSiteEq(string v) => BLite.Core.Query.BsonPredicateBuilder.Eq<string>("website", v);

    /// <summary>Creates a contains predicate for the WebSite property.</summary>
    public static BsonReaderPredicate WebSiteContains(string v) => BLite.Core.Query.BsonPredicateBuilder.Contains("website", v);

    /// <summary>Creates a starts-with predicate for the WebSite property.</summary>
    public static BsonReaderPredicate WebSiteStartsWith(string v) => BLite.Core.Query.BsonPredicateBuilder.StartsWith("website", v);

    /// <summary>Creates an ends-with predicate for the WebSite property.</summary>
    public static BsonReaderPredicate WebSiteEndsWith(string v) => BLite.Core.Query.BsonPredicateBuilder.EndsWith("website", v);

    /// <summary>Creates an is-null predicate for the WebSite property.</summary>
    public static BsonReaderPredicate WebSiteIsNull() => BLite.Core.Query.BsonPredicateBuilder.IsNull("website");

    /// <summary>Creates an is-not-null predicate for the WebSite property.</summary>
    public static BsonReaderPredicate WebSiteIsNotNull() => BLite.Core.Query.BsonPredicateBuilder.IsNotNull("website");

    /// <summary>Creates an equality predicate for the DefaultSenderKey property.</summary>
    public static BsonReaderPredicate DefaultSenderKeyEq(string v) => BLite.Core.Query.BsonPredicateBuilder.Eq<string>("defaultsenderkey", v);

    /// <summary>Creates a contains predicate for the DefaultSenderKey property.</summary>
    public static BsonReaderPredicate DefaultSenderKeyContains(string v) => BLite.Core.Query.BsonPredicateBuilder.Contains("defaultsenderkey", v);

    /// <summary>Creates a starts-with predicate for the DefaultSenderKey property.</summary>
    public static BsonReaderPredicate DefaultSenderKeyStartsWith(string v) => BLite.Core.Query.BsonPredicateBuilder.StartsWith("defaultsenderkey", v);

    /// <summary>Creates an ends-with predicate for the DefaultSenderKey property.</summary>
    public static BsonReaderPredicate DefaultSenderKeyEndsWith(string v) => BLite.Core.Query.BsonPredicateBuilder.EndsWith("defaultsenderkey", v);

    /// <summary>Creates an is-null predicate for the DefaultSenderKey property.</summary>
    public static BsonReaderPredicate DefaultSenderKeyIsNull() => BLite.Core.Query.BsonPredicateBuilder.IsNull("defaultsenderkey");

    /// <summary>Creates an is-not-null predicate for the DefaultSenderKey property.</summary>
    public static BsonReaderPredicate DefaultSenderKeyIsNotNull() => BLite.Core.Query.BsonPredicateBuilder.IsNotNull("defaultsenderkey");
}
