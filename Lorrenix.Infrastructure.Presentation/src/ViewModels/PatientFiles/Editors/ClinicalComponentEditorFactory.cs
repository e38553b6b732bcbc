/*
 * Builds the ordered list of editor ViewModels for a professional profile. CreateForProfile gets
 * the ordered component codes from ProfessionComposition.For. It skips DatiPaziente and turns each
 * remaining code into a new editor through Create, dropping any code that maps to null. For
 * example, codes [DatiPaziente, MotivoConsulto, a code not listed in Create] produce a list
 * holding only one MotivoConsultoEditorViewModel. The order of the returned editors follows the
 * composition order.
 */
namespace Lorrenix.Infrastructure.Presentation.ViewModels.PatientFiles.Editors;

using System.Collections.Generic;

using Lorrenix.Application.PatientFiles.Composition;
using Lorrenix.Domain.PatientFiles;

// Maps a professional profile to the ordered editor ViewModels that the patient file page should render. Components
// without an editor are skipped silently rather than throwing — adding a new editor later just populates the
// matching entry in Create without changing call sites.
public static class ClinicalComponentEditorFactory
{
    /// <summary>
    /// The result keeps the composition order and can be shorter than the code list, but never
    /// longer.
    /// </summary>
    public static IReadOnlyList<ClinicalComponentEditor> CreateForProfile(ProfessionalProfile profile)
    {
        IReadOnlyList<AnamnesisComponentCode> codes = ProfessionComposition.For(profile);
        // The capacity is set to codes.Count because that is the upper bound; skipped codes only
        // leave unused capacity.
        List<ClinicalComponentEditor> editors = new(codes.Count);
        foreach (AnamnesisComponentCode code in codes)
        {
            // DatiPaziente never gets an editor here, whatever Create would return for
            // it.
            if (code == AnamnesisComponentCode.DatiPaziente)
            {
                continue;
            }

            // Each call returns a new instance, so editors never share field state between
            // profiles or page loads.
            ClinicalComponentEditor? editor = Create(code);
            // A null editor means Create has no arm for this code, so the component is left out of
            // the page instead of raising an error.
            if (editor is not null)
            {
                editors.Add(editor);
            }
        }

        return editors;
    }

    /// <summary>
    /// Maps one code to a new editor, or null when no arm matches. An editor added here also needs
    /// a matching arm in ClinicalComponentEditor.WriteTo; otherwise WriteTo falls to its default
    /// and returns the bundle unchanged, so that editor's input is never saved.
    /// </summary>
    public static ClinicalComponentEditor? Create(AnamnesisComponentCode code) => code switch
    {
        AnamnesisComponentCode.ContattiEmergenza => new ContattiEmergenzaEditorViewModel(),
        AnamnesisComponentCode.MedicoCurante => new MedicoCuranteEditorViewModel(),
        AnamnesisComponentCode.MotivoConsulto => new MotivoConsultoEditorViewModel(),
        AnamnesisComponentCode.CaratteristicheDolore => new CaratteristicheDoloreEditorViewModel(),
        AnamnesisComponentCode.BodyChart => new BodyChartEditorViewModel(),
        AnamnesisComponentCode.SintomiAssociati => new SintomiAssociatiEditorViewModel(),
        AnamnesisComponentCode.LimitazioniFunzionali => new LimitazioniFunzionaliEditorViewModel(),
        AnamnesisComponentCode.StileDiVita => new StileDiVitaEditorViewModel(),
        AnamnesisComponentCode.AnamnesiPatologicaRemota => new AnamnesiPatologicaRemotaEditorViewModel(),
        AnamnesisComponentCode.AnamnesiPatologicaProssima => new AnamnesiPatologicaProssimaEditorViewModel(),
        AnamnesisComponentCode.AnamnesiFamiliare => new AnamnesiFamiliareEditorViewModel(),
        AnamnesisComponentCode.AllergieIntolleranze => new AllergieIntolleranzeEditorViewModel(),
        AnamnesisComponentCode.TerapiaFarmacologica => new TerapiaFarmacologicaEditorViewModel(),
        AnamnesisComponentCode.RevisioneSistemiOsteopatica => new RevisioneSistemiOsteopaticaEditorViewModel(),
        AnamnesisComponentCode.ValutazioneBiomeccanica => new ValutazioneBiomeccanicaEditorViewModel(),
        AnamnesisComponentCode.RedFlags => new RedFlagsEditorViewModel(),
        AnamnesisComponentCode.AnamnesiLocomotore => new AnamnesiLocomotoreEditorViewModel(),
        AnamnesisComponentCode.AnamnesiGinecologica => new AnamnesiGinecologicaEditorViewModel(),
        AnamnesisComponentCode.AnamnesiLavorativa => new AnamnesiLavorativaEditorViewModel(),
        AnamnesisComponentCode.AnamnesiPatologicaRemotaMedica => new AnamnesiPatologicaRemotaMedicaEditorViewModel(),
        AnamnesisComponentCode.AnamnesiPatologicaProssimaMedica => new AnamnesiPatologicaProssimaMedicaEditorViewModel
        (),
        AnamnesisComponentCode.AnamnesiFisiologicaMedica => new AnamnesiFisiologicaMedicaEditorViewModel(),
        AnamnesisComponentCode.RevisioneSistemiMedica => new RevisioneSistemiMedicaEditorViewModel(),
        AnamnesisComponentCode.MotivoConsultazionePsicologica => new MotivoConsultazionePsicologicaEditorViewModel(),
        AnamnesisComponentCode.StoriaProblemaPsicologico => new StoriaProblemaPsicologicoEditorViewModel(),
        AnamnesisComponentCode.StoriaPersonaleSviluppo => new StoriaPersonaleSviluppoEditorViewModel(),
        AnamnesisComponentCode.ProfiloPersonalita => new ProfiloPersonalitaEditorViewModel(),
        AnamnesisComponentCode.AnamnesiPsichiatrica => new AnamnesiPsichiatricaEditorViewModel(),
        AnamnesisComponentCode.RischioClinico => new RischioClinicoEditorViewModel(),
        _ => null,
    };
}
