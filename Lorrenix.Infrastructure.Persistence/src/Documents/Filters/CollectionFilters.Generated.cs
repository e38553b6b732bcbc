/*
 * Builds query filters for two document collections stored through BLite, turning typed C# values
 * into predicates keyed by lowercase field names. Most methods return a BsonReaderPredicate that
 * is tested against each document read during a scan. The IsSystemDefined methods of the
 * treatment-record filter instead return an IndexQueryPlan or IndexMinMax. They first ask Resolve
 * for a matching single-field BTree index among the index descriptions supplied and build an index
 * lookup from it. If none matches, they fall back to a scan with the equivalent predicate or
 * aggregator. No state is shared between calls, and each method builds its result from its
 * arguments alone.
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
    /// Filters for treatment-record documents. The string and integer fields here produce scan
    /// predicates only; just IsSystemDefined can be served from an index, and only when the caller
    /// passes index metadata that contains a suitable one.
    /// </summary>
    public static class TreatmentRecordDocumentFilter
    {
        /// <summary>
        /// Each text field gets the same six builders: exact match, substring, prefix and suffix
        /// tests on the value v, plus IsNull and IsNotNull checks that take no value.
        /// </summary>
        public static BsonReaderPredicate NameEq(string v) => BsonPredicateBuilder.Eq<string>("name", v);

        public static BsonReaderPredicate NameContains(string v) => BsonPredicateBuilder.Contains("name", v);

        public static BsonReaderPredicate NameStartsWith(string v) => BsonPredicateBuilder.StartsWith("name", v);

        public static BsonReaderPredicate NameEndsWith(string v) => BsonPredicateBuilder.EndsWith("name", v);

        public static BsonReaderPredicate NameIsNull() => BsonPredicateBuilder.IsNull("name");

        public static BsonReaderPredicate NameIsNotNull() => BsonPredicateBuilder.IsNotNull("name");

        public static BsonReaderPredicate PurposeEq(string v) => BsonPredicateBuilder.Eq<string>("purpose", v);

        public static BsonReaderPredicate PurposeContains(string v) => BsonPredicateBuilder.Contains("purpose", v);

        public static BsonReaderPredicate PurposeStartsWith(string v) => BsonPredicateBuilder.StartsWith("purpose", v);

        public static BsonReaderPredicate PurposeEndsWith(string v) => BsonPredicateBuilder.EndsWith("purpose", v);

        public static BsonReaderPredicate PurposeIsNull() => BsonPredicateBuilder.IsNull("purpose");

        public static BsonReaderPredicate PurposeIsNotNull() => BsonPredicateBuilder.IsNotNull("purpose");

        /// <summary>
        /// Field keys are written lowercased with no separators, so LegalBasis is looked up as
        /// "legalbasis"; renaming a stored field means changing this literal in every builder for
        /// that field.
        /// </summary>
        public static BsonReaderPredicate LegalBasisEq(string v) => BsonPredicateBuilder.Eq<string>("legalbasis", v);

        public static BsonReaderPredicate LegalBasisContains(string v) => BsonPredicateBuilder.Contains("legalbasis", v);

        public static BsonReaderPredicate LegalBasisStartsWith(string v) => BsonPredicateBuilder.StartsWith("legalbasis", v);

        public static BsonReaderPredicate LegalBasisEndsWith(string v) => BsonPredicateBuilder.EndsWith("legalbasis", v);

        public static BsonReaderPredicate LegalBasisIsNull() => BsonPredicateBuilder.IsNull("legalbasis");

        public static BsonReaderPredicate LegalBasisIsNotNull() => BsonPredicateBuilder.IsNotNull("legalbasis");

        public static BsonReaderPredicate DataCategoriesEq(string v) => BsonPredicateBuilder.Eq<string>("datacategories", v);

        public static BsonReaderPredicate DataCategoriesContains(string v) => BsonPredicateBuilder.Contains("datacategories", v);

        public static BsonReaderPredicate DataCategoriesStartsWith(string v) => BsonPredicateBuilder.StartsWith("datacategories", v);

        public static BsonReaderPredicate DataCategoriesEndsWith(string v) => BsonPredicateBuilder.EndsWith("datacategories", v);

        public static BsonReaderPredicate DataCategoriesIsNull() => BsonPredicateBuilder.IsNull("datacategories");

        public static BsonReaderPredicate DataCategoriesIsNotNull() => BsonPredicateBuilder.IsNotNull("datacategories");

        public static BsonReaderPredicate DataSubjectCategoriesEq(string v) => BsonPredicateBuilder.Eq<string>("datasubjectcategories", v);

        public static BsonReaderPredicate DataSubjectCategoriesContains(string v) => BsonPredicateBuilder.Contains("datasubjectcategories", v);

        public static BsonReaderPredicate DataSubjectCategoriesStartsWith(string v) => BsonPredicateBuilder.StartsWith("datasubjectcategories", v);

        public static BsonReaderPredicate DataSubjectCategoriesEndsWith(string v) => BsonPredicateBuilder.EndsWith("datasubjectcategories", v);

        public static BsonReaderPredicate DataSubjectCategoriesIsNull() => BsonPredicateBuilder.IsNull("datasubjectcategories");

        public static BsonReaderPredicate DataSubjectCategoriesIsNotNull() => BsonPredicateBuilder.IsNotNull("datasubjectcategories");

        public static BsonReaderPredicate RecipientsEq(string v) => BsonPredicateBuilder.Eq<string>("recipients", v);

        public static BsonReaderPredicate RecipientsContains(string v) => BsonPredicateBuilder.Contains("recipients", v);

        public static BsonReaderPredicate RecipientsStartsWith(string v) => BsonPredicateBuilder.StartsWith("recipients", v);

        public static BsonReaderPredicate RecipientsEndsWith(string v) => BsonPredicateBuilder.EndsWith("recipients", v);

        public static BsonReaderPredicate RecipientsIsNull() => BsonPredicateBuilder.IsNull("recipients");

        public static BsonReaderPredicate RecipientsIsNotNull() => BsonPredicateBuilder.IsNotNull("recipients");

        public static BsonReaderPredicate ThirdCountryTransfersEq(string v) => BsonPredicateBuilder.Eq<string>("thirdcountrytransfers", v);

        public static BsonReaderPredicate ThirdCountryTransfersContains(string v) => BsonPredicateBuilder.Contains("thirdcountrytransfers", v);

        public static BsonReaderPredicate ThirdCountryTransfersStartsWith(string v) => BsonPredicateBuilder.StartsWith("thirdcountrytransfers", v);

        public static BsonReaderPredicate ThirdCountryTransfersEndsWith(string v) => BsonPredicateBuilder.EndsWith("thirdcountrytransfers", v);

        public static BsonReaderPredicate ThirdCountryTransfersIsNull() => BsonPredicateBuilder.IsNull("thirdcountrytransfers");

        public static BsonReaderPredicate ThirdCountryTransfersIsNotNull() => BsonPredicateBuilder.IsNotNull("thirdcountrytransfers");

        /// <summary>
        /// RetentionMonths is numeric and may be absent, so instead of text matching it offers
        /// IsNull and HasValue, the latter built on the same IsNotNull test the text fields use.
        /// </summary>
        public static BsonReaderPredicate RetentionMonthsIsNull() => BsonPredicateBuilder.IsNull("retentionmonths");

        public static BsonReaderPredicate RetentionMonthsHasValue() => BsonPredicateBuilder.IsNotNull("retentionmonths");

        /// <summary>
        /// Comparisons are typed as int, so the argument is compared as a number rather than as
        /// text: with v = 12, Gt matches a stored 24 but not 6 or 12.
        /// </summary>
        public static BsonReaderPredicate RetentionMonthsEq(int v) => BsonPredicateBuilder.Eq<int>("retentionmonths", v);

        public static BsonReaderPredicate RetentionMonthsGt(int v) => BsonPredicateBuilder.Gt<int>("retentionmonths", v);

        public static BsonReaderPredicate RetentionMonthsGte(int v) => BsonPredicateBuilder.Gte<int>("retentionmonths", v);

        public static BsonReaderPredicate RetentionMonthsLt(int v) => BsonPredicateBuilder.Lt<int>("retentionmonths", v);

        public static BsonReaderPredicate RetentionMonthsLte(int v) => BsonPredicateBuilder.Lte<int>("retentionmonths", v);

        /// <summary>
        /// Both bounds go into a single Between test with lo passed before hi, so callers must keep
        /// that order.
        /// </summary>
        public static BsonReaderPredicate RetentionMonthsBetween(int lo, int hi) => BsonPredicateBuilder.Between<int>("retentionmonths", lo, hi);

        /// <summary>
        /// The candidate values are handed over as one sequence, and a document whose value equals
        /// any of them satisfies the predicate.
        /// </summary>
        public static BsonReaderPredicate RetentionMonthsIn(IEnumerable<int> vs) => BsonPredicateBuilder.In<int>("retentionmonths", vs);

        public static BsonReaderPredicate SecurityMeasuresEq(string v) => BsonPredicateBuilder.Eq<string>("securitymeasures", v);

        public static BsonReaderPredicate SecurityMeasuresContains(string v) => BsonPredicateBuilder.Contains("securitymeasures", v);

        public static BsonReaderPredicate SecurityMeasuresStartsWith(string v) => BsonPredicateBuilder.StartsWith("securitymeasures", v);

        public static BsonReaderPredicate SecurityMeasuresEndsWith(string v) => BsonPredicateBuilder.EndsWith("securitymeasures", v);

        public static BsonReaderPredicate SecurityMeasuresIsNull() => BsonPredicateBuilder.IsNull("securitymeasures");

        public static BsonReaderPredicate SecurityMeasuresIsNotNull() => BsonPredicateBuilder.IsNotNull("securitymeasures");

        /// <summary>
        /// When Resolve finds an index on IsSystemDefined, equality becomes an exact key lookup.
        /// When Resolve returns null, the ?. chain yields null and ?? substitutes a scan with the
        /// Eq predicate, so both paths must express the same condition.
        /// </summary>
        public static IndexQueryPlan IsSystemDefinedEq(bool v, IEnumerable<CollectionIndexInfo> indexes) => Resolve(indexes, "IsSystemDefined")?.Exact(IndexKey.Create(v)) ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Eq<bool>("issystemdefined", v));

        /// <summary>
        /// The index range runs from v to MaxKey, the same bounds Gte uses, so the chained Gt
        /// predicate is what removes entries equal to v. With v = false the range covers both false
        /// and true keys, and the filter keeps only true.
        /// </summary>
        public static IndexQueryPlan IsSystemDefinedGt(bool v, IEnumerable<CollectionIndexInfo> indexes) => Resolve(indexes, "IsSystemDefined")?.Range(IndexKey.Create(v), IndexKey.MaxKey).And(BsonPredicateBuilder.Gt<bool>("issystemdefined", v)) ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Gt<bool>("issystemdefined", v));

        /// <summary>
        /// Gte needs no extra predicate because its range already starts at v and runs to the top
        /// of the key space.
        /// </summary>
        public static IndexQueryPlan IsSystemDefinedGte(bool v, IEnumerable<CollectionIndexInfo> indexes) => Resolve(indexes, "IsSystemDefined")?.Range(IndexKey.Create(v), IndexKey.MaxKey) ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Gte<bool>("issystemdefined", v));

        /// <summary>
        /// Mirror of Gt: the range from MinKey up to v matches the one Lte uses, and the Lt
        /// predicate drops entries equal to v. With v = true the range holds false and true, and
        /// the filter leaves only false.
        /// </summary>
        public static IndexQueryPlan IsSystemDefinedLt(bool v, IEnumerable<CollectionIndexInfo> indexes) => Resolve(indexes, "IsSystemDefined")?.Range(IndexKey.MinKey, IndexKey.Create(v)).And(BsonPredicateBuilder.Lt<bool>("issystemdefined", v)) ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Lt<bool>("issystemdefined", v));

        /// <summary>
        /// Lte uses the plain range from MinKey to v with no extra filter.
        /// </summary>
        public static IndexQueryPlan IsSystemDefinedLte(bool v, IEnumerable<CollectionIndexInfo> indexes) => Resolve(indexes, "IsSystemDefined")?.Range(IndexKey.MinKey, IndexKey.Create(v)) ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Lte<bool>("issystemdefined", v));

        /// <summary>
        /// Both the index path and the scan path take lo then hi; with lo = false and hi = true the
        /// range spans every key from false to true.
        /// </summary>
        public static IndexQueryPlan IsSystemDefinedBetween(bool lo, bool hi, IEnumerable<CollectionIndexInfo> indexes) => Resolve(indexes, "IsSystemDefined")?.Range(IndexKey.Create(lo), IndexKey.Create(hi)) ?? IndexQueryPlan.Scan(BsonPredicateBuilder.Between<bool>("issystemdefined", lo, hi));

        /// <summary>
        /// On the index path each requested bool is converted to its own index key through Select,
        /// while the scan path passes vs unchanged to the In predicate.
        /// </summary>
        public static IndexQueryPlan IsSystemDefinedIn(IEnumerable<bool> vs, IEnumerable<CollectionIndexInfo> indexes) => Resolve(indexes, "IsSystemDefined")?.In(vs.Select(v => IndexKey.Create(v))) ?? IndexQueryPlan.Scan(BsonPredicateBuilder.In<bool>("issystemdefined", vs));

        /// <summary>
        /// The index path takes the minimum from the first key of the ordered BTree; without a
        /// matching index it falls back to a scanning Min aggregator over the field.
        /// </summary>
        public static IndexMinMax IsSystemDefinedMin(IReadOnlyList<CollectionIndexInfo> indexes) => Resolve(indexes, "IsSystemDefined")?.First() ?? IndexMinMax.Scan(BsonAggregator.Min("issystemdefined"));

        /// <summary>
        /// Maximum mirrors Min, reading the last index key or scanning with the Max aggregator.
        /// </summary>
        public static IndexMinMax IsSystemDefinedMax(IReadOnlyList<CollectionIndexInfo> indexes) => Resolve(indexes, "IsSystemDefined")?.Last() ?? IndexMinMax.Scan(BsonAggregator.Max("issystemdefined"));

        /// <summary>
        /// Finds an index the plan methods above can use and wraps its name in an IndexPlanBuilder;
        /// a null result is the signal each caller uses to fall back to scanning.
        /// </summary>
        private static IndexPlanBuilder? Resolve(IEnumerable<CollectionIndexInfo> indexes, string propertyPath)
        {
            // The first qualifying index in enumeration order wins, so if several indexes cover
            // the same property, the order of indexes decides which one is used. A null sequence
            // throws when enumerated.
            foreach (var idx in indexes)
            {
                // Only BTree indexes over exactly one property qualify, so a composite index is
                // skipped even if its first path is IsSystemDefined. The path is compared ignoring
                // case, so "issystemdefined" and "IsSystemDefined" both match.
                if (idx.Type == IndexType.BTree && idx.PropertyPaths.Length == 1 && idx.PropertyPaths[0].Equals(propertyPath, StringComparison.OrdinalIgnoreCase))
                    return new IndexPlanBuilder(idx.Name);
            }
            // Reached when no index qualifies, including when the index list is empty.
            return null;
        }
    }

    /// <summary>
    /// Filters for consent-definition documents. No method here takes index metadata, so every
    /// predicate is evaluated during a scan.
    /// </summary>
    public static class ConsentDefinitionDocumentFilter
    {
        public static BsonReaderPredicate PrivacyNoticeTextEq(string v) => BsonPredicateBuilder.Eq<string>("privacynoticetext", v);

        public static BsonReaderPredicate PrivacyNoticeTextContains(string v) => BsonPredicateBuilder.Contains("privacynoticetext", v);

        public static BsonReaderPredicate PrivacyNoticeTextStartsWith(string v) => BsonPredicateBuilder.StartsWith("privacynoticetext", v);

        public static BsonReaderPredicate PrivacyNoticeTextEndsWith(string v) => BsonPredicateBuilder.EndsWith("privacynoticetext", v);

        public static BsonReaderPredicate PrivacyNoticeTextIsNull() => BsonPredicateBuilder.IsNull("privacynoticetext");

        public static BsonReaderPredicate PrivacyNoticeTextIsNotNull() => BsonPredicateBuilder.IsNotNull("privacynoticetext");

        public static BsonReaderPredicate PrivacyNoticeUrlEq(string v) => BsonPredicateBuilder.Eq<string>("privacynoticeurl", v);

        public static BsonReaderPredicate PrivacyNoticeUrlContains(string v) => BsonPredicateBuilder.Contains("privacynoticeurl", v);

        public static BsonReaderPredicate PrivacyNoticeUrlStartsWith(string v) => BsonPredicateBuilder.StartsWith("privacynoticeurl", v);

        public static BsonReaderPredicate PrivacyNoticeUrlEndsWith(string v) => BsonPredicateBuilder.EndsWith("privacynoticeurl", v);

        public static BsonReaderPredicate PrivacyNoticeUrlIsNull() => BsonPredicateBuilder.IsNull("privacynoticeurl");

        public static BsonReaderPredicate PrivacyNoticeUrlIsNotNull() => BsonPredicateBuilder.IsNotNull("privacynoticeurl");

        /// <summary>
        /// PolicyVersionDate is filtered as a string, so Eq compares exact text and there are no
        /// Gt, Lt or Between builders for it.
        /// </summary>
        public static BsonReaderPredicate PolicyVersionDateEq(string v) => BsonPredicateBuilder.Eq<string>("policyversiondate", v);

        public static BsonReaderPredicate PolicyVersionDateContains(string v) => BsonPredicateBuilder.Contains("policyversiondate", v);

        public static BsonReaderPredicate PolicyVersionDateStartsWith(string v) => BsonPredicateBuilder.StartsWith("policyversiondate", v);

        public static BsonReaderPredicate PolicyVersionDateEndsWith(string v) => BsonPredicateBuilder.EndsWith("policyversiondate", v);

        public static BsonReaderPredicate PolicyVersionDateIsNull() => BsonPredicateBuilder.IsNull("policyversiondate");

        public static BsonReaderPredicate PolicyVersionDateIsNotNull() => BsonPredicateBuilder.IsNotNull("policyversiondate");

        /// <summary>
        /// LastUpdatedAt may be absent, so like RetentionMonths it gets IsNull and HasValue.
        /// </summary>
        public static BsonReaderPredicate LastUpdatedAtIsNull() => BsonPredicateBuilder.IsNull("lastupdatedat");

        public static BsonReaderPredicate LastUpdatedAtHasValue() => BsonPredicateBuilder.IsNotNull("lastupdatedat");

        public static BsonReaderPredicate LastUpdatedAtEq(DateTime v) => BsonPredicateBuilder.Eq<DateTime>("lastupdatedat", v);

        /// <summary>
        /// Comparisons are typed as DateTime, so ordering follows the time values rather than their
        /// text.
        /// </summary>
        public static BsonReaderPredicate LastUpdatedAtGt(DateTime v) => BsonPredicateBuilder.Gt<DateTime>("lastupdatedat", v);

        public static BsonReaderPredicate LastUpdatedAtGte(DateTime v) => BsonPredicateBuilder.Gte<DateTime>("lastupdatedat", v);

        public static BsonReaderPredicate LastUpdatedAtLt(DateTime v) => BsonPredicateBuilder.Lt<DateTime>("lastupdatedat", v);

        public static BsonReaderPredicate LastUpdatedAtLte(DateTime v) => BsonPredicateBuilder.Lte<DateTime>("lastupdatedat", v);

        /// <summary>
        /// Between takes lo before hi, like the integer version.
        /// </summary>
        public static BsonReaderPredicate LastUpdatedAtBetween(DateTime lo, DateTime hi) => BsonPredicateBuilder.Between<DateTime>("lastupdatedat", lo, hi);

        /// <summary>
        /// Matches documents whose LastUpdatedAt equals any of the supplied instants.
        /// </summary>
        public static BsonReaderPredicate LastUpdatedAtIn(IEnumerable<DateTime> vs) => BsonPredicateBuilder.In<DateTime>("lastupdatedat", vs);
    }
}
