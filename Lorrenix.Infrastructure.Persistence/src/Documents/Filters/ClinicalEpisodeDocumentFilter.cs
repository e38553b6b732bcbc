/*
 * Builds query plans and row predicates for filtering stored clinical episode documents, with one
 * static method per field and operator. For PatientClinicalProfileId, Status and
 * OriginAppointmentId, each method asks Resolve for a matching single-field B-tree index in the
 * list the caller passes in. If Resolve finds one, the method builds an index lookup or range plan
 * from it; otherwise it returns a full scan that runs the same test as a BSON predicate. All other
 * fields only get BsonReaderPredicate values, which are checked against every document. The BSON
 * field names are lowercase strings, while index matching compares property paths without regard
 * to case.
 */
using BLite.Bson;
using BLite.Core.Indexing;
using BLite.Core.Query;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lorrenix.Infrastructure.Persistence.Documents.Filters
{
    /// <summary>
    /// The class has no state, so every plan reflects only the index list passed to that call. A
    /// caller that gets a scan plan will keep getting scan plans until the list it passes includes
    /// a suitable index.
    /// </summary>
    public static class ClinicalEpisodeDocumentFilter
    {
        /// <summary>
        /// With an index this becomes an exact key lookup, so v = "p1" yields Exact on the key
        /// "p1". Without an index, the scan tests every document for equality with the same value.
        /// </summary>
        public static IndexQueryPlan PatientClinicalProfileIdEq(string v, IEnumerable<CollectionIndexInfo> indexes)
        {
            return Resolve(indexes, "PatientClinicalProfileId")?
                .Exact(IndexKey.Create(v))
                ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Eq<string>("patientclinicalprofileid", v));
        }

        /// <summary>
        /// Gte uses this same MaxKey-bounded range with no extra filter, so the range must include
        /// v itself. The And with the Gt predicate removes entries equal to v. For example, with
        /// keys a, b and c and v = "b", the range yields b and c, and the predicate keeps only c.
        /// </summary>
        public static IndexQueryPlan PatientClinicalProfileIdGt(string v, IEnumerable<CollectionIndexInfo> indexes)
        {
            return Resolve(indexes, "PatientClinicalProfileId")?
                .Range(IndexKey.Create(v), IndexKey.MaxKey)
                .And(BsonPredicateBuilder.Gt<string>("patientclinicalprofileid", v))
                ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Gt<string>("patientclinicalprofileid", v));
        }

        /// <summary>
        /// The range from v to MaxKey already includes v, so no extra predicate is needed for
        /// greater-or-equal.
        /// </summary>
        public static IndexQueryPlan PatientClinicalProfileIdGte(string v, IEnumerable<CollectionIndexInfo> indexes)
        {
            return Resolve(indexes, "PatientClinicalProfileId")?
                .Range(IndexKey.Create(v), IndexKey.MaxKey)
                ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Gte<string>("patientclinicalprofileid", v));
        }

        /// <summary>
        /// This mirrors Gt: the MinKey-to-v range includes v, and the Lt predicate drops it.
        /// </summary>
        public static IndexQueryPlan PatientClinicalProfileIdLt(string v, IEnumerable<CollectionIndexInfo> indexes)
        {
            return Resolve(indexes, "PatientClinicalProfileId")?
                .Range(IndexKey.MinKey, IndexKey.Create(v))
                .And(BsonPredicateBuilder.Lt<string>("patientclinicalprofileid", v))
                ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Lt<string>("patientclinicalprofileid", v));
        }

        /// <summary>
        /// The range from MinKey to v is taken as is because less-or-equal keeps v.
        /// </summary>
        public static IndexQueryPlan PatientClinicalProfileIdLte(string v, IEnumerable<CollectionIndexInfo> indexes)
        {
            return Resolve(indexes, "PatientClinicalProfileId")?
                .Range(IndexKey.MinKey, IndexKey.Create(v))
                ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Lte<string>("patientclinicalprofileid", v));
        }

        /// <summary>
        /// Both bounds are passed straight to Range. As Gte and Lte show, Range includes both ends,
        /// which matches the Between predicate used for the scan.
        /// </summary>
        public static IndexQueryPlan PatientClinicalProfileIdBetween(string lo, string hi, IEnumerable<CollectionIndexInfo> indexes)
        {
            return Resolve(indexes, "PatientClinicalProfileId")?
                .Range(IndexKey.Create(lo), IndexKey.Create(hi))
                ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Between<string>("patientclinicalprofileid", lo, hi));
        }

        /// <summary>
        /// Each value becomes its own index key for a multi-key lookup. The scan path passes the
        /// original sequence to the In predicate instead.
        /// </summary>
        public static IndexQueryPlan PatientClinicalProfileIdIn(IEnumerable<string> vs, IEnumerable<CollectionIndexInfo> indexes)
        {
            return Resolve(indexes, "PatientClinicalProfileId")?
                .In(vs.Select(v => IndexKey.Create(v)))
                ?? IndexQueryPlan.Scan(BsonPredicateBuilder.In<string>("patientclinicalprofileid", vs));
        }
        /// <summary>
        /// The substring and null tests on this field have no index path and are always evaluated
        /// document by document, even when the field is indexed.
        /// </summary>
        public static BsonReaderPredicate PatientClinicalProfileIdContains(string v)
            => BsonPredicateBuilder.Contains("patientclinicalprofileid", v);

        public static BsonReaderPredicate PatientClinicalProfileIdStartsWith(string v)
            => BsonPredicateBuilder.StartsWith("patientclinicalprofileid", v);

        public static BsonReaderPredicate PatientClinicalProfileIdEndsWith(string v)
            => BsonPredicateBuilder.EndsWith("patientclinicalprofileid", v);

        public static BsonReaderPredicate PatientClinicalProfileIdIsNull()
            => BsonPredicateBuilder.IsNull("patientclinicalprofileid");

        public static BsonReaderPredicate PatientClinicalProfileIdIsNotNull()
            => BsonPredicateBuilder.IsNotNull("patientclinicalprofileid");

        /// <summary>
        /// Status follows the same index-or-scan pattern as PatientClinicalProfileId, using int
        /// keys.
        /// </summary>
        public static IndexQueryPlan StatusEq(int v, IEnumerable<CollectionIndexInfo> indexes)
        {
            return Resolve(indexes, "Status")?.Exact(IndexKey.Create(v)) ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Eq<int>("status", v));
        }

        /// <summary>
        /// As with the string field, the inclusive range is narrowed by a strict Gt predicate, so v
        /// = 2 over statuses 1, 2 and 3 keeps only 3.
        /// </summary>
        public static IndexQueryPlan StatusGt(int v, IEnumerable<CollectionIndexInfo> indexes)
        {
            return Resolve(indexes, "Status")?.Range(IndexKey.Create(v), IndexKey.MaxKey).And(BsonPredicateBuilder.Gt<int>("status", v)) ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Gt<int>("status", v));
        }

        /// <summary>
        /// Same inclusive range as Gt, left unfiltered.
        /// </summary>
        public static IndexQueryPlan StatusGte(int v, IEnumerable<CollectionIndexInfo> indexes)
        {
            return Resolve(indexes, "Status")?.Range(IndexKey.Create(v), IndexKey.MaxKey) ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Gte<int>("status", v));
        }

        /// <summary>
        /// The Lt predicate removes the upper bound that the inclusive range would otherwise
        /// return.
        /// </summary>
        public static IndexQueryPlan StatusLt(int v, IEnumerable<CollectionIndexInfo> indexes)
        {
            return Resolve(indexes, "Status")?.Range(IndexKey.MinKey, IndexKey.Create(v)).And(BsonPredicateBuilder.Lt<int>("status", v)) ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Lt<int>("status", v));
        }

        public static IndexQueryPlan StatusLte(int v, IEnumerable<CollectionIndexInfo> indexes)
        {
            return Resolve(indexes, "Status")?.Range(IndexKey.MinKey, IndexKey.Create(v)) ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Lte<int>("status", v));
        }

        /// <summary>
        /// Both ends are included through the inclusive range, or through the Between predicate
        /// when no index exists.
        /// </summary>
        public static IndexQueryPlan StatusBetween(int lo, int hi, IEnumerable<CollectionIndexInfo> indexes)
        {
            return Resolve(indexes, "Status")?.Range(IndexKey.Create(lo), IndexKey.Create(hi)) ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Between<int>("status", lo, hi));
        }

        /// <summary>
        /// Each status becomes a separate index key; without an index, the scan uses an In
        /// predicate over the same values.
        /// </summary>
        public static IndexQueryPlan StatusIn(IEnumerable<int> vs, IEnumerable<CollectionIndexInfo> indexes)
        {
            return Resolve(indexes, "Status")?.In(vs.Select(v => IndexKey.Create(v))) ?? IndexQueryPlan.Scan(BsonPredicateBuilder.In<int>("status", vs));
        }

        /// <summary>
        /// With an index, First reads the smallest key. Without one, the Min aggregator has to scan
        /// every document's status field.
        /// </summary>
        public static IndexMinMax StatusMin(IReadOnlyList<CollectionIndexInfo> indexes)
        {
            return Resolve(indexes, "Status")?.First() ?? IndexMinMax.Scan(BsonAggregator.Min("status"));
        }

        /// <summary>
        /// With an index, Last reads the largest key; otherwise a Max aggregator scans all
        /// documents.
        /// </summary>
        public static IndexMinMax StatusMax(IReadOnlyList<CollectionIndexInfo> indexes)
        {
            return Resolve(indexes, "Status")?.Last() ?? IndexMinMax.Scan(BsonAggregator.Max("status"));
        }
        /// <summary>
        /// OpenedAt has no Resolve call, so every comparison on it is a per-document predicate, and
        /// its indexes are never consulted.
        /// </summary>
        public static BsonReaderPredicate OpenedAtEq(DateTime v)
            => BsonPredicateBuilder.Eq<DateTime>("openedat", v);

        public static BsonReaderPredicate OpenedAtGt(DateTime v)
            => BsonPredicateBuilder.Gt<DateTime>("openedat", v);

        public static BsonReaderPredicate OpenedAtGte(DateTime v)
            => BsonPredicateBuilder.Gte<DateTime>("openedat", v);

        public static BsonReaderPredicate OpenedAtLt(DateTime v)
            => BsonPredicateBuilder.Lt<DateTime>("openedat", v);

        public static BsonReaderPredicate OpenedAtLte(DateTime v)
            => BsonPredicateBuilder.Lte<DateTime>("openedat", v);

        public static BsonReaderPredicate OpenedAtBetween(DateTime lo, DateTime hi)
            => BsonPredicateBuilder.Between<DateTime>("openedat", lo, hi);

        public static BsonReaderPredicate OpenedAtIn(IEnumerable<DateTime> vs)
            => BsonPredicateBuilder.In<DateTime>("openedat", vs);
        /// <summary>
        /// ClosedAtHasValue is the IsNotNull test under another name, paired with IsNull for
        /// documents with no closing time.
        /// </summary>
        public static BsonReaderPredicate ClosedAtIsNull()
            => BsonPredicateBuilder.IsNull("closedat");

        public static BsonReaderPredicate ClosedAtHasValue()
            => BsonPredicateBuilder.IsNotNull("closedat");

        /// <summary>
        /// The comparison predicates for ClosedAt are built the same way as those for OpenedAt,
        /// with no index path.
        /// </summary>
        public static BsonReaderPredicate ClosedAtEq(DateTime v)
            => BsonPredicateBuilder.Eq<DateTime>("closedat", v);

        public static BsonReaderPredicate ClosedAtGt(DateTime v)
            => BsonPredicateBuilder.Gt<DateTime>("closedat", v);

        public static BsonReaderPredicate ClosedAtGte(DateTime v)
            => BsonPredicateBuilder.Gte<DateTime>("closedat", v);

        public static BsonReaderPredicate ClosedAtLt(DateTime v)
            => BsonPredicateBuilder.Lt<DateTime>("closedat", v);

        public static BsonReaderPredicate ClosedAtLte(DateTime v)
            => BsonPredicateBuilder.Lte<DateTime>("closedat", v);

        public static BsonReaderPredicate ClosedAtBetween(DateTime lo, DateTime hi)
            => BsonPredicateBuilder.Between<DateTime>("closedat", lo, hi);

        public static BsonReaderPredicate ClosedAtIn(IEnumerable<DateTime> vs)
            => BsonPredicateBuilder.In<DateTime>("closedat", vs);
        /// <summary>
        /// OpenReason only has string predicates: equality, substring, prefix, suffix and null
        /// checks, all evaluated per document.
        /// </summary>
        public static BsonReaderPredicate OpenReasonEq(string v)
            => BsonPredicateBuilder.Eq<string>("openreason", v);

        public static BsonReaderPredicate OpenReasonContains(string v)
            => BsonPredicateBuilder.Contains("openreason", v);

        public static BsonReaderPredicate OpenReasonStartsWith(string v)
            => BsonPredicateBuilder.StartsWith("openreason", v);

        public static BsonReaderPredicate OpenReasonEndsWith(string v)
            => BsonPredicateBuilder.EndsWith("openreason", v);

        public static BsonReaderPredicate OpenReasonIsNull()
            => BsonPredicateBuilder.IsNull("openreason");

        public static BsonReaderPredicate OpenReasonIsNotNull()
            => BsonPredicateBuilder.IsNotNull("openreason");
        /// <summary>
        /// CloseSummary offers the same predicate set as OpenReason, again with no index path.
        /// </summary>
        public static BsonReaderPredicate CloseSummaryEq(string v)
            => BsonPredicateBuilder.Eq<string>("closesummary", v);

        public static BsonReaderPredicate CloseSummaryContains(string v)
            => BsonPredicateBuilder.Contains("closesummary", v);

        public static BsonReaderPredicate CloseSummaryStartsWith(string v)
            => BsonPredicateBuilder.StartsWith("closesummary", v);

        public static BsonReaderPredicate CloseSummaryEndsWith(string v)
            => BsonPredicateBuilder.EndsWith("closesummary", v);

        public static BsonReaderPredicate CloseSummaryIsNull()
            => BsonPredicateBuilder.IsNull("closesummary");

        public static BsonReaderPredicate CloseSummaryIsNotNull()
            => BsonPredicateBuilder.IsNotNull("closesummary");

        /// <summary>
        /// OriginAppointmentId follows the same index-or-scan pattern, using Guid keys.
        /// </summary>
        public static IndexQueryPlan OriginAppointmentIdEq(Guid v, IEnumerable<CollectionIndexInfo> indexes)
        {
            return Resolve(indexes, "OriginAppointmentId")?.Exact(IndexKey.Create(v)) ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Eq<Guid>("originappointmentid", v));
        }

        public static IndexQueryPlan OriginAppointmentIdGt(Guid v, IEnumerable<CollectionIndexInfo> indexes)
        {
            // The inclusive range from v to MaxKey is narrowed by the strict Gt predicate, as for
            // the other indexed fields.
            return Resolve(indexes, "OriginAppointmentId")?.Range(IndexKey.Create(v), IndexKey.MaxKey).And(BsonPredicateBuilder.Gt<Guid>("originappointmentid", v)) ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Gt<Guid>("originappointmentid", v));
        }

        public static IndexQueryPlan OriginAppointmentIdGte(Guid v, IEnumerable<CollectionIndexInfo> indexes)
        {
            return Resolve(indexes, "OriginAppointmentId")?.Range(IndexKey.Create(v), IndexKey.MaxKey) ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Gte<Guid>("originappointmentid", v));
        }

        public static IndexQueryPlan OriginAppointmentIdLt(Guid v, IEnumerable<CollectionIndexInfo> indexes)
        {
            // The strict Lt predicate removes the key equal to v from the inclusive range.
            return Resolve(indexes, "OriginAppointmentId")?.Range(IndexKey.MinKey, IndexKey.Create(v)).And(BsonPredicateBuilder.Lt<Guid>("originappointmentid", v)) ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Lt<Guid>("originappointmentid", v));
        }

        public static IndexQueryPlan OriginAppointmentIdLte(Guid v, IEnumerable<CollectionIndexInfo> indexes)
        {
            return Resolve(indexes, "OriginAppointmentId")?.Range(IndexKey.MinKey, IndexKey.Create(v)) ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Lte<Guid>("originappointmentid", v));
        }

        public static IndexQueryPlan OriginAppointmentIdBetween(Guid lo, Guid hi, IEnumerable<CollectionIndexInfo> indexes)
        {
            // Both Guid bounds are included through the inclusive range, or through the Between
            // predicate when no index exists.
            return Resolve(indexes, "OriginAppointmentId")?.Range(IndexKey.Create(lo), IndexKey.Create(hi)) ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Between<Guid>("originappointmentid", lo, hi));
        }

        public static IndexQueryPlan OriginAppointmentIdIn(IEnumerable<Guid> vs, IEnumerable<CollectionIndexInfo> indexes)
        {
            // Each Guid becomes a separate index key; without an index, the scan uses an In
            // predicate over the same values.
            return Resolve(indexes, "OriginAppointmentId")?.In(vs.Select(v => IndexKey.Create(v))) ?? IndexQueryPlan.Scan(BsonPredicateBuilder.In<Guid>("originappointmentid", vs));
        }

        /// <summary>
        /// With an index, First reads the smallest key; otherwise the Min aggregator scans the
        /// whole collection.
        /// </summary>
        public static IndexMinMax OriginAppointmentIdMin(IReadOnlyList<CollectionIndexInfo> indexes)
        {
            return Resolve(indexes, "OriginAppointmentId")?.First() ?? IndexMinMax.Scan(BsonAggregator.Min("originappointmentid"));
        }

        /// <summary>
        /// With an index, Last reads the largest key; otherwise the Max aggregator scans the whole
        /// collection.
        /// </summary>
        public static IndexMinMax OriginAppointmentIdMax(IReadOnlyList<CollectionIndexInfo> indexes)
        {
            return Resolve(indexes, "OriginAppointmentId")?.Last() ?? IndexMinMax.Scan(BsonAggregator.Max("originappointmentid"));
        }
        /// <summary>
        /// The null checks on this field bypass Resolve and always run as document predicates.
        /// </summary>
        public static BsonReaderPredicate OriginAppointmentIdIsNull()
            => BsonPredicateBuilder.IsNull("originappointmentid");

        public static BsonReaderPredicate OriginAppointmentIdHasValue()
            => BsonPredicateBuilder.IsNotNull("originappointmentid");

        /// <summary>
        /// Walks the indexes in order and returns a plan builder for the first one that matches;
        /// any later matching index is ignored. An empty list, or a list with no match, yields
        /// null. The callers' ?. and ?? chains turn that null into a scan plan.
        /// </summary>
        private static IndexPlanBuilder Resolve(IEnumerable<CollectionIndexInfo> indexes, string propertyPath)
        {
            foreach (var ix in indexes)
            {
                // A match needs a B-tree index with exactly one property path equal to
                // propertyPath, ignoring case. An index on ["status"] therefore matches "Status",
                // but one on ["Status", "OpenedAt"] does not.
                if (ix.Type == IndexType.BTree && ix.PropertyPaths.Length == 1 && ix.PropertyPaths[0].Equals(propertyPath, StringComparison.OrdinalIgnoreCase)) return new IndexPlanBuilder(ix.Name);
            }
            // Null signals that no usable index was found, which sends the caller down its scan
            // fallback.
            return null;
        }
    }
}
