using CommunityToolkit.Mvvm.ComponentModel;
using Lorrenix.Domain.Privacy;
using Lorrenix.Application.Privacy.DTOs;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.PatientFiles;

/// <summary>
/// View-model per una singola riga di consenso in <see cref="ConsentCaptureDialogViewModel"/>.
/// Mantiene lo stato Granted bindato a un toggle della UI.
/// </summary>
public partial class ConsentItemRowViewModel : ObservableObject
{
    /// <summary>Identificativo dell'item (riferimento al catalogo).</summary>
    public Guid Id { get; }

    /// <summary>Categoria di trattamento.</summary>
    public ConsentTreatmentCategory Category { get; }

    /// <summary>Etichetta localizzata della categoria per la UI.</summary>
    public string CategoryLabel => Category switch
    {
        ConsentTreatmentCategory.GeneralPersonalData => "Dati personali generali",
        ConsentTreatmentCategory.MarketingCommunications => "Comunicazioni marketing",
        ConsentTreatmentCategory.ThirdPartyDataSharing => "Condivisione con terzi",
        ConsentTreatmentCategory.ClinicalFile => "Cartella clinica",
        _ => "Altro"
    };

    /// <summary>Titolo breve dell'item.</summary>
    public string Title { get; }

    /// <summary>Descrizione estesa mostrata al utente.</summary>
    public string Description { get; }

    /// <summary>True se l'item è obbligatorio (consenso preventivato).</summary>
    public bool IsMandatory { get; }

    /// <summary>True se il consenso è stato concesso. Toggle bindato.</summary>
    [ObservableProperty]
    private bool _isGranted;

    /// <summary>
    /// Id, Category, Title, Description and IsMandatory are set only here. IsGranted is the only
    /// property that raises change notifications for the UI.
    /// </summary>
    public ConsentItemRowViewModel(ConsentItemDto dto)
    {
        Id = dto.Id;
        Category = dto.Category;
        Title = dto.Title;
        Description = dto.Description;
        IsMandatory = dto.IsMandatory;
        // The toggle starts at the item's IsMandatory value. Mandatory items open already granted
        // and optional ones open not granted, so the user only has to opt in to the optional ones.
        IsGranted = dto.IsMandatory;
    }
}
