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
/// Auto-generated typed filter helpers for <see cref="TesseraSanitariaSettingsDocument"/>.
/// Provides compile-time-safe static methods for common query patterns on each property.
/// </summary>
public static class TesseraSanitariaSettingsDocumentFilter
{
    /// <summary>Creates an equality predicate for the IsTest property.</summary>
    public static BsonReaderPredicate IsTestEq(bool v) => BLite.Core.Query.BsonPredicateBuilder.Eq<bool>("istest", v);

    /// <summary>Creates a greater-than predicate for the IsTest property.</summary>
    public static BsonReaderPredicate IsTestGt(bool v) => BLite.Core.Query.BsonPredicateBuilder.Gt<bool>("istest", v);

    /// <summary>Creates a greater-than-or-equal predicate for the IsTest property.</summary>
    public static BsonReaderPredicate IsTestGte(bool v) => BLite.Core.Query.BsonPredicateBuilder.Gte<bool>("istest", v);

    /// <summary>Creates a less-than predicate for the IsTest property.</summary>
    public static BsonReaderPredicate IsTestLt(bool v) => BLite.Core.Query.BsonPredicateBuilder.Lt<bool>("istest", v);

    /// <summary>Creates a less-than-or-equal predicate for the IsTest property.</summary>
    public static BsonReaderPredicate IsTestLte(bool v) => BLite.Core.Query.BsonPredicateBuilder.Lte<bool>("istest", v);

    /// <summary>Creates a range predicate for the IsTest property.</summary>
    public static BsonReaderPredicate IsTestBetween(bool lo, bool hi) => BLite.Core.Query.BsonPredicateBuilder.Between<bool>("istest", lo, hi);

    /// <summary>Creates an IN predicate for the IsTest property.</summary>
    public static BsonReaderPredicate IsTestIn(IEnumerable<bool> vs) => BLite.Core.Query.BsonPredicateBuilder.In<bool>("istest", vs);

    /// <summary>Creates an equality predicate for the Username property.</summary>
    public static BsonReaderPredicate UsernameEq(string v) => BLite.Core.Query.BsonPredicateBuilder.Eq<string>("username", v);

    /// <summary>Creates a contains predicate for the Username property.</summary>
    public static BsonReaderPredicate UsernameContains(string v) => BLite.Core.Query.BsonPredicateBuilder.Contains("username", v);

    /// <summary>Creates a starts-with predicate for the Username property.</summary>
    public static BsonReaderPredicate UsernameStartsWith(string v) => BLite.Core.Query.BsonPredicateBuilder.StartsWith("username", v);

    /// <summary>Creates an ends-with predicate for the Username property.</summary>
    public static BsonReaderPredicate UsernameEndsWith(string v) => BLite.Core.Query.BsonPredicateBuilder.EndsWith("username", v);

    /// <summary>Creates an is-null predicate for the Username property.</summary>
    public static BsonReaderPredicate UsernameIsNull() => BLite.Core.Query.BsonPredicateBuilder.IsNull("username");

    /// <summary>Creates an is-not-null predicate for the Username property.</summary>
    public static BsonReaderPredicate UsernameIsNotNull() => BLite.Core.Query.BsonPredicateBuilder.IsNotNull("username");

    /// <summary>Creates an equality predicate for the Password property.</summary>
    public static BsonReaderPredicate PasswordEq(string v) => BLite.Core.Query.BsonPredicateBuilder.Eq<string>("password", v);

    /// <summary>Creates a contains predicate for the Password property.</summary>
    public static BsonReaderPredicate PasswordContains(string v) => BLite.Core.Query.BsonPredicateBuilder.Contains("password", v);

    /// <summary>Creates a starts-with predicate for the Password property.</summary>
    public static BsonReaderPredicate PasswordStartsWith(string v) => BLite.Core.Query.BsonPredicateBuilder.StartsWith("password", v);

    /// <summary>Creates an ends-with predicate for the Password property.</summary>
    public static BsonReaderPredicate PasswordEndsWith(string v) => BLite.Core.Query.BsonPredicateBuilder.EndsWith("password", v);

    /// <summary>Creates an is-null predicate for the Password property.</summary>
    public static BsonReaderPredicate PasswordIsNull() => BLite.Core.Query.BsonPredicateBuilder.IsNull("password");

    /// <summary>Creates an is-not-null predicate for the Password property.</summary>
    public static BsonReaderPredicate PasswordIsNotNull() => BLite.Core.Query.BsonPredicateBuilder.IsNotNull("password");

    /// <summary>Creates an equality predicate for the PinCode property.</summary>
    public static BsonReaderPredicate PinCodeEq(string v) => BLite.Core.Query.BsonPredicateBuilder.Eq<string>("pincode", v);

    /// <summary>Creates a contains predicate for the PinCode property.</summary>
    public static BsonReaderPredicate PinCodeContains(string v) => BLite.Core.Query.BsonPredicateBuilder.Contains("pincode", v);

    /// <summary>Creates a starts-with predicate for the PinCode property.</summary>
    public static BsonReaderPredicate PinCodeStartsWith(string v) => BLite.Core.Query.BsonPredicateBuilder.StartsWith("pincode", v);

    /// <summary>Creates an ends-with predicate for the PinCode property.</summary>
    public static BsonReaderPredicate PinCodeEndsWith(string v) => BLite.Core.Query.BsonPredicateBuilder.EndsWith("pincode", v);

    /// <summary>Creates an is-null predicate for the PinCode property.</summary>
    public static BsonReaderPredicate PinCodeIsNull() => BLite.Core.Query.BsonPredicateBuilder.IsNull("pincode");

    /// <summary>Creates an is-not-null predicate for the PinCode property.</summary>
    public static BsonReaderPredicate PinCodeIsNotNull() => BLite.Core.Query.BsonPredicateBuilder.IsNotNull("pincode");

    /// <summary>Creates an equality predicate for the OpzionaleEntratel property.</summary>
    public static BsonReaderPredicate OpzionaleEntratelEq(string v) => BLite.Core.Query.BsonPredicateBuilder.Eq<string>("opzionaleentratel", v);

    /// <summary>Creates a contains predicate for the OpzionaleEntratel property.</summary>
    public static BsonReaderPredicate OpzionaleEntratelContains(string v) => BLite.Core.Query.BsonPredicateBuilder.Contains("opzionaleentratel", v);

    /// <summary>Creates a starts-with predicate for the OpzionaleEntratel property.</summary>
    public static BsonReaderPredicate OpzionaleEntratelStartsWith(string v) => BLite.Core.Query.BsonPredicateBuilder.StartsWith("opzionaleentratel", v);

    /// <summary>Creates an ends-with predicate for the OpzionaleEntratel property.</summary>
    public static BsonReaderPredicate OpzionaleEntratelEndsWith(string v) => BLite.Core.Query.BsonPredicateBuilder.EndsWith("opzionaleentratel", v);

    /// <summary>Creates an is-null predicate for the OpzionaleEntratel property.</summary>
    public static BsonReaderPredicate OpzionaleEntratelIsNull() => BLite.Core.Query.BsonPredicateBuilder.IsNull("opzionaleentratel");

    /// <summary>Creates an is-not-null predicate for the OpzionaleEntratel property.</summary>
    public static BsonReaderPredicate OpzionaleEntratelIsNotNull() => BLite.Core.Query.BsonPredicateBuilder.IsNotNull("opzionaleentratel");
}
