using CommunityToolkit.Mvvm.ComponentModel;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.PatientFiles.Editors;

/// <summary>
/// Una vista del body-chart come voce di selezione (Fronte / Retro / Sinistro / Destro):
/// il binding espone chiave, etichetta e URI dell'immagine.
/// </summary>
public sealed partial class BodyChartViewItemViewModel : ObservableObject
{
    /// <summary>Chiave di tipo della vista (es. <c>"front"</c>, <c>"back"</c>, <c>"left"</c>, <c>"right"</c>).</summary>
    public string Key { get; }

    /// <summary>Etichetta mostrata nella toolbar.</summary>
    public string Label { get; }

    /// <summary>
    /// URI Avalonia dell'immagine del body-chart per questa vista (es.
    /// <c>"avares://Lorrenix.Infrastructure.Presentation/Assets/BodyChart/front.png"</c>).
    /// </summary>
    public string ImageUri { get; }

    /// <summary>
    /// <see langword="true"/> quando questa voce è la vista attualmente mostrata nel canvas.
    /// </summary>
    [ObservableProperty] private bool _isSelected;

    /// <summary>
    /// <see langword="true"/> quando la vista corrispondente contiene almeno un tratto di
    /// disegno, da usare per indicatori visivi sulla toolbar.
    /// </summary>
    [ObservableProperty] private bool _hasDrawings;

    /// <summary>
    /// Key, Label and ImageUri are copied once and never change. The backing field is set directly,
    /// so construction raises no PropertyChanged. HasDrawings starts false until the owner sets it.
    /// </summary>
    internal BodyChartViewItemViewModel(BodyChartViewDef def, bool isSelected = false)
    {
        Key      = def.Key;
        Label    = def.Label;
        ImageUri = def.ImageUri;
        _isSelected = isSelected;
    }
}
