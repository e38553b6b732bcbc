/*
 * Four static classes, each building BsonReaderPredicate scan filters for one kind of stored
 * document by passing a fixed lowercase field name and the caller's value straight to
 * BsonPredicateBuilder. No method here looks at indexes or holds any state, so every predicate is
 * checked by reading documents during a scan, and callers combine the results themselves. Every
 * numeric or DateTime field gets Eq, Gt, Gte, Lt, Lte, Between and In. Every string field gets Eq,
 * Contains, StartsWith, EndsWith, IsNull and IsNotNull. Only InactivityTimeoutSeconds and
 * CompletedAt also get IsNull and HasValue pairs.
 */
using BLite.Bson;
using BLite.Core;
using BLite.Core.Indexing;
using BLite.Core.Query;
using System;
using System.Collections.Generic;

namespace Lorrenix.Infrastructure.Persistence.Documents.Filters;

/// <summary>
/// The single field here is read as a long. Besides value comparisons it has IsNull and HasValue,
/// so callers can tell documents with no timeout apart from documents holding any number.
/// </summary>
public static class OperatorsModuleSettingsDocumentFilter
{
    // ------- scan predicates (every property) -------

    public static BsonReaderPredicate InactivityTimeoutSecondsIsNull() => BsonPredicateBuilder.IsNull("inactivitytimeoutseconds");
    /// <summary>
    /// HasValue is the IsNotNull test under a nullable-style name. It is the counterpart of
    /// InactivityTimeoutSecondsIsNull above.
    /// </summary>
    public static BsonReaderPredicate InactivityTimeoutSecondsHasValue() => BsonPredicateBuilder.IsNotNull("inactivitytimeoutseconds");
    /// <summary>
    /// The generic argument is long, so an int argument such as 300 widens implicitly before it
    /// reaches the builder.
    /// </summary>
    public static BsonReaderPredicate InactivityTimeoutSecondsEq(long v) => BsonPredicateBuilder.Eq<long>("inactivitytimeoutseconds", v);
    /// <summary>
    /// Gt is strict: InactivityTimeoutSecondsGt(300) leaves out a document holding exactly 300,
    /// while the Gte form below keeps it.
    /// </summary>
    public static BsonReaderPredicate InactivityTimeoutSecondsGt(long v) => BsonPredicateBuilder.Gt<long>("inactivitytimeoutseconds", v);
    public static BsonReaderPredicate InactivityTimeoutSecondsGte(long v) => BsonPredicateBuilder.Gte<long>("inactivitytimeoutseconds", v);
    /// <summary>
    /// Lt is strict in the same way Gt is. Use Lte when the bound value itself should match.
    /// </summary>
    public static BsonReaderPredicate InactivityTimeoutSecondsLt(long v) => BsonPredicateBuilder.Lt<long>("inactivitytimeoutseconds", v);
    public static BsonReaderPredicate InactivityTimeoutSecondsLte(long v) => BsonPredicateBuilder.Lte<long>("inactivitytimeoutseconds", v);
    /// <summary>
    /// The lower bound comes first. For example, InactivityTimeoutSecondsBetween(60, 600) passes 60
    /// as lo and 600 as hi.
    /// </summary>
    public static BsonReaderPredicate InactivityTimeoutSecondsBetween(long lo, long hi) => BsonPredicateBuilder.Between<long>("inactivitytimeoutseconds", lo, hi);
    /// <summary>
    /// The sequence is handed to the builder as given and is not copied or checked for duplicates
    /// here.
    /// </summary>
    public static BsonReaderPredicate InactivityTimeoutSecondsIn(IEnumerable<long> vs) => BsonPredicateBuilder.In<long>("inactivitytimeoutseconds", vs);
}

/// <summary>
/// Two string fields and one int field. The int field has no null predicates, so it can only be
/// filtered by value.
/// </summary>
public static class AppointmentsModuleSettingsDocumentFilter
{
    // ------- scan predicates (every property) -------

    public static BsonReaderPredicate AppointmentLabelEq(string v) => BsonPredicateBuilder.Eq<string>("appointmentlabel", v);
    /// <summary>
    /// The substring is passed on unchanged. Any case folding or culture handling is left to
    /// BsonPredicateBuilder.
    /// </summary>
    public static BsonReaderPredicate AppointmentLabelContains(string v) => BsonPredicateBuilder.Contains("appointmentlabel", v);
    public static BsonReaderPredicate AppointmentLabelStartsWith(string v) => BsonPredicateBuilder.StartsWith("appointmentlabel", v);
    public static BsonReaderPredicate AppointmentLabelEndsWith(string v) => BsonPredicateBuilder.EndsWith("appointmentlabel", v);
    public static BsonReaderPredicate AppointmentLabelIsNull() => BsonPredicateBuilder.IsNull("appointmentlabel");
    public static BsonReaderPredicate AppointmentLabelIsNotNull() => BsonPredicateBuilder.IsNotNull("appointmentlabel");
    /// <summary>
    /// This field is compared as int, not long as in the class above, so the argument must fit an
    /// int.
    /// </summary>
    public static BsonReaderPredicate DefaultDurationMinutesEq(int v) => BsonPredicateBuilder.Eq<int>("defaultdurationminutes", v);
    public static BsonReaderPredicate DefaultDurationMinutesGt(int v) => BsonPredicateBuilder.Gt<int>("defaultdurationminutes", v);
    public static BsonReaderPredicate DefaultDurationMinutesGte(int v) => BsonPredicateBuilder.Gte<int>("defaultdurationminutes", v);
    public static BsonReaderPredicate DefaultDurationMinutesLt(int v) => BsonPredicateBuilder.Lt<int>("defaultdurationminutes", v);
    public static BsonReaderPredicate DefaultDurationMinutesLte(int v) => BsonPredicateBuilder.Lte<int>("defaultdurationminutes", v);
    /// <summary>
    /// For example, DefaultDurationMinutesBetween(15, 60) passes 15 as the lower bound and 60 as
    /// the upper one.
    /// </summary>
    public static BsonReaderPredicate DefaultDurationMinutesBetween(int lo, int hi) => BsonPredicateBuilder.Between<int>("defaultdurationminutes", lo, hi);
    public static BsonReaderPredicate DefaultDurationMinutesIn(IEnumerable<int> vs) => BsonPredicateBuilder.In<int>("defaultdurationminutes", vs);
    /// <summary>
    /// The grouping mode is stored and compared as text, so callers pass the string form of the
    /// mode rather than any typed value.
    /// </summary>
    public static BsonReaderPredicate DefaultPlannerGroupingModeEq(string v) => BsonPredicateBuilder.Eq<string>("defaultplannergroupingmode", v);
    public static BsonReaderPredicate DefaultPlannerGroupingModeContains(string v) => BsonPredicateBuilder.Contains("defaultplannergroupingmode", v);
    public static BsonReaderPredicate DefaultPlannerGroupingModeStartsWith(string v) => BsonPredicateBuilder.StartsWith("defaultplannergroupingmode", v);
    public static BsonReaderPredicate DefaultPlannerGroupingModeEndsWith(string v) => BsonPredicateBuilder.EndsWith("defaultplannergroupingmode", v);
    /// <summary>
    /// IsNull matches documents where the grouping mode field is null or absent, as decided by
    /// BsonPredicateBuilder.IsNull.
    /// </summary>
    public static BsonReaderPredicate DefaultPlannerGroupingModeIsNull() => BsonPredicateBuilder.IsNull("defaultplannergroupingmode");
    public static BsonReaderPredicate DefaultPlannerGroupingModeIsNotNull() => BsonPredicateBuilder.IsNotNull("defaultplannergroupingmode");
}

/// <summary>
/// Two string fields, each with the same six text and null predicates.
/// </summary>
public static class BodyChartCustomViewDocumentFilter
{
    // ------- scan predicates (every property) -------

    public static BsonReaderPredicate NameEq(string v) => BsonPredicateBuilder.Eq<string>("name", v);
    public static BsonReaderPredicate NameContains(string v) => BsonPredicateBuilder.Contains("name", v);
    public static BsonReaderPredicate NameStartsWith(string v) => BsonPredicateBuilder.StartsWith("name", v);
    public static BsonReaderPredicate NameEndsWith(string v) => BsonPredicateBuilder.EndsWith("name", v);
    public static BsonReaderPredicate NameIsNull() => BsonPredicateBuilder.IsNull("name");
    public static BsonReaderPredicate NameIsNotNull() => BsonPredicateBuilder.IsNotNull("name");
    /// <summary>
    /// The image file name is matched as plain text. EndsWith with a suffix such as ".png" filters
    /// by extension.
    /// </summary>
    public static BsonReaderPredicate ImageFileNameEq(string v) => BsonPredicateBuilder.Eq<string>("imagefilename", v);
    public static BsonReaderPredicate ImageFileNameContains(string v) => BsonPredicateBuilder.Contains("imagefilename", v);
    public static BsonReaderPredicate ImageFileNameStartsWith(string v) => BsonPredicateBuilder.StartsWith("imagefilename", v);
    public static BsonReaderPredicate ImageFileNameEndsWith(string v) => BsonPredicateBuilder.EndsWith("imagefilename", v);
    public static BsonReaderPredicate ImageFileNameIsNull() => BsonPredicateBuilder.IsNull("imagefilename");
    public static BsonReaderPredicate ImageFileNameIsNotNull() => BsonPredicateBuilder.IsNotNull("imagefilename");
}

/// <summary>
/// Six string fields and two DateTime fields. RequestedAt only has value comparisons, while
/// CompletedAt also has IsNull and HasValue, so open and finished requests can be separated.
/// </summary>
public static class PrivacySignatureRequestDocumentFilter
{
    // ------- scan predicates (every property) -------

    public static BsonReaderPredicate CustomerIdEq(string v) => BsonPredicateBuilder.Eq<string>("customerid", v);
    public static BsonReaderPredicate CustomerIdContains(string v) => BsonPredicateBuilder.Contains("customerid", v);
    public static BsonReaderPredicate CustomerIdStartsWith(string v) => BsonPredicateBuilder.StartsWith("customerid", v);
    public static BsonReaderPredicate CustomerIdEndsWith(string v) => BsonPredicateBuilder.EndsWith("customerid", v);
    public static BsonReaderPredicate CustomerIdIsNull() => BsonPredicateBuilder.IsNull("customerid");
    public static BsonReaderPredicate CustomerIdIsNotNull() => BsonPredicateBuilder.IsNotNull("customerid");
    /// <summary>
    /// The external request id is another plain string field, with the same six predicates as
    /// CustomerId.
    /// </summary>
    public static BsonReaderPredicate ExternalRequestIdEq(string v) => BsonPredicateBuilder.Eq<string>("externalrequestid", v);
    public static BsonReaderPredicate ExternalRequestIdContains(string v) => BsonPredicateBuilder.Contains("externalrequestid", v);
    public static BsonReaderPredicate ExternalRequestIdStartsWith(string v) => BsonPredicateBuilder.StartsWith("externalrequestid", v);
    public static BsonReaderPredicate ExternalRequestIdEndsWith(string v) => BsonPredicateBuilder.EndsWith("externalrequestid", v);
    public static BsonReaderPredicate ExternalRequestIdIsNull() => BsonPredicateBuilder.IsNull("externalrequestid");
    public static BsonReaderPredicate ExternalRequestIdIsNotNull() => BsonPredicateBuilder.IsNotNull("externalrequestid");
    /// <summary>
    /// The signer URL field is filtered as text. StartsWith with a scheme and host prefix selects
    /// links pointing at one place.
    /// </summary>
    public static BsonReaderPredicate SignerUrlEq(string v) => BsonPredicateBuilder.Eq<string>("signerurl", v);
    public static BsonReaderPredicate SignerUrlContains(string v) => BsonPredicateBuilder.Contains("signerurl", v);
    public static BsonReaderPredicate SignerUrlStartsWith(string v) => BsonPredicateBuilder.StartsWith("signerurl", v);
    public static BsonReaderPredicate SignerUrlEndsWith(string v) => BsonPredicateBuilder.EndsWith("signerurl", v);
    public static BsonReaderPredicate SignerUrlIsNull() => BsonPredicateBuilder.IsNull("signerurl");
    public static BsonReaderPredicate SignerUrlIsNotNull() => BsonPredicateBuilder.IsNotNull("signerurl");
    /// <summary>
    /// The status is stored as a string, so StatusEq compares exact text rather than a typed value.
    /// </summary>
    public static BsonReaderPredicate StatusEq(string v) => BsonPredicateBuilder.Eq<string>("status", v);
    public static BsonReaderPredicate StatusContains(string v) => BsonPredicateBuilder.Contains("status", v);
    public static BsonReaderPredicate StatusStartsWith(string v) => BsonPredicateBuilder.StartsWith("status", v);
    public static BsonReaderPredicate StatusEndsWith(string v) => BsonPredicateBuilder.EndsWith("status", v);
    public static BsonReaderPredicate StatusIsNull() => BsonPredicateBuilder.IsNull("status");
    public static BsonReaderPredicate StatusIsNotNull() => BsonPredicateBuilder.IsNotNull("status");
    /// <summary>
    /// RequestedAt has no IsNull or HasValue pair here. These predicates compare a DateTime value
    /// using the builder's DateTime handling.
    /// </summary>
    public static BsonReaderPredicate RequestedAtEq(DateTime v) => BsonPredicateBuilder.Eq<DateTime>("requestedat", v);
    public static BsonReaderPredicate RequestedAtGt(DateTime v) => BsonPredicateBuilder.Gt<DateTime>("requestedat", v);
    public static BsonReaderPredicate RequestedAtGte(DateTime v) => BsonPredicateBuilder.Gte<DateTime>("requestedat", v);
    public static BsonReaderPredicate RequestedAtLt(DateTime v) => BsonPredicateBuilder.Lt<DateTime>("requestedat", v);
    public static BsonReaderPredicate RequestedAtLte(DateTime v) => BsonPredicateBuilder.Lte<DateTime>("requestedat", v);
    /// <summary>
    /// A time window passes its start as lo and its end as hi, for example the start and end of one
    /// day.
    /// </summary>
    public static BsonReaderPredicate RequestedAtBetween(DateTime lo, DateTime hi) => BsonPredicateBuilder.Between<DateTime>("requestedat", lo, hi);
    public static BsonReaderPredicate RequestedAtIn(IEnumerable<DateTime> vs) => BsonPredicateBuilder.In<DateTime>("requestedat", vs);
    /// <summary>
    /// Matches requests with no completion time. Together with CompletedAtHasValue below, it splits
    /// pending requests from finished ones.
    /// </summary>
    public static BsonReaderPredicate CompletedAtIsNull() => BsonPredicateBuilder.IsNull("completedat");
    public static BsonReaderPredicate CompletedAtHasValue() => BsonPredicateBuilder.IsNotNull("completedat");
    public static BsonReaderPredicate CompletedAtEq(DateTime v) => BsonPredicateBuilder.Eq<DateTime>("completedat", v);
    /// <summary>
    /// CompletedAtGt(t) is strict, so a request completed exactly at t is left out. Use
    /// CompletedAtGte to include it.
    /// </summary>
    public static BsonReaderPredicate CompletedAtGt(DateTime v) => BsonPredicateBuilder.Gt<DateTime>("completedat", v);
    public static BsonReaderPredicate CompletedAtGte(DateTime v) => BsonPredicateBuilder.Gte<DateTime>("completedat", v);
    public static BsonReaderPredicate CompletedAtLt(DateTime v) => BsonPredicateBuilder.Lt<DateTime>("completedat", v);
    public static BsonReaderPredicate CompletedAtLte(DateTime v) => BsonPredicateBuilder.Lte<DateTime>("completedat", v);
    public static BsonReaderPredicate CompletedAtBetween(DateTime lo, DateTime hi) => BsonPredicateBuilder.Between<DateTime>("completedat", lo, hi);
    /// <summary>
    /// Each DateTime in the set is passed as given to BsonPredicateBuilder.In.
    /// </summary>
    public static BsonReaderPredicate CompletedAtIn(IEnumerable<DateTime> vs) => BsonPredicateBuilder.In<DateTime>("completedat", vs);
    /// <summary>
    /// The signed document path is matched as text. StartsWith with a folder prefix selects
    /// documents stored under that folder.
    /// </summary>
    public static BsonReaderPredicate SignedDocumentPathEq(string v) => BsonPredicateBuilder.Eq<string>("signeddocumentpath", v);
    public static BsonReaderPredicate SignedDocumentPathContains(string v) => BsonPredicateBuilder.Contains("signeddocumentpath", v);
    public static BsonReaderPredicate SignedDocumentPathStartsWith(string v) => BsonPredicateBuilder.StartsWith("signeddocumentpath", v);
    public static BsonReaderPredicate SignedDocumentPathEndsWith(string v) => BsonPredicateBuilder.EndsWith("signeddocumentpath", v);
    public static BsonReaderPredicate SignedDocumentPathIsNull() => BsonPredicateBuilder.IsNull("signeddocumentpath");
    public static BsonReaderPredicate SignedDocumentPathIsNotNull() => BsonPredicateBuilder.IsNotNull("signeddocumentpath");
    /// <summary>
    /// Notes behave like the other string fields. NotesContains is the free-text search option
    /// here.
    /// </summary>
    public static BsonReaderPredicate NotesEq(string v) => BsonPredicateBuilder.Eq<string>("notes", v);
    public static BsonReaderPredicate NotesContains(string v) => BsonPredicateBuilder.Contains("notes", v);
    public static BsonReaderPredicate NotesStartsWith(string v) => BsonPredicateBuilder.StartsWith("notes", v);
    public static BsonReaderPredicate NotesEndsWith(string v) => BsonPredicateBuilder.EndsWith("notes", v);
    public static BsonReaderPredicate NotesIsNull() => BsonPredicateBuilder.IsNull("notes");
    public static BsonReaderPredicate NotesIsNotNull() => BsonPredicateBuilder.IsNotNull("notes");
}
