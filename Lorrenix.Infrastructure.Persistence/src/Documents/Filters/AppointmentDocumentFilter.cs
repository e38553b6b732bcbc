/*
 * Builds query filters over stored appointment documents, naming each field by its lowercase
 * stored name, such as "startticks". Five fields get methods that take the collection's index
 * list: SubjectLinkedCustomerId, BillingCustomerId, StartTicks, EndTicks and Outcome. These
 * methods call Resolve, and when it finds a single-path B-tree index on the property they return
 * an index plan built from an exact key, a key range or a key set. With no such index they fall
 * back to IndexQueryPlan.Scan with the equivalent BSON predicate. All other filters, including
 * text matching on those same indexed strings, are plain BsonReaderPredicate values, and the
 * Min/Max helpers follow the same index-or-scan choice.
 */
using BLite.Bson;
using BLite.Core.Indexing;
using BLite.Core.Query;

namespace Lorrenix.Infrastructure.Persistence.Documents.Filters;

/// <summary>
/// Holds no fields, so each method depends only on its arguments and on the index list passed in,
/// and results can be built and combined in any order.
/// </summary>
public static class AppointmentDocumentFilter
{
    /// <summary>
    /// Equality on the stored "subjectdisplayname" string. No index lookup is attempted for this
    /// field here, so the result is only a per-document predicate.
    /// </summary>
    public static BsonReaderPredicate SubjectDisplayNameEq(string v) => BsonPredicateBuilder.Eq<string>("subjectdisplayname", v);

    /// <summary>
    /// Substring, prefix and suffix tests on the display name are each forwarded unchanged to the
    /// predicate builder with the same field name.
    /// </summary>
    public static BsonReaderPredicate SubjectDisplayNameContains(string v) => BsonPredicateBuilder.Contains("subjectdisplayname", v);

    public static BsonReaderPredicate SubjectDisplayNameStartsWith(string v) => BsonPredicateBuilder.StartsWith("subjectdisplayname", v);

    public static BsonReaderPredicate SubjectDisplayNameEndsWith(string v) => BsonPredicateBuilder.EndsWith("subjectdisplayname", v);

    /// <summary>
    /// IsNull and IsNotNull take no value and test only the field itself.
    /// </summary>
    public static BsonReaderPredicate SubjectDisplayNameIsNull() => BsonPredicateBuilder.IsNull("subjectdisplayname");

    public static BsonReaderPredicate SubjectDisplayNameIsNotNull() => BsonPredicateBuilder.IsNotNull("subjectdisplayname");

    /// <summary>
    /// The phone field gets the same six string filters as the display name, all as plain
    /// predicates on "subjectphone".
    /// </summary>
    public static BsonReaderPredicate SubjectPhoneEq(string v) => BsonPredicateBuilder.Eq<string>("subjectphone", v);

    public static BsonReaderPredicate SubjectPhoneContains(string v) => BsonPredicateBuilder.Contains("subjectphone", v);

    public static BsonReaderPredicate SubjectPhoneStartsWith(string v) => BsonPredicateBuilder.StartsWith("subjectphone", v);

    public static BsonReaderPredicate SubjectPhoneEndsWith(string v) => BsonPredicateBuilder.EndsWith("subjectphone", v);

    public static BsonReaderPredicate SubjectPhoneIsNull() => BsonPredicateBuilder.IsNull("subjectphone");

    public static BsonReaderPredicate SubjectPhoneIsNotNull() => BsonPredicateBuilder.IsNotNull("subjectphone");

    /// <summary>
    /// The email field follows the same pattern on "subjectemail", with no index-based variant.
    /// </summary>
    public static BsonReaderPredicate SubjectEmailEq(string v) => BsonPredicateBuilder.Eq<string>("subjectemail", v);

    public static BsonReaderPredicate SubjectEmailContains(string v) => BsonPredicateBuilder.Contains("subjectemail", v);

    public static BsonReaderPredicate SubjectEmailStartsWith(string v) => BsonPredicateBuilder.StartsWith("subjectemail", v);

    public static BsonReaderPredicate SubjectEmailEndsWith(string v) => BsonPredicateBuilder.EndsWith("subjectemail", v);

    public static BsonReaderPredicate SubjectEmailIsNull() => BsonPredicateBuilder.IsNull("subjectemail");

    public static BsonReaderPredicate SubjectEmailIsNotNull() => BsonPredicateBuilder.IsNotNull("subjectemail");

    /// <summary>
    /// With a matching index, Exact looks up the single key made from v. With none, Scan wraps the
    /// same equality as a predicate, so both branches encode one condition and only the evaluation
    /// path differs.
    /// </summary>
    public static IndexQueryPlan SubjectLinkedCustomerIdEq(string v, IEnumerable<CollectionIndexInfo> indexes) => Resolve(indexes, @"SubjectLinkedCustomerId")?.Exact(IndexKey.Create<string>(v)) ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Eq<string>("subjectlinkedcustomerid", v));

    /// <summary>
    /// Uses the same range as Gte, from v up to IndexKey.MaxKey, and chains a Gt predicate with
    /// And. Because Gte uses this range unfiltered, the range includes keys equal to v, and the
    /// added predicate drops them. Example: with keys "a", "b", "c" and v = "b", the range covers
    /// "b" and "c", and the predicate leaves only "c".
    /// </summary>
    public static IndexQueryPlan SubjectLinkedCustomerIdGt(string v, IEnumerable<CollectionIndexInfo> indexes) => Resolve(indexes, @"SubjectLinkedCustomerId")?.Range(IndexKey.Create<string>(v), IndexKey.MaxKey).And(BsonPredicateBuilder.Gt<string>("subjectlinkedcustomerid", v)) ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Gt<string>("subjectlinkedcustomerid", v));

    /// <summary>
    /// The range from v to MaxKey is used as is, since Gte needs the keys equal to v; the fallback
    /// scan uses Gte.
    /// </summary>
    public static IndexQueryPlan SubjectLinkedCustomerIdGte(string v, IEnumerable<CollectionIndexInfo> indexes) => Resolve(indexes, @"SubjectLinkedCustomerId")?.Range(IndexKey.Create<string>(v), IndexKey.MaxKey) ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Gte<string>("subjectlinkedcustomerid", v));

    /// <summary>
    /// Mirror of Gt: the range runs from IndexKey.MinKey up to v, and And with a Lt predicate
    /// removes keys equal to v that the range still holds.
    /// </summary>
    public static IndexQueryPlan SubjectLinkedCustomerIdLt(string v, IEnumerable<CollectionIndexInfo> indexes) => Resolve(indexes, @"SubjectLinkedCustomerId")?.Range(IndexKey.MinKey, IndexKey.Create<string>(v)).And(BsonPredicateBuilder.Lt<string>("subjectlinkedcustomerid", v)) ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Lt<string>("subjectlinkedcustomerid", v));

    /// <summary>
    /// Same range as Lt but with no added predicate, so keys equal to v stay in the result.
    /// </summary>
    public static IndexQueryPlan SubjectLinkedCustomerIdLte(string v, IEnumerable<CollectionIndexInfo> indexes) => Resolve(indexes, @"SubjectLinkedCustomerId")?.Range(IndexKey.MinKey, IndexKey.Create<string>(v)) ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Lte<string>("subjectlinkedcustomerid", v));

    /// <summary>
    /// lo and hi become the two ends of one range, the same bound shape Gte and Lte use, with no
    /// extra predicate; the fallback is the Between predicate. The order of lo and hi is not
    /// checked here.
    /// </summary>
    public static IndexQueryPlan SubjectLinkedCustomerIdBetween(string lo, string hi, IEnumerable<CollectionIndexInfo> indexes) => Resolve(indexes, @"SubjectLinkedCustomerId")?.Range(IndexKey.Create<string>(lo), IndexKey.Create<string>(hi)) ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Between<string>("subjectlinkedcustomerid", lo, hi));

    /// <summary>
    /// Each value becomes its own index key, and In looks them all up. In the index branch, Select
    /// maps vs lazily, and a null vs makes Select throw ArgumentNullException.
    /// </summary>
    public static IndexQueryPlan SubjectLinkedCustomerIdIn(IEnumerable<string> vs, IEnumerable<CollectionIndexInfo> indexes) => Resolve(indexes, @"SubjectLinkedCustomerId")?.In(vs.Select(V => IndexKey.Create<string>(V))) ?? IndexQueryPlan.Scan(BsonPredicateBuilder.In<string>("subjectlinkedcustomerid", vs));

    /// <summary>
    /// Text matching has no index form here, so this field's Contains, StartsWith and EndsWith are
    /// only per-document predicates, even though its comparisons above can use an index.
    /// </summary>
    public static BsonReaderPredicate SubjectLinkedCustomerIdContains(string v) => BsonPredicateBuilder.Contains("subjectlinkedcustomerid", v);

    public static BsonReaderPredicate SubjectLinkedCustomerIdStartsWith(string v) => BsonPredicateBuilder.StartsWith("subjectlinkedcustomerid", v);

    public static BsonReaderPredicate SubjectLinkedCustomerIdEndsWith(string v) => BsonPredicateBuilder.EndsWith("subjectlinkedcustomerid", v);

    /// <summary>
    /// The null tests on this string field are likewise plain predicates, never index plans.
    /// </summary>
    public static BsonReaderPredicate SubjectLinkedCustomerIdIsNull() => BsonPredicateBuilder.IsNull("subjectlinkedcustomerid");

    public static BsonReaderPredicate SubjectLinkedCustomerIdIsNotNull() => BsonPredicateBuilder.IsNotNull("subjectlinkedcustomerid");

    /// <summary>
    /// Same index-or-scan pattern as SubjectLinkedCustomerId, with keys created as Guid and matched
    /// against an index on "BillingCustomerId".
    /// </summary>
    public static IndexQueryPlan BillingCustomerIdEq(Guid v, IEnumerable<CollectionIndexInfo> indexes) => Resolve(indexes, @"BillingCustomerId")?.Exact(IndexKey.Create<Guid>(v)) ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Eq<Guid>("billingcustomerid", v));

    /// <summary>
    /// Gt and Lt keep the same extra And predicate as the string version, because the range bounds
    /// include v.
    /// </summary>
    public static IndexQueryPlan BillingCustomerIdGt(Guid v, IEnumerable<CollectionIndexInfo> indexes) => Resolve(indexes, @"BillingCustomerId")?.Range(IndexKey.Create<Guid>(v), IndexKey.MaxKey).And(BsonPredicateBuilder.Gt<Guid>("billingcustomerid", v)) ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Gt<Guid>("billingcustomerid", v));

    public static IndexQueryPlan BillingCustomerIdGte(Guid v, IEnumerable<CollectionIndexInfo> indexes) => Resolve(indexes, @"BillingCustomerId")?.Range(IndexKey.Create<Guid>(v), IndexKey.MaxKey) ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Gte<Guid>("billingcustomerid", v));

    public static IndexQueryPlan BillingCustomerIdLt(Guid v, IEnumerable<CollectionIndexInfo> indexes) => Resolve(indexes, @"BillingCustomerId")?.Range(IndexKey.MinKey, IndexKey.Create<Guid>(v)).And(BsonPredicateBuilder.Lt<Guid>("billingcustomerid", v)) ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Lt<Guid>("billingcustomerid", v));

    public static IndexQueryPlan BillingCustomerIdLte(Guid v, IEnumerable<CollectionIndexInfo> indexes) => Resolve(indexes, @"BillingCustomerId")?.Range(IndexKey.MinKey, IndexKey.Create<Guid>(v)) ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Lte<Guid>("billingcustomerid", v));

    public static IndexQueryPlan BillingCustomerIdBetween(Guid lo, Guid hi, IEnumerable<CollectionIndexInfo> indexes) => Resolve(indexes, @"BillingCustomerId")?.Range(IndexKey.Create<Guid>(lo), IndexKey.Create<Guid>(hi)) ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Between<Guid>("billingcustomerid", lo, hi));

    /// <summary>
    /// Each Guid in vs is turned into a separate index key when an index exists; otherwise In
    /// receives vs directly.
    /// </summary>
    public static IndexQueryPlan BillingCustomerIdIn(IEnumerable<Guid> vs, IEnumerable<CollectionIndexInfo> indexes) => Resolve(indexes, @"BillingCustomerId")?.In(vs.Select(V => IndexKey.Create<Guid>(V))) ?? IndexQueryPlan.Scan(BsonPredicateBuilder.In<Guid>("billingcustomerid", vs));

    /// <summary>
    /// With an index, the builder's First() supplies the minimum. Without one, a scan aggregates
    /// BsonAggregator.Min over "billingcustomerid". Takes IReadOnlyList, which Resolve only
    /// enumerates.
    /// </summary>
    public static IndexMinMax BillingCustomerIdMin(IReadOnlyList<CollectionIndexInfo> indexes) => Resolve(indexes, @"BillingCustomerId")?.First() ?? IndexMinMax.Scan(BsonAggregator.Min("billingcustomerid"));

    /// <summary>
    /// Counterpart of Min: the builder's Last() when indexed, otherwise a scan with
    /// BsonAggregator.Max.
    /// </summary>
    public static IndexMinMax BillingCustomerIdMax(IReadOnlyList<CollectionIndexInfo> indexes) => Resolve(indexes, @"BillingCustomerId")?.Last() ?? IndexMinMax.Scan(BsonAggregator.Max("billingcustomerid"));

    /// <summary>
    /// For this Guid field the null tests are named IsNull and HasValue, and HasValue maps to
    /// IsNotNull.
    /// </summary>
    public static BsonReaderPredicate BillingCustomerIdIsNull() => BsonPredicateBuilder.IsNull("billingcustomerid");

    public static BsonReaderPredicate BillingCustomerIdHasValue() => BsonPredicateBuilder.IsNotNull("billingcustomerid");

    /// <summary>
    /// Start times are stored as long ticks, so time filters become numeric key lookups and ranges
    /// with the same index-or-scan choice.
    /// </summary>
    public static IndexQueryPlan StartTicksEq(long v, IEnumerable<CollectionIndexInfo> indexes) => Resolve(indexes, @"StartTicks")?.Exact(IndexKey.Create<long>(v)) ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Eq<long>("startticks", v));

    /// <summary>
    /// The strict lower bound again reuses the inclusive range and filters out ticks equal to v
    /// with a Gt predicate.
    /// </summary>
    public static IndexQueryPlan StartTicksGt(long v, IEnumerable<CollectionIndexInfo> indexes) => Resolve(indexes, @"StartTicks")?.Range(IndexKey.Create<long>(v), IndexKey.MaxKey).And(BsonPredicateBuilder.Gt<long>("startticks", v)) ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Gt<long>("startticks", v));

    public static IndexQueryPlan StartTicksGte(long v, IEnumerable<CollectionIndexInfo> indexes) => Resolve(indexes, @"StartTicks")?.Range(IndexKey.Create<long>(v), IndexKey.MaxKey) ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Gte<long>("startticks", v));

    public static IndexQueryPlan StartTicksLt(long v, IEnumerable<CollectionIndexInfo> indexes) => Resolve(indexes, @"StartTicks")?.Range(IndexKey.MinKey, IndexKey.Create<long>(v)).And(BsonPredicateBuilder.Lt<long>("startticks", v)) ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Lt<long>("startticks", v));

    public static IndexQueryPlan StartTicksLte(long v, IEnumerable<CollectionIndexInfo> indexes) => Resolve(indexes, @"StartTicks")?.Range(IndexKey.MinKey, IndexKey.Create<long>(v)) ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Lte<long>("startticks", v));

    /// <summary>
    /// Example: StartTicksBetween(a, b, indexes) with a StartTicks index reads only the keys from a
    /// through b, while without one every document is checked with the Between predicate.
    /// </summary>
    public static IndexQueryPlan StartTicksBetween(long lo, long hi, IEnumerable<CollectionIndexInfo> indexes) => Resolve(indexes, @"StartTicks")?.Range(IndexKey.Create<long>(lo), IndexKey.Create<long>(hi)) ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Between<long>("startticks", lo, hi));

    /// <summary>
    /// Each tick value becomes its own key, so the index branch does point lookups rather than one
    /// range.
    /// </summary>
    public static IndexQueryPlan StartTicksIn(IEnumerable<long> vs, IEnumerable<CollectionIndexInfo> indexes) => Resolve(indexes, @"StartTicks")?.In(vs.Select(V => IndexKey.Create<long>(V))) ?? IndexQueryPlan.Scan(BsonPredicateBuilder.In<long>("startticks", vs));

    /// <summary>
    /// The earliest start comes from the index's First() when indexed; otherwise a scan computes
    /// Min over "startticks".
    /// </summary>
    public static IndexMinMax StartTicksMin(IReadOnlyList<CollectionIndexInfo> indexes) => Resolve(indexes, @"StartTicks")?.First() ?? IndexMinMax.Scan(BsonAggregator.Min("startticks"));

    /// <summary>
    /// The latest start comes from Last() when indexed; otherwise a scan computes Max.
    /// </summary>
    public static IndexMinMax StartTicksMax(IReadOnlyList<CollectionIndexInfo> indexes) => Resolve(indexes, @"StartTicks")?.Last() ?? IndexMinMax.Scan(BsonAggregator.Max("startticks"));

    /// <summary>
    /// End times use the same long-tick scheme and index-or-scan pattern as StartTicks, on the
    /// "EndTicks" index and the "endticks" field.
    /// </summary>
    public static IndexQueryPlan EndTicksEq(long v, IEnumerable<CollectionIndexInfo> indexes) => Resolve(indexes, @"EndTicks")?.Exact(IndexKey.Create<long>(v)) ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Eq<long>("endticks", v));

    /// <summary>
    /// As with the other ranges, Gt narrows the inclusive range with an And predicate so ticks
    /// equal to v are excluded.
    /// </summary>
    public static IndexQueryPlan EndTicksGt(long v, IEnumerable<CollectionIndexInfo> indexes) => Resolve(indexes, @"EndTicks")?.Range(IndexKey.Create<long>(v), IndexKey.MaxKey).And(BsonPredicateBuilder.Gt<long>("endticks", v)) ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Gt<long>("endticks", v));

    public static IndexQueryPlan EndTicksGte(long v, IEnumerable<CollectionIndexInfo> indexes) => Resolve(indexes, @"EndTicks")?.Range(IndexKey.Create<long>(v), IndexKey.MaxKey) ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Gte<long>("endticks", v));

    /// <summary>
    /// Lt starts from IndexKey.MinKey and removes ticks equal to v with a Lt predicate.
    /// </summary>
    public static IndexQueryPlan EndTicksLt(long v, IEnumerable<CollectionIndexInfo> indexes) => Resolve(indexes, @"EndTicks")?.Range(IndexKey.MinKey, IndexKey.Create<long>(v)).And(BsonPredicateBuilder.Lt<long>("endticks", v)) ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Lt<long>("endticks", v));

    public static IndexQueryPlan EndTicksLte(long v, IEnumerable<CollectionIndexInfo> indexes) => Resolve(indexes, @"EndTicks")?.Range(IndexKey.MinKey, IndexKey.Create<long>(v)) ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Lte<long>("endticks", v));

    public static IndexQueryPlan EndTicksBetween(long lo, long hi, IEnumerable<CollectionIndexInfo> indexes) => Resolve(indexes, @"EndTicks")?.Range(IndexKey.Create<long>(lo), IndexKey.Create<long>(hi)) ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Between<long>("endticks", lo, hi));

    public static IndexQueryPlan EndTicksIn(IEnumerable<long> vs, IEnumerable<CollectionIndexInfo> indexes) => Resolve(indexes, @"EndTicks")?.In(vs.Select(V => IndexKey.Create<long>(V))) ?? IndexQueryPlan.Scan(BsonPredicateBuilder.In<long>("endticks", vs));

    /// <summary>
    /// Min and Max over end ticks use the index ends when indexed and a scan aggregate otherwise.
    /// </summary>
    public static IndexMinMax EndTicksMin(IReadOnlyList<CollectionIndexInfo> indexes) => Resolve(indexes, @"EndTicks")?.First() ?? IndexMinMax.Scan(BsonAggregator.Min("endticks"));

    public static IndexMinMax EndTicksMax(IReadOnlyList<CollectionIndexInfo> indexes) => Resolve(indexes, @"EndTicks")?.Last() ?? IndexMinMax.Scan(BsonAggregator.Max("endticks"));

    /// <summary>
    /// Notes get only the string predicate set, without any index plan.
    /// </summary>
    public static BsonReaderPredicate NotesEq(string v) => BsonPredicateBuilder.Eq<string>("notes", v);

    public static BsonReaderPredicate NotesContains(string v) => BsonPredicateBuilder.Contains("notes", v);

    public static BsonReaderPredicate NotesStartsWith(string v) => BsonPredicateBuilder.StartsWith("notes", v);

    public static BsonReaderPredicate NotesEndsWith(string v) => BsonPredicateBuilder.EndsWith("notes", v);

    public static BsonReaderPredicate NotesIsNull() => BsonPredicateBuilder.IsNull("notes");

    public static BsonReaderPredicate NotesIsNotNull() => BsonPredicateBuilder.IsNotNull("notes");

    /// <summary>
    /// ProductId has no index path here, so its null tests and even its ordered Guid comparisons
    /// are all per-document predicates.
    /// </summary>
    public static BsonReaderPredicate ProductIdIsNull() => BsonPredicateBuilder.IsNull("productid");

    public static BsonReaderPredicate ProductIdHasValue() => BsonPredicateBuilder.IsNotNull("productid");

    public static BsonReaderPredicate ProductIdEq(Guid v) => BsonPredicateBuilder.Eq<Guid>("productid", v);

    public static BsonReaderPredicate ProductIdGt(Guid v) => BsonPredicateBuilder.Gt<Guid>("productid", v);

    public static BsonReaderPredicate ProductIdGte(Guid v) => BsonPredicateBuilder.Gte<Guid>("productid", v);

    public static BsonReaderPredicate ProductIdLt(Guid v) => BsonPredicateBuilder.Lt<Guid>("productid", v);

    public static BsonReaderPredicate ProductIdLte(Guid v) => BsonPredicateBuilder.Lte<Guid>("productid", v);

    /// <summary>
    /// The Between bounds go to the predicate builder as given; lo and hi are not reordered.
    /// </summary>
    public static BsonReaderPredicate ProductIdBetween(Guid lo, Guid hi) => BsonPredicateBuilder.Between<Guid>("productid", lo, hi);

    public static BsonReaderPredicate ProductIdIn(IEnumerable<Guid> vs) => BsonPredicateBuilder.In<Guid>("productid", vs);

    /// <summary>
    /// Outcome is a string field with the full index-or-scan set, so an equality filter on it can
    /// become a single index lookup.
    /// </summary>
    public static IndexQueryPlan OutcomeEq(string v, IEnumerable<CollectionIndexInfo> indexes) => Resolve(indexes, @"Outcome")?.Exact(IndexKey.Create<string>(v)) ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Eq<string>("outcome", v));

    /// <summary>
    /// Gt reuses the inclusive range from v and removes outcomes equal to v with the And predicate.
    /// </summary>
    public static IndexQueryPlan OutcomeGt(string v, IEnumerable<CollectionIndexInfo> indexes) => Resolve(indexes, @"Outcome")?.Range(IndexKey.Create<string>(v), IndexKey.MaxKey).And(BsonPredicateBuilder.Gt<string>("outcome", v)) ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Gt<string>("outcome", v));

    public static IndexQueryPlan OutcomeGte(string v, IEnumerable<CollectionIndexInfo> indexes) => Resolve(indexes, @"Outcome")?.Range(IndexKey.Create<string>(v), IndexKey.MaxKey) ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Gte<string>("outcome", v));

    /// <summary>
    /// Lt uses the range from IndexKey.MinKey to v, and the Lt predicate removes outcomes equal to
    /// v.
    /// </summary>
    public static IndexQueryPlan OutcomeLt(string v, IEnumerable<CollectionIndexInfo> indexes) => Resolve(indexes, @"Outcome")?.Range(IndexKey.MinKey, IndexKey.Create<string>(v)).And(BsonPredicateBuilder.Lt<string>("outcome", v)) ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Lt<string>("outcome", v));

    public static IndexQueryPlan OutcomeLte(string v, IEnumerable<CollectionIndexInfo> indexes) => Resolve(indexes, @"Outcome")?.Range(IndexKey.MinKey, IndexKey.Create<string>(v)) ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Lte<string>("outcome", v));

    public static IndexQueryPlan OutcomeBetween(string lo, string hi, IEnumerable<CollectionIndexInfo> indexes) => Resolve(indexes, @"Outcome")?.Range(IndexKey.Create<string>(lo), IndexKey.Create<string>(hi)) ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Between<string>("outcome", lo, hi));

    public static IndexQueryPlan OutcomeIn(IEnumerable<string> vs, IEnumerable<CollectionIndexInfo> indexes) => Resolve(indexes, @"Outcome")?.In(vs.Select(V => IndexKey.Create<string>(V))) ?? IndexQueryPlan.Scan(BsonPredicateBuilder.In<string>("outcome", vs));

    /// <summary>
    /// Text matching on Outcome is never planned against the index; it stays a per-document
    /// predicate.
    /// </summary>
    public static BsonReaderPredicate OutcomeContains(string v) => BsonPredicateBuilder.Contains("outcome", v);

    public static BsonReaderPredicate OutcomeStartsWith(string v) => BsonPredicateBuilder.StartsWith("outcome", v);

    public static BsonReaderPredicate OutcomeEndsWith(string v) => BsonPredicateBuilder.EndsWith("outcome", v);

    public static BsonReaderPredicate OutcomeIsNull() => BsonPredicateBuilder.IsNull("outcome");

    public static BsonReaderPredicate OutcomeIsNotNull() => BsonPredicateBuilder.IsNotNull("outcome");

    /// <summary>
    /// The link to a follow-up appointment is a nullable Guid. HasValue selects documents that have
    /// the link, and the comparisons below are all plain predicates.
    /// </summary>
    public static BsonReaderPredicate RescheduledToAppointmentIdIsNull() => BsonPredicateBuilder.IsNull("rescheduledtoappointmentid");

    public static BsonReaderPredicate RescheduledToAppointmentIdHasValue() => BsonPredicateBuilder.IsNotNull("rescheduledtoappointmentid");

    public static BsonReaderPredicate RescheduledToAppointmentIdEq(Guid v) => BsonPredicateBuilder.Eq<Guid>("rescheduledtoappointmentid", v);

    public static BsonReaderPredicate RescheduledToAppointmentIdGt(Guid v) => BsonPredicateBuilder.Gt<Guid>("rescheduledtoappointmentid", v);

    public static BsonReaderPredicate RescheduledToAppointmentIdGte(Guid v) => BsonPredicateBuilder.Gte<Guid>("rescheduledtoappointmentid", v);

    public static BsonReaderPredicate RescheduledToAppointmentIdLt(Guid v) => BsonPredicateBuilder.Lt<Guid>("rescheduledtoappointmentid", v);

    public static BsonReaderPredicate RescheduledToAppointmentIdLte(Guid v) => BsonPredicateBuilder.Lte<Guid>("rescheduledtoappointmentid", v);

    public static BsonReaderPredicate RescheduledToAppointmentIdBetween(Guid lo, Guid hi) => BsonPredicateBuilder.Between<Guid>("rescheduledtoappointmentid", lo, hi);

    public static BsonReaderPredicate RescheduledToAppointmentIdIn(IEnumerable<Guid> vs) => BsonPredicateBuilder.In<Guid>("rescheduledtoappointmentid", vs);

    /// <summary>
    /// The backward link is handled exactly like the forward one, on
    /// "rescheduledfromappointmentid".
    /// </summary>
    public static BsonReaderPredicate RescheduledFromAppointmentIdIsNull() => BsonPredicateBuilder.IsNull("rescheduledfromappointmentid");

    public static BsonReaderPredicate RescheduledFromAppointmentIdHasValue() => BsonPredicateBuilder.IsNotNull("rescheduledfromappointmentid");

    public static BsonReaderPredicate RescheduledFromAppointmentIdEq(Guid v) => BsonPredicateBuilder.Eq<Guid>("rescheduledfromappointmentid", v);

    public static BsonReaderPredicate RescheduledFromAppointmentIdGt(Guid v) => BsonPredicateBuilder.Gt<Guid>("rescheduledfromappointmentid", v);

    public static BsonReaderPredicate RescheduledFromAppointmentIdGte(Guid v) => BsonPredicateBuilder.Gte<Guid>("rescheduledfromappointmentid", v);

    public static BsonReaderPredicate RescheduledFromAppointmentIdLt(Guid v) => BsonPredicateBuilder.Lt<Guid>("rescheduledfromappointmentid", v);

    public static BsonReaderPredicate RescheduledFromAppointmentIdLte(Guid v) => BsonPredicateBuilder.Lte<Guid>("rescheduledfromappointmentid", v);

    public static BsonReaderPredicate RescheduledFromAppointmentIdBetween(Guid lo, Guid hi) => BsonPredicateBuilder.Between<Guid>("rescheduledfromappointmentid", lo, hi);

    public static BsonReaderPredicate RescheduledFromAppointmentIdIn(IEnumerable<Guid> vs) => BsonPredicateBuilder.In<Guid>("rescheduledfromappointmentid", vs);

    /// <summary>
    /// The bool field gets the same full operator set as the Guid fields. The ordered forms forward
    /// to the predicate builder, so their meaning on true and false is whatever ordering it gives
    /// bools.
    /// </summary>
    public static BsonReaderPredicate ConsentCollectedEq(bool v) => BsonPredicateBuilder.Eq<bool>("consentcollected", v);

    public static BsonReaderPredicate ConsentCollectedGt(bool v) => BsonPredicateBuilder.Gt<bool>("consentcollected", v);

    public static BsonReaderPredicate ConsentCollectedGte(bool v) => BsonPredicateBuilder.Gte<bool>("consentcollected", v);

    public static BsonReaderPredicate ConsentCollectedLt(bool v) => BsonPredicateBuilder.Lt<bool>("consentcollected", v);

    public static BsonReaderPredicate ConsentCollectedLte(bool v) => BsonPredicateBuilder.Lte<bool>("consentcollected", v);

    public static BsonReaderPredicate ConsentCollectedBetween(bool lo, bool hi) => BsonPredicateBuilder.Between<bool>("consentcollected", lo, hi);

    public static BsonReaderPredicate ConsentCollectedIn(IEnumerable<bool> vs) => BsonPredicateBuilder.In<bool>("consentcollected", vs);

    /// <summary>
    /// IsRegularized mirrors ConsentCollected: every operator is a predicate on "isregularized"
    /// with no index path.
    /// </summary>
    public static BsonReaderPredicate IsRegularizedEq(bool v) => BsonPredicateBuilder.Eq<bool>("isregularized", v);

    public static BsonReaderPredicate IsRegularizedGt(bool v) => BsonPredicateBuilder.Gt<bool>("isregularized", v);

    public static BsonReaderPredicate IsRegularizedGte(bool v) => BsonPredicateBuilder.Gte<bool>("isregularized", v);

    public static BsonReaderPredicate IsRegularizedLt(bool v) => BsonPredicateBuilder.Lt<bool>("isregularized", v);

    public static BsonReaderPredicate IsRegularizedLte(bool v) => BsonPredicateBuilder.Lte<bool>("isregularized", v);

    public static BsonReaderPredicate IsRegularizedBetween(bool lo, bool hi) => BsonPredicateBuilder.Between<bool>("isregularized", lo, hi);

    public static BsonReaderPredicate IsRegularizedIn(IEnumerable<bool> vs) => BsonPredicateBuilder.In<bool>("isregularized", vs);

    /// <summary>
    /// Returns a plan builder for the first index, in enumeration order, that is a B-tree over
    /// exactly this one property path compared ignoring case, or null so callers fall back to a
    /// scan. Example: for "StartTicks", an index with paths ["startTicks"] matches. A compound
    /// index on ["StartTicks", "EndTicks"] or a non-B-tree index on "StartTicks" is skipped. An
    /// empty list gives null, and a null list makes foreach throw NullReferenceException.
    /// </summary>
    private static IndexPlanBuilder? Resolve(IEnumerable<CollectionIndexInfo> indexes, string propertyPath)
    {
        foreach (var Idx in indexes)
        {
            // Callers build one-value keys with IndexKey.Create, which fit only a single-path
            // index, so multi-path indexes are passed over even when their first path matches.
            if (Idx.Type == IndexType.BTree
                && Idx.PropertyPaths.Length == 1
                && Idx.PropertyPaths[0].Equals(propertyPath, StringComparison.OrdinalIgnoreCase))
            {
                // Only the index name goes into the builder. When duplicate matching indexes
                // exist, the earliest one wins.
                return new IndexPlanBuilder(Idx.Name);
            }
        }
        // Every caller follows Resolve with ??, so this null always turns into a scan plan or a
        // scan aggregate.
        return null;
    }
}
