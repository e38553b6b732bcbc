/*
 * Presents an osteopathic review of systems as four areas, each an issue flag plus notes, all
 * stored in Values. Three of the flags are nullable bools read with "as bool?"; the
 * gastrointestinal flag is a plain bool unboxed directly. OnTypedChanged sets every flag to false
 * and every note to null, then copies the component's values when Typed is a
 * RevisioneSistemiOsteopatica.
 */
using Lorrenix.Domain.PatientFiles.Components;
using Lorrenix.Domain.PatientFiles.Events;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.PatientFiles.Editors;

public sealed partial class RevisioneSistemiOsteopaticaEditorViewModel : PatientFileSectionEditorBase
{
    public RevisioneSistemiOsteopaticaEditorViewModel() : base(
        "Revisione dei sistemi — Osteopatia",
        caption: "Revisione sistemi (osteop.)",
        editCardTitle: "Revisione dei sistemi (osteopatia)")
    {
    }

    /// <summary>
    /// Reading with "as bool?" turns a null entry into null, so these three flags can show an unset
    /// state.
    /// </summary>
    public bool? GenitourinaryIssue { get => Values["genitourinaryIssue"] as bool?; set => Values["genitourinaryIssue"] = value; }
    public string? GenitourinaryNotes { get => Values["genitourinaryNotes"] as string; set => Values["genitourinaryNotes"] = value; }
    public bool? VisualIssue { get => Values["visualIssue"] as bool?; set => Values["visualIssue"] = value; }
    public string? VisualNotes { get => Values["visualNotes"] as string; set => Values["visualNotes"] = value; }
    public bool? StomatognathicIssue { get => Values["stomatognathicIssue"] as bool?; set => Values["stomatognathicIssue"] = value; }
    public string? StomatognathicNotes { get => Values["stomatognathicNotes"] as string; set => Values["stomatognathicNotes"] = value; }
    /// <summary>
    /// Unlike the three flags above, this getter uses a (bool) cast, so the entry must hold a bool;
    /// a null entry makes the read throw.
    /// </summary>
    public bool GastrointestinalIssue { get => (bool)Values["gastrointestinalIssue"]!; set => Values["gastrointestinalIssue"] = value; }
    public string? GastrointestinalNotes { get => Values["gastrointestinalNotes"] as string; set => Values["gastrointestinalNotes"] = value; }

    protected override void OnTypedChanged()
    {
        using var _ = SuppressValueChangeNotifications();
        // The nullable flags start here from false, not null, before any component values are
        // applied.
        GenitourinaryIssue = false;
        GenitourinaryNotes = null;
        VisualIssue = false;
        VisualNotes = null;
        StomatognathicIssue = false;
        StomatognathicNotes = null;
        GastrointestinalIssue = false;
        GastrointestinalNotes = null;
        if (Typed is not PatientFileComponent.RevisioneSistemiOsteopatica revisione) return;
        GenitourinaryIssue = revisione.GenitourinaryIssue;
        GenitourinaryNotes = revisione.GenitourinaryNotes;
        VisualIssue = revisione.VisualIssue;
        VisualNotes = revisione.VisualNotes;
        StomatognathicIssue = revisione.StomatognathicIssue;
        StomatognathicNotes = revisione.StomatognathicNotes;
        GastrointestinalIssue = revisione.GastrointestinalIssue;
        GastrointestinalNotes = revisione.GastrointestinalNotes;
    }
}
