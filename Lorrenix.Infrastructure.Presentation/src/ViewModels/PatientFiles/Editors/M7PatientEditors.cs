/*
 * Three editor view models convert between a patient's ClinicalComponents and bindable properties
 * for one anamnesis section each. LoadFrom copies the stored section into generated observable
 * properties, falling back to defaults when the section is absent. Build turns the edited values
 * back into a new domain record, or returns null when nothing worth saving was entered. Each
 * constructor passes its component code and display title to the shared base class. The
 * functional-limitations editor also keeps the loaded ADL list in a private field, so Build can
 * pass it through unchanged.
 */
using System;
using CommunityToolkit.Mvvm.ComponentModel;
using Lorrenix.Domain.PatientFiles;
using Lorrenix.Domain.PatientFiles.Components;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.PatientFiles.Editors;

public sealed partial class SintomiAssociatiEditorViewModel : ClinicalComponentEditor
{
    [ObservableProperty] private bool _paresthesias;
    [ObservableProperty] private bool _nausea;
    [ObservableProperty] private bool _vertigo;
    [ObservableProperty] private string? _otherSymptoms;
    [ObservableProperty] private string? _clinicalNotes;

    public SintomiAssociatiEditorViewModel()
        : base(AnamnesisComponentCode.SintomiAssociati, "Sintomi associati") { }

    public override void LoadFrom(ClinicalComponents c)
    {
        // A missing SintomiAssociati loads every flag as false and both texts as null, so calling
        // Build on an untouched editor returns null.
        Paresthesias = c.SintomiAssociati?.Paresthesias ?? false;
        Nausea = c.SintomiAssociati?.Nausea ?? false;
        Vertigo = c.SintomiAssociati?.Vertigo ?? false;
        OtherSymptoms = c.SintomiAssociati?.OtherSymptoms;
        ClinicalNotes = c.SintomiAssociati?.ClinicalNotes;
    }

    public override object? Build()
    {
        // Any ticked flag is enough to save. For example, with only Nausea ticked and both texts
        // null, Build returns SintomiAssociati(false, true, false, null, null).
        if (!Paresthesias && !Nausea && !Vertigo && Trim(OtherSymptoms) is null && Trim(ClinicalNotes) is null) return null;
        return new SintomiAssociati(Paresthesias, Nausea, Vertigo, Trim(OtherSymptoms), Trim(ClinicalNotes));
    }
}

public sealed partial class LimitazioniFunzionaliEditorViewModel : ClinicalComponentEditor
{
    [ObservableProperty] private string? _workLimitations;
    [ObservableProperty] private string? _sportLimitations;
    [ObservableProperty] private string? _adlNotes;
    /// <summary>
    /// Starts as an empty list, so Build still works and its Count check holds if LoadFrom was
    /// never called.
    /// </summary>
    private IReadOnlyList<FunctionalLimitation> _adl = Array.Empty<FunctionalLimitation>();

    public LimitazioniFunzionaliEditorViewModel()
        : base(AnamnesisComponentCode.LimitazioniFunzionali, "Limitazioni funzionali") { }

    public override void LoadFrom(ClinicalComponents c)
    {
        WorkLimitations = c.LimitazioniFunzionali?.WorkLimitations;
        SportLimitations = c.LimitazioniFunzionali?.SportLimitations;
        // A missing component or a null Adl both become an empty list, so _adl is never null.
        _adl = c.LimitazioniFunzionali?.Adl ?? Array.Empty<FunctionalLimitation>();
        int n = c.LimitazioniFunzionali?.Adl?.Count ?? 0;
        // For example, three stored activities give "3 attività ADL registrate (editor strutturato
        // M7)."; zero or missing activities clear the note.
        AdlNotes = n > 0 ? $"{n} attività ADL registrate (editor strutturato M7)." : null;
    }

    public override object? Build()
    {
        string? w = Trim(WorkLimitations);
        string? s = Trim(SportLimitations);
        // Build returns null only when both texts Trim to null and there are no ADL entries. A
        // record with activities but no text is still saved.
        if (w is null && s is null && _adl.Count == 0) return null;
        // The ADL list is not edited here (LoadFrom only reports its count in AdlNotes), so the
        // activities loaded are saved back unchanged.
        return new LimitazioniFunzionali(_adl, w, s);
    }
}

public sealed partial class RevisioneSistemiOsteopaticaEditorViewModel : ClinicalComponentEditor
{
    /// <summary>
    /// These flags are nullable, so null (not assessed) stays distinct from false (assessed, no
    /// issue).
    /// </summary>
    [ObservableProperty] private bool? _respiratoryIssue;
    [ObservableProperty] private string? _respiratoryNotes;
    [ObservableProperty] private bool? _cardiovascularIssue;
    [ObservableProperty] private string? _cardiovascularNotes;
    [ObservableProperty] private bool? _gastrointestinalIssue;
    [ObservableProperty] private string? _gastrointestinalNotes;
    [ObservableProperty] private bool? _genitourinaryIssue;
    [ObservableProperty] private string? _genitourinaryNotes;
    [ObservableProperty] private bool? _visualIssue;
    [ObservableProperty] private string? _visualNotes;
    [ObservableProperty] private bool? _stomatognathicIssue;
    [ObservableProperty] private string? _stomatognathicNotes;

    public RevisioneSistemiOsteopaticaEditorViewModel()
        : base(AnamnesisComponentCode.RevisioneSistemiOsteopatica, "Revisione sistemi (osteopatica)") { }

    public override void LoadFrom(ClinicalComponents c)
    {
        RevisioneSistemiOsteopatica? r = c.RevisioneSistemiOsteopatica;
        // A missing component or a missing system item loads both the flag and the notes for that
        // system as null.
        bool? respIssue = r?.Respiratory?.HasIssue; string? respNotes = r?.Respiratory?.Notes;
        RespiratoryIssue = respIssue; RespiratoryNotes = respNotes;
        bool? cardIssue = r?.Cardiovascular?.HasIssue; string? cardNotes = r?.Cardiovascular?.Notes;
        CardiovascularIssue = cardIssue; CardiovascularNotes = cardNotes;
        bool? gastIssue = r?.Gastrointestinal?.HasIssue; string? gastNotes = r?.Gastrointestinal?.Notes;
        GastrointestinalIssue = gastIssue; GastrointestinalNotes = gastNotes;
        bool? genIssue = r?.Genitourinary?.HasIssue; string? genNotes = r?.Genitourinary?.Notes;
        GenitourinaryIssue = genIssue; GenitourinaryNotes = genNotes;
        bool? visIssue = r?.Visual?.HasIssue; string? visNotes = r?.Visual?.Notes;
        VisualIssue = visIssue; VisualNotes = visNotes;
        bool? stomIssue = r?.Stomatognathic?.HasIssue; string? stomNotes = r?.Stomatognathic?.Notes;
        StomatognathicIssue = stomIssue; StomatognathicNotes = stomNotes;
    }

    /// <summary>
    /// Returns null only when the flag is null and the notes Trim to null. An explicit false still
    /// produces an item: Item(false, null) gives SystemReviewItem(false, null), while Item(null,
    /// null) gives null.
    /// </summary>
    private static SystemReviewItem? Item(bool? issue, string? notes)
        => issue is null && Trim(notes) is null ? null : new SystemReviewItem(issue, Trim(notes));

    public override object? Build()
    {
        // All six items are built first. The check below then returns the record only if at least
        // one of them is non-null.
        var r = new RevisioneSistemiOsteopatica(
            Item(RespiratoryIssue, RespiratoryNotes),
            Item(CardiovascularIssue, CardiovascularNotes),
            Item(GastrointestinalIssue, GastrointestinalNotes),
            Item(GenitourinaryIssue, GenitourinaryNotes),
            Item(VisualIssue, VisualNotes),
            Item(StomatognathicIssue, StomatognathicNotes));
        // Il componente è nullable per design (parte opzionale); se non c'è nulla da salvare torna null.
        return r.Respiratory is null && r.Cardiovascular is null && r.Gastrointestinal is null
               && r.Genitourinary is null && r.Visual is null && r.Stomatognathic is null ? null : r;
    }
}
