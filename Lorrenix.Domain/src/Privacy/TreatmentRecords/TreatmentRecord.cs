using ErrorOr;
using Lorrenix.Domain.Primitives;

namespace Lorrenix.Domain.Privacy.TreatmentRecords;

/// <summary>
/// Article 30 - register of processing activities ("Registro dei trattamenti").
/// The data controller must keep a record of all processing activities. The data processor
/// must keep a record of all categories of processing activities carried out on behalf of
/// a controller.
/// </summary>
public sealed class TreatmentRecord : Entity<TreatmentRecordId>
{
    public string Name { get; private set; } = string.Empty;

    public string Purpose { get; private set; } = string.Empty;

    /// <summary>The legal basis that authorises the processing.</summary>
    public LegalBasis LegalBasis { get; private set; }

    /// <summary>Categories of personal data processed (e.g. sanitary, contacts, financial).</summary>
    public string DataCategories { get; private set; } = string.Empty;

    /// <summary>Categories of data subjects (e.g. patients, employees, collaborators).</summary>
    public string DataSubjectCategories { get; private set; } = string.Empty;

    /// <summary>Recipients or categories of recipients (may be another controller, processor or institutional body).</summary>
    public string? Recipients { get; private set; }

    /// <summary>Where and for what purpose data are transferred outside the EU.</summary>
    public string? ThirdCountryTransfers { get; private set; }

    /// <summary>Maximum storage period expressed in months.</summary>
    public int? RetentionMonths { get; private set; }

    /// <summary>Technical and organisational security measures in force.</summary>
    public string? SecurityMeasures { get; private set; }

    /// <summary>When true this is a template seeded by the system.</summary>
    public bool IsSystemDefined { get; private set; }

    /// <summary>
    /// Private, so every instance comes from either Create, which validates, or Rehydrate, which
    /// does not.
    /// </summary>
    private TreatmentRecord(TreatmentRecordId id) : base(id) { }

    /// <summary>
    /// Validates before building, so an invalid record is never constructed. Checks run in the
    /// order below and only the first failure is returned: a call with both an empty name and an
    /// empty purpose reports only TR.Name.
    /// </summary>
    public static ErrorOr<TreatmentRecord> Create(
        TreatmentRecordId id,
        string name,
        string purpose,
        LegalBasis legalBasis,
        string dataCategories,
        string dataSubjectCategories,
        string? recipients = null,
        string? thirdCountryTransfers = null,
        int? retentionMonths = null,
        string? securityMeasures = null,
        bool isSystemDefined = false)
    {
        if (string.IsNullOrWhiteSpace(name))
            return Error.Validation("TR.Name", "Il nome del trattamento è obbligatorio.");

        if (string.IsNullOrWhiteSpace(purpose))
            return Error.Validation("TR.Purpose", "Lo scopo è obbligatorio.");

        if (string.IsNullOrWhiteSpace(dataCategories))
            return Error.Validation("TR.DataCategories", "Le categorie di dati sono obbligatorie.");

        if (string.IsNullOrWhiteSpace(dataSubjectCategories))
            return Error.Validation("TR.DataSubjectCategories",
                "Le categorie di interessati sono obbligatorie.");

        // Null (no period stated) and zero both pass; only negative values such as -1 are
        // rejected.
        if (retentionMonths is < 0)
            return Error.Validation("TR.RetentionMonths", "Mesi di ritenzione non validi.");

        // Required texts are stored trimmed. Optional texts are trimmed when present, so a
        // whitespace-only value becomes an empty string rather than null.
        return new TreatmentRecord(id)
        {
            Name = name.Trim(),
            Purpose = purpose.Trim(),
            LegalBasis = legalBasis,
            DataCategories = dataCategories.Trim(),
            DataSubjectCategories = dataSubjectCategories.Trim(),
            Recipients = recipients?.Trim(),
            ThirdCountryTransfers = thirdCountryTransfers?.Trim(),
            RetentionMonths = retentionMonths,
            SecurityMeasures = securityMeasures?.Trim(),
            IsSystemDefined = isSystemDefined
        };
    }

    /// <summary>
    /// Same checks, in the same order, as Create. IsSystemDefined is not a parameter, so the flag
    /// set at creation is never changed here.
    /// </summary>
    public ErrorOr<Updated> Update(
        string name,
        string purpose,
        LegalBasis legalBasis,
        string dataCategories,
        string dataSubjectCategories,
        string? recipients,
        string? thirdCountryTransfers,
        int? retentionMonths,
        string? securityMeasures)
    {
        if (string.IsNullOrWhiteSpace(name))
            return Error.Validation("TR.Name", "Il nome del trattamento è obbligatorio.");

        if (string.IsNullOrWhiteSpace(purpose))
            return Error.Validation("TR.Purpose", "Lo scopo è obbligatorio.");

        if (string.IsNullOrWhiteSpace(dataCategories))
            return Error.Validation("TR.DataCategories", "Le categorie di dati sono obbligatorie.");

        if (string.IsNullOrWhiteSpace(dataSubjectCategories))
            return Error.Validation("TR.DataSubjectCategories",
                "Le categorie di interessati sono obbligatorie.");

        if (retentionMonths is < 0)
            return Error.Validation("TR.RetentionMonths", "Mesi di ritenzione non validi.");

        // Every check above runs before the first assignment, so a failed update leaves the record
        // exactly as it was.
        Name = name.Trim();
        Purpose = purpose.Trim();
        LegalBasis = legalBasis;
        DataCategories = dataCategories.Trim();
        DataSubjectCategories = dataSubjectCategories.Trim();
        Recipients = recipients?.Trim();
        ThirdCountryTransfers = thirdCountryTransfers?.Trim();
        RetentionMonths = retentionMonths;
        SecurityMeasures = securityMeasures?.Trim();

        return Result.Updated;
    }

    /// <summary>
    /// Restores a stored record as it is, with no validation or trimming, and takes IsSystemDefined
    /// from storage. Values that Create would reject are accepted here.
    /// </summary>
    public static TreatmentRecord Rehydrate(
        TreatmentRecordId id,
        string name,
        string purpose,
        LegalBasis legalBasis,
        string dataCategories,
        string dataSubjectCategories,
        string? recipients,
        string? thirdCountryTransfers,
        int? retentionMonths,
        string? securityMeasures,
        bool isSystemDefined)
    {
        return new TreatmentRecord(id)
        {
            Name = name,
            Purpose = purpose,
            LegalBasis = legalBasis,
            DataCategories = dataCategories,
            DataSubjectCategories = dataSubjectCategories,
            Recipients = recipients,
            ThirdCountryTransfers = thirdCountryTransfers,
            RetentionMonths = retentionMonths,
            SecurityMeasures = securityMeasures,
            IsSystemDefined = isSystemDefined
        };
    }
}
