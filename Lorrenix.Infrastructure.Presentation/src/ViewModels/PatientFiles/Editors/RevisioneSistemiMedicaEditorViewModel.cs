/*
 * Holds the editable state for a medical review of nine body systems, each stored as a nullable
 * issue flag plus free-text notes. LoadFrom copies each system's HasIssue and Notes out of
 * ClinicalComponents, and sets both to null when the review or that system is missing. Build turns
 * each pair into a SystemReviewItem or null through Item, then wraps the nine in a
 * RevisioneSistemiMedica that it returns only if at least one system holds data.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Lorrenix.Domain.PatientFiles;
using Lorrenix.Domain.PatientFiles.Components;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.PatientFiles.Editors
{
    public sealed partial class RevisioneSistemiMedicaEditorViewModel : ClinicalComponentEditor
    {
        /// <summary>
        /// The flag is bool? so that null can mean "not answered", distinct from false; Item counts
        /// false as real data.
        /// </summary>
        [ObservableProperty] private bool? _cardiovascularIssue;
        [ObservableProperty] private string? _cardiovascularNotes;

        [ObservableProperty] private bool? _respiratoryIssue;
        [ObservableProperty] private string? _respiratoryNotes;

        [ObservableProperty] private bool? _gastrointestinalIssue;
        [ObservableProperty] private string? _gastrointestinalNotes;

        [ObservableProperty] private bool? _genitourinaryIssue;
        [ObservableProperty] private string? _genitourinaryNotes;

        [ObservableProperty] private bool? _neurologicalIssue;
        [ObservableProperty] private string? _neurologicalNotes;

        [ObservableProperty] private bool? _endocrineIssue;
        [ObservableProperty] private string? _endocrineNotes;

        [ObservableProperty] private bool? _hematopoieticIssue;
        [ObservableProperty] private string? _hematopoieticNotes;

        [ObservableProperty] private bool? _osteoarticularIssue;
        [ObservableProperty] private string? _osteoarticularNotes;

        [ObservableProperty] private bool? _integumentaryIssue;
        [ObservableProperty] private string? _integumentaryNotes;

        public RevisioneSistemiMedicaEditorViewModel() : base(AnamnesisComponentCode.RevisioneSistemiMedica, "Revisione sistemi (medica)", false) { }

        public override void LoadFrom(ClinicalComponents c)
        {
            // When the record is missing, every null-conditional chain below evaluates to null, so
            // all eighteen properties are cleared rather than keeping values from an earlier load.
            var x = c.RevisioneSistemiMedica;
            CardiovascularIssue = x?.Cardiovascular?.HasIssue;
            CardiovascularNotes = x?.Cardiovascular?.Notes;
            RespiratoryIssue = x?.Respiratory?.HasIssue;
            RespiratoryNotes = x?.Respiratory?.Notes;
            GastrointestinalIssue = x?.Gastrointestinal?.HasIssue;
            GastrointestinalNotes = x?.Gastrointestinal?.Notes;
            GenitourinaryIssue = x?.Genitourinary?.HasIssue;
            GenitourinaryNotes = x?.Genitourinary?.Notes;
            NeurologicalIssue = x?.Neurological?.HasIssue;
            NeurologicalNotes = x?.Neurological?.Notes;
            EndocrineIssue = x?.Endocrine?.HasIssue;
            EndocrineNotes = x?.Endocrine?.Notes;
            HematopoieticIssue = x?.Hematopoietic?.HasIssue;
            HematopoieticNotes = x?.Hematopoietic?.Notes;
            OsteoarticularIssue = x?.Osteoarticular?.HasIssue;
            OsteoarticularNotes = x?.Osteoarticular?.Notes;
            IntegumentaryIssue = x?.Integumentary?.HasIssue;
            IntegumentaryNotes = x?.Integumentary?.Notes;
        }

        /// <summary>
        /// A system counts as filled when the flag has any value, including false, or the notes are
        /// non-null after Trim. For example, (false, null) builds an item, while (null, null) gives
        /// null. Trim runs twice: once for the test and once for the stored notes.
        /// </summary>
        private static SystemReviewItem? Item(bool? issue, string? notes)
            => (issue.HasValue || Trim(notes) is not null) ? new SystemReviewItem(issue, Trim(notes)) : null;

        public override object? Build()
        {
            // The nine items are passed in the same system order used by LoadFrom and by the null
            // checks below.
            var c = new RevisioneSistemiMedica(
                Item(CardiovascularIssue, CardiovascularNotes),
                Item(RespiratoryIssue, RespiratoryNotes),
                Item(GastrointestinalIssue, GastrointestinalNotes),
                Item(GenitourinaryIssue, GenitourinaryNotes),
                Item(NeurologicalIssue, NeurologicalNotes),
                Item(EndocrineIssue, EndocrineNotes),
                Item(HematopoieticIssue, HematopoieticNotes),
                Item(OsteoarticularIssue, OsteoarticularNotes),
                Item(IntegumentaryIssue, IntegumentaryNotes));
            // Returns null when Item returned null for all nine systems, so an editor with no
            // answers produces no component instead of an empty review.
            return c.Cardiovascular is null && c.Respiratory is null && c.Gastrointestinal is null &&
                   c.Genitourinary is null && c.Neurological is null && c.Endocrine is null &&
                   c.Hematopoietic is null && c.Osteoarticular is null && c.Integumentary is null ? null : c;
        }
    }
}
