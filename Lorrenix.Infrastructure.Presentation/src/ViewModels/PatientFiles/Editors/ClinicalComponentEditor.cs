namespace Lorrenix.Infrastructure.Presentation.ViewModels.PatientFiles.Editors;

using System.Collections.Generic;
using System.Linq;

using CommunityToolkit.Mvvm.ComponentModel;

using Lorrenix.Domain.PatientFiles;
using Lorrenix.Domain.PatientFiles.Components;

// Backing ViewModel for one clinical component editor. Editors load from the immutable component bundle and write a
// new ClinicalComponents back on save. Empty strings collapse to null, and a component with no input at all builds to
// null, so only filled components are persisted.
public abstract class ClinicalComponentEditor : ObservableObject
{
    /// <summary>
    /// Code picks the bundle slot that WriteTo fills, so a subclass must pass the code whose record
    /// type its Build returns.
    /// </summary>
    protected ClinicalComponentEditor(AnamnesisComponentCode code, string title, bool isCritical = false)
    {
        this.Code = code;
        this.Title = title;
        this.IsCritical = isCritical;
    }

    public AnamnesisComponentCode Code { get; }

    public string Title { get; }

    // Marks components the UI should highlight (e.g. red flags).
    public bool IsCritical { get; }

    /// <summary>
    /// Implementations set every field even when the component is missing from the bundle, so a
    /// reused editor never keeps input from a previous load.
    /// </summary>
    public abstract void LoadFrom(ClinicalComponents components);

    /// <summary>
    /// Returns null when nothing was entered, else the record type matching Code. WriteTo casts the
    /// result to that type, so any other type throws InvalidCastException on save.
    /// </summary>
    public abstract object? Build();

    // Push this editor's component into the matching slot of the bundle by switching on Code. Kept here (not per
    // subclass) so a new component only needs Build + LoadFrom + a registry mapping — the bundle record already carries
    // one named slot per component.
    public ClinicalComponents WriteTo(ClinicalComponents bundle) => this.Code switch
    {
        AnamnesisComponentCode.ContattiEmergenza => bundle with { ContattiEmergenza = (ContattiEmergenza?)this.Build() },
        AnamnesisComponentCode.MedicoCurante => bundle with { MedicoCurante = (MedicoCurante?)this.Build() },
        AnamnesisComponentCode.Consensi => bundle with { Consensi = (Consensi?)this.Build() },
        AnamnesisComponentCode.MotivoConsulto => bundle with { MotivoConsulto = (MotivoConsulto?)this.Build() },
        AnamnesisComponentCode.CaratteristicheDolore => bundle with
        {
            CaratteristicheDolore = (CaratteristicheDolore?)this.Build()
        },
        AnamnesisComponentCode.BodyChart => bundle with { BodyChart = (BodyChart?)this.Build() },
        AnamnesisComponentCode.SintomiAssociati => bundle with
        {
            SintomiAssociati = (SintomiAssociati?)this.Build()
        },
        AnamnesisComponentCode.LimitazioniFunzionali => bundle with
        {
            LimitazioniFunzionali = (LimitazioniFunzionali?)this.Build()
        },
        AnamnesisComponentCode.StileDiVita => bundle with { StileDiVita = (StileDiVita?)this.Build() },
        AnamnesisComponentCode.AnamnesiGinecologica => bundle with
        {
            AnamnesiGinecologica = (AnamnesiGinecologica?)this.Build()
        },
        AnamnesisComponentCode.AnamnesiLavorativa => bundle with
        {
            AnamnesiLavorativa = (AnamnesiLavorativa?)this.Build()
        },
        AnamnesisComponentCode.AnamnesiPatologicaRemota => bundle with
        {
            AnamnesiPatologicaRemota = (AnamnesiPatologicaRemota?)this.Build()
        },
        AnamnesisComponentCode.AnamnesiPatologicaRemotaMedica => bundle with
        {
            AnamnesiPatologicaRemotaMedica = (AnamnesiPatologicaRemotaMedica?)this.Build()
        },
        AnamnesisComponentCode.AnamnesiPatologicaProssima => bundle with
        {
            AnamnesiPatologicaProssima = (AnamnesiPatologicaProssima?)this.Build()
        },
        AnamnesisComponentCode.AnamnesiPatologicaProssimaMedica => bundle with
        {
            AnamnesiPatologicaProssimaMedica = (AnamnesiPatologicaProssimaMedica?)this.Build()
        },
        AnamnesisComponentCode.AnamnesiFamiliare => bundle with
        {
            AnamnesiFamiliare = (AnamnesiFamiliare?)this.Build()
        },
        AnamnesisComponentCode.AnamnesiFisiologicaMedica => bundle with
        {
            AnamnesiFisiologicaMedica = (AnamnesiFisiologicaMedica?)this.Build()
        },
        AnamnesisComponentCode.AllergieIntolleranze => bundle with
        {
            AllergieIntolleranze = (AllergieIntolleranze?)this.Build()
        },
        AnamnesisComponentCode.TerapiaFarmacologica => bundle with
        {
            TerapiaFarmacologica = (TerapiaFarmacologica?)this.Build()
        },
        AnamnesisComponentCode.RevisioneSistemiOsteopatica => bundle with
        {
            RevisioneSistemiOsteopatica = (RevisioneSistemiOsteopatica?)this.Build()
        },
        AnamnesisComponentCode.RevisioneSistemiMedica => bundle with
        {
            RevisioneSistemiMedica = (RevisioneSistemiMedica?)this.Build()
        },
        AnamnesisComponentCode.ValutazioneBiomeccanica => bundle with
        {
            ValutazioneBiomeccanica = (ValutazioneBiomeccanica?)this.Build()
        },
        AnamnesisComponentCode.RedFlags => bundle with { RedFlags = (RedFlags?)this.Build() },
        AnamnesisComponentCode.AnamnesiLocomotore => bundle with
        {
            AnamnesiLocomotore = (AnamnesiLocomotore?)this.Build()
        },
        AnamnesisComponentCode.MotivoConsultazionePsicologica => bundle with
        {
            MotivoConsultazionePsicologica = (MotivoConsultazionePsicologica?)this.Build()
        },
        AnamnesisComponentCode.StoriaProblemaPsicologico => bundle with
        {
            StoriaProblemaPsicologico = (StoriaProblemaPsicologico?)this.Build()
        },
        AnamnesisComponentCode.StoriaPersonaleSviluppo => bundle with
        {
            StoriaPersonaleSviluppo = (StoriaPersonaleSviluppo?)this.Build()
        },
        AnamnesisComponentCode.ProfiloPersonalita => bundle with
        {
            ProfiloPersonalita = (ProfiloPersonalita?)this.Build()
        },
        AnamnesisComponentCode.AnamnesiPsichiatrica => bundle with
        {
            AnamnesiPsichiatrica = (AnamnesiPsichiatrica?)this.Build()
        },
        AnamnesisComponentCode.RischioClinico => bundle with { RischioClinico = (RischioClinico?)this.Build() },
        _ => bundle,
    };

    // Convenience for the editor's "is this component filled?" predicate. Subclasses still implement Build()
    // explicitly so the call-site logic is unambiguous; this just avoids duplicating the not-null check.
    public bool HasContent => this.Build() is not null;

    /// <summary>
    /// Whitespace-only input becomes null so blank fields are stored as "not collected". Example: "
    /// abc " gives "abc", "   " gives null.
    /// </summary>
    protected static string? Trim(string? s) => string.IsNullOrWhiteSpace(s) ? null : s.Trim();

    // Splits a multiline text box into a list of trimmed, non-empty lines; input without any line maps to null
    // (= "not collected").
    protected static IReadOnlyList<string>? SplitLines(string? text)
    {
        // Whitespace-only text returns early, so the split below always sees at least one
        // non-blank character.
        if (string.IsNullOrWhiteSpace(text))
        {
            return null;
        }

        // Splits on '\n' only. A CRLF line keeps its '\r' until Trim removes it.
        // RemoveEmptyEntries drops only truly empty pieces, so the Where drops lines that were
        // blank after trimming. Example: "a\r\n \r\n b " gives ["a", "b"].
        List<string> lines = [.. text.Split('\n', System.StringSplitOptions.RemoveEmptyEntries)
            .Select(l => l.Trim())
            .Where(l => l.Length > 0)];
        return lines.Count == 0 ? null : lines;
    }

    /// <summary>
    /// Inverse of SplitLines for loading into a text box. Null and empty lists both map to null, so
    /// the field shows as blank. Loading and saving again returns the same trimmed lines.
    /// </summary>
    protected static string? JoinLines(IReadOnlyList<string>? lines)
        => lines is null || lines.Count == 0 ? null : string.Join('\n', lines);
}
