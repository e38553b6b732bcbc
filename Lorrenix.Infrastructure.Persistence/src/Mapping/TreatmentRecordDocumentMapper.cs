/*
 * Converts treatment records to stored documents and back, copying every field directly except the
 * legal basis, which is stored by its enum name.
 */
using Lorrenix.Domain.Privacy;
using Lorrenix.Domain.Privacy.TreatmentRecords;
using Lorrenix.Infrastructure.Persistence.Documents;

namespace Lorrenix.Infrastructure.Persistence.Mapping;

internal static class TreatmentRecordDocumentMapper
{
    internal static TreatmentRecordDocument ToDocument(TreatmentRecord tr)
    {
        return new TreatmentRecordDocument
        {
            Id                     = tr.Id,
            Name                   = tr.Name,
            Purpose                = tr.Purpose,
            LegalBasis             = tr.LegalBasis.ToString(),
            DataCategories         = tr.DataCategories,
            DataSubjectCategories  = tr.DataSubjectCategories,
            Recipients             = tr.Recipients,
            ThirdCountryTransfers  = tr.ThirdCountryTransfers,
            RetentionMonths        = tr.RetentionMonths,
            SecurityMeasures       = tr.SecurityMeasures,
            IsSystemDefined        = tr.IsSystemDefined,
        };
    }

    internal static TreatmentRecord ToDomain(TreatmentRecordDocument doc)
    {
        // Enum.Parse throws ArgumentException for a stored legal basis it cannot match, so a bad
        // value fails the whole read with an exception instead of returning an error.
        return TreatmentRecord.Rehydrate(
            doc.Id,
            doc.Name,
            doc.Purpose,
            Enum.Parse<LegalBasis>(doc.LegalBasis),
            doc.DataCategories,
            doc.DataSubjectCategories,
            doc.Recipients,
            doc.ThirdCountryTransfers,
            doc.RetentionMonths,
            doc.SecurityMeasures,
            doc.IsSystemDefined);
    }
}
