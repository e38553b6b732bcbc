using System;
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
/// Auto-generated typed filter helpers for <see cref="AccountantSettingsDocument"/>.
/// Provides compile-time-safe static methods for common query patterns on each property.
/// </summary>
public static class AccountantSettingsDocumentFilter
{
    /// <summary>Creates an equality predicate for the Email property.</summary>
    public static BsonReaderPredicate EmailEq(string v) => BLite.Core.Query.BsonPredicateBuilder.Eq<string>("email", v);

    /// <summary>Creates a contains predicate for the Email property.</summary>
    public static BsonReaderPredicate EmailContains(string v) => BLite.Core.Query.BsonPredicateBuilder.Contains("email", v);

    /// <summary>Creates a starts-with predicate for the Email property.</summary>
    public static BsonReaderPredicate EmailStartsWith(string v) => BLite.Core.Query.BsonPredicateBuilder.StartsWith("email", v);

    /// <summary>Creates an ends-with predicate for the Email property.</summary>
    public static BsonReaderPredicate EmailEndsWith(string v) => BLite.Core.Query.BsonPredicateBuilder.EndsWith("email", v);

    /// <summary>Creates an is-null predicate for the Email property.</summary>
    public static BsonReaderPredicate EmailIsNull() => BLite.Core.Query.BsonPredicateBuilder.IsNull("email");

    /// <summary>Creates an is-not-null predicate for the Email property.</summary>
    public static BsonReaderPredicate EmailIsNotNull() => BLite.Core.Query.BsonPredicateBuilder.IsNotNull("email");
}
