/*
 * Holds the state of a body-chart drawing editor: freehand strokes are stored per drawing surface
 * under a "Visuale/ViewKey" string key, next to the lists of views each visuale offers and the
 * current brush and tool settings. Two visuali have fixed view lists; the custom one is filled
 * from outside through SetGlobalCustomViews. Selection changes rebuild the view buttons and raise
 * ViewChanged for the code-behind, which edits the lists from GetCurrentStrokes and must then call
 * NotifyDrawingChanged. LoadFrom turns stored base64 JSON back into strokes, replacing all current
 * ones, and Build does the reverse.
 */
using System.Collections.ObjectModel;
using System.Text;
using System.Text.Json;
using Avalonia.Media;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Lorrenix.Domain.PatientFiles;
using Lorrenix.Domain.PatientFiles.Components;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.PatientFiles.Editors;

public sealed partial class BodyChartEditorViewModel : ClinicalComponentEditor
{
    // Image assets embedded as Avalonia resources
    private const string AssetsBase = "avares://Lorrenix.Infrastructure.Presentation/Assets/BodyChart/";
    private const string SymbolsBase = "avares://Lorrenix.Infrastructure.Presentation/Assets/BodyChart/Symbols/";

    /// <summary>
    /// Builds a symbol image URI from its key, e.g. "spunta" gives SymbolsBase + "mule-spunta.png";
    /// the keys come from SymbolGroups.
    /// </summary>
    internal static string GetSymbolUri(string key)
        => $"{SymbolsBase}mule-{key}.png";
    /// <summary>
    /// Each entry is key, label and image URI; the key becomes the part after "/" in a strokes key,
    /// and "Scheletrico" is also the initial SelectedViewKey.
    /// </summary>
    private static readonly IReadOnlyList<BodyChartViewDef> SistematicaViews = new[]
    {
        new BodyChartViewDef("Scheletrico",  "Scheletrico",   AssetsBase + "01_Skeletal_System.png"),
        new BodyChartViewDef("Respiratorio", "Respiratorio",  AssetsBase + "02_Respiratory_System.png"),
        new BodyChartViewDef("Renale",       "Renale",        AssetsBase + "03_Renal_System.png"),
        new BodyChartViewDef("Nervoso",      "Nervoso",       AssetsBase + "04_Nervous_System.png"),
        new BodyChartViewDef("Circolatorio", "Circolatorio",  AssetsBase + "05_Circulatory_System.png"),
        new BodyChartViewDef("Digestivo",    "Digestivo",     AssetsBase + "06_Digestive_System.png"),
        new BodyChartViewDef("Immunitario",  "Immunitario",   AssetsBase + "07_Immune_System.png"),
        new BodyChartViewDef("Muscolare",    "Muscolare",     AssetsBase + "08_Musculature_System.png"),
    };

    private static readonly IReadOnlyList<BodyChartViewDef> FunzionaleViews = new[]
    {
        new BodyChartViewDef("ScheletricoAnt",  "Scheletrico Ant.",  AssetsBase + "skeleton_front.png"),
        new BodyChartViewDef("ScheletricoPost", "Scheletrico Post.", AssetsBase + "skeleton_back.png"),
        new BodyChartViewDef("MuscolareFront",  "Muscolare Ant.",    AssetsBase + "muscular_front.png"),
        new BodyChartViewDef("MuscolarePost",   "Muscolare Post.",   AssetsBase + "muscular_back.png"),
    };

    internal static readonly string SilhouetteUri = AssetsBase + "00_Silhouette_Male.png";

    [ObservableProperty] private BodyChartVisuale _selectedVisuale;
    /// <summary>
    /// Only ever set to a key of the current visuale's list by SelectView and
    /// OnSelectedVisualeChanged, or left unchanged when that list is empty.
    /// </summary>
    [ObservableProperty] private string _selectedViewKey = "Scheletrico";
    [ObservableProperty] private double _brushSize = 4;
    [ObservableProperty] private Color _brushColor = Colors.Red;
    /// <summary>
    /// These three flags are kept mutually exclusive by the OnIs...Changed handlers below.
    /// </summary>
    [ObservableProperty] private bool _isEraserMode;
    [ObservableProperty] private bool _isTextMode;
    [ObservableProperty] private bool _isSymbolMode;
    [ObservableProperty] private string _selectedSymbol;

    public ObservableCollection<BodyChartViewDef> CustomViews { get; } = [];
    public ObservableCollection<BodyChartViewItemViewModel> CurrentVisualeViewItems { get; } = [];

    // Disegni: chiave = "Visuale/ViewKey", valore = tratti
    internal Dictionary<string, List<DrawingStroke>> Strokes { get; } = new();

    /// <summary>
    /// Enum values format as their member names, so Funzionale with "ScheletricoAnt" gives
    /// "Funzionale/ScheletricoAnt"; LoadFrom, Build and both HasDrawings checks rely on this same
    /// format.
    /// </summary>
    internal string CurrentStrokesKey => $"{SelectedVisuale}/{SelectedViewKey}";

    /// <summary>
    /// Creates and stores an empty list on first access, so strokes the caller adds to the returned
    /// list stay in Strokes without a further write.
    /// </summary>
    internal List<DrawingStroke> GetCurrentStrokes()
    {
        if (!Strokes.TryGetValue(CurrentStrokesKey, out var list))
        {
            list = [];
            Strokes[CurrentStrokesKey] = list;
        }

        return list;
    }

    // Helpers per binding
    public BodyChartViewDef? CurrentViewDef =>
        CurrentVisualeViews.FirstOrDefault(v => v.Key == SelectedViewKey);

    /// <summary>
    /// An unknown value falls back to the Sistemica views, while GetViewsForVisuale returns an
    /// empty list instead.
    /// </summary>
    public IReadOnlyList<BodyChartViewDef> CurrentVisualeViews => SelectedVisuale switch
    {
        BodyChartVisuale.Sistemica => SistematicaViews,
        BodyChartVisuale.Funzionale => FunzionaleViews,
        BodyChartVisuale.Custom => CustomViews,
        _ => SistematicaViews,
    };

    public IReadOnlyList<BodyChartViewDef> GetViewsForVisuale(BodyChartVisuale visuale) => visuale switch
    {
        BodyChartVisuale.Sistemica => SistematicaViews,
        BodyChartVisuale.Funzionale => FunzionaleViews,
        BodyChartVisuale.Custom => CustomViews,
        _ => [],
    };

    // Stato disegni per bottoni visuale
    public bool SistematicaHasDrawings => HasDrawingsForVisuale(BodyChartVisuale.Sistemica);
    public bool FunzionaleHasDrawings => HasDrawingsForVisuale(BodyChartVisuale.Funzionale);
    public bool CustomHasDrawings => HasDrawingsForVisuale(BodyChartVisuale.Custom);

    /// <summary>
    /// The trailing "/" in the prefix keeps one visuale name from matching another that merely
    /// starts with it; empty lists left by ClearCurrentView do not count.
    /// </summary>
    private bool HasDrawingsForVisuale(BodyChartVisuale v) =>
        Strokes.Any(kv => kv.Key.StartsWith(v + "/", StringComparison.Ordinal) && kv.Value.Count > 0);

    // Visibilità toolbar
    public bool IsSistematicaSelected => SelectedVisuale == BodyChartVisuale.Sistemica;
    public bool IsFunzionaleSelected => SelectedVisuale == BodyChartVisuale.Funzionale;
    public bool IsCustomSelected => SelectedVisuale == BodyChartVisuale.Custom;
    public bool HasNoCustomViews => CustomViews.Count == 0;

    // Evento per notificare il code-behind quando i disegni vengono cancellati
    internal event EventHandler? DrawingCleared;
    internal event EventHandler? ViewChanged;

    /// <summary>
    /// Creates one item per view of the current visuale with its selected and has-drawings flags;
    /// called after the visuale, the custom views or the loaded strokes change.
    /// </summary>
    private void RebuildViewItems()
    {
        CurrentVisualeViewItems.Clear();
        foreach (var v in CurrentVisualeViews)
        {
            CurrentVisualeViewItems.Add(new BodyChartViewItemViewModel(v, v.Key == SelectedViewKey)
            {
                HasDrawings = ViewHasDrawings(SelectedVisuale, v.Key),
            });
        }
    }

    private bool ViewHasDrawings(BodyChartVisuale visuale, string viewKey) =>
        Strokes.TryGetValue(visuale + "/" + viewKey, out var lst) && lst.Count > 0;

    /// <summary>
    /// Strokes is a plain dictionary with no change notifications, so this must run after any
    /// stroke list is edited to refresh the three visuale flags and every view button.
    /// </summary>
    internal void NotifyDrawingChanged()
    {
        OnPropertyChanged(nameof(SistematicaHasDrawings));
        OnPropertyChanged(nameof(FunzionaleHasDrawings));
        OnPropertyChanged(nameof(CustomHasDrawings));
        foreach (var item in CurrentVisualeViewItems)
            item.HasDrawings = ViewHasDrawings(SelectedVisuale, item.Key);
    }

    [RelayCommand] private void SelectVisuale(BodyChartVisuale visuale) => SelectedVisuale = visuale;
    [RelayCommand] private void SelectView(string key) => SelectedViewKey = key;
    [RelayCommand] private void ClearCurrentView()
    {
        // Empties the list in place, leaving the key in Strokes; Build skips it because it has no
        // strokes.
        GetCurrentStrokes().Clear();
        NotifyDrawingChanged();
        DrawingCleared?.Invoke(this, EventArgs.Empty);
    }
    /// <summary>
    /// Picking a colour also leaves eraser mode, so the next stroke paints.
    /// </summary>
    [RelayCommand] private void SetBrushColor(Color color) { BrushColor = color; IsEraserMode = false; }
    [RelayCommand] private void SetBrushSize(double size) => BrushSize = size;
    /// <summary>
    /// Toggling off leaves all three modes false, which means plain drawing.
    /// </summary>
    [RelayCommand] private void ToggleEraser() { IsEraserMode = !IsEraserMode; IsTextMode = false; IsSymbolMode = false; }
    [RelayCommand] private void ToggleTextMode() { IsTextMode = !IsTextMode; IsEraserMode = false; IsSymbolMode = false; }
    /// <summary>
    /// Setting IsSymbolMode to true makes its handler switch off eraser and text mode.
    /// </summary>
    [RelayCommand] private void SelectSymbol(string key) { SelectedSymbol = key; IsSymbolMode = true; }

    /// <summary>
    /// Moving to the first view of the new visuale runs OnSelectedViewKeyChanged first, so
    /// ViewChanged can fire twice. If the list is empty, as with no custom views, the old key stays
    /// and CurrentViewDef becomes null.
    /// </summary>
    partial void OnSelectedVisualeChanged(BodyChartVisuale value)
    {
        var first = CurrentVisualeViews.FirstOrDefault();
        if (first != null) SelectedViewKey = first.Key;
        OnPropertyChanged(nameof(CurrentVisualeViews));
        OnPropertyChanged(nameof(CurrentViewDef));
        OnPropertyChanged(nameof(IsSistematicaSelected));
        OnPropertyChanged(nameof(IsFunzionaleSelected));
        OnPropertyChanged(nameof(IsCustomSelected));
        // Rebuilt after the key is reset, so exactly the new first view shows as selected.
        RebuildViewItems();
        ViewChanged?.Invoke(this, EventArgs.Empty);
    }

    partial void OnSelectedViewKeyChanged(string value)
    {
        OnPropertyChanged(nameof(CurrentViewDef));
        foreach (var item in CurrentVisualeViewItems)
            item.IsSelected = item.Key == value;
        ViewChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// The handlers act only when a mode turns on; the false values they set reach the other
    /// handlers and stop there, so no loop.
    /// </summary>
    partial void OnIsEraserModeChanged(bool value) { if (value) { IsTextMode = false; IsSymbolMode = false; } }
    partial void OnIsTextModeChanged(bool value) { if (value) { IsEraserMode = false; IsSymbolMode = false; } }
    partial void OnIsSymbolModeChanged(bool value) { if (value) { IsEraserMode = false; IsTextMode = false; } }

    /// <summary>
    /// Groups symbol keys under a label for the picker; every key is turned into an image by
    /// GetSymbolUri.
    /// </summary>
    internal static readonly IReadOnlyList<BodyChartSymbolGroup> SymbolGroups =
    [
        new("Forme", ["asterisco", "quadrato", "zero"]),
        new("Lettere A–E", ["lettera-a", "lettera-b", "lettera-c", "lettera-d", "lettera-e"]),
        new("Frecce angolate", ["freccia-angolo-dx-giu", "freccia-angolo-sx-giu", "freccia-curva-giu", "freccia-curva-su"]),
        new("Frecce doppie", ["freccia-doppia-muta", "freccia-doppia", "rotazione-antioraria", "rotazione-oraria"]),
        new("Frecce cardinali", ["freccia-dx", "freccia-sx", "freccia-su", "freccia-giu"]),
        new("Onde e simboli", ["freccia-onda-su", "freccia-onda-giu", "cancelletto", "chi"]),
        new("Speciali", ["fulmine", "infinito", "mulinello", "spunta"]),
        new("Lettere spec.", ["lettera-i", "lettera-k", "lettera-p", "lettera-r", "lettera-v"]),
    ];

    internal sealed record BodyChartSymbolGroup(string Label, IReadOnlyList<string> Keys);

    public static readonly IReadOnlyList<Color> ColorPalette =
    [
        Colors.Red,
        Color.FromRgb(220, 38, 38),    // red-600
        Color.FromRgb(234, 88, 12),    // orange-600
        Color.FromRgb(161, 98, 7),     // yellow-700
        Colors.Blue,
        Color.FromRgb(37, 99, 235),    // blue-600
        Color.FromRgb(79, 70, 229),    // indigo-600
        Colors.Black,
    ];

    /// <summary>
    /// Brush widths offered in the toolbar; the default BrushSize of 4 is one of them.
    /// </summary>
    public static readonly IReadOnlyList<double> SizeOptions = [2, 4, 6, 10, 16];

    public BodyChartEditorViewModel()
        : base(AnamnesisComponentCode.BodyChart, "Body chart (mappa del dolore)", false)
    {
        // Fills the view buttons for the starting visuale, since the change handlers do not run
        // for field initial values.
        RebuildViewItems();
    }

    /// <summary>
    /// Replaces the custom view list; the buttons are rebuilt only when Custom is on screen, and
    /// SelectedViewKey is not reset here.
    /// </summary>
    public void SetGlobalCustomViews(IReadOnlyList<BodyChartViewDef> views)
    {
        CustomViews.Clear();
        foreach (var v in views) CustomViews.Add(v);
        OnPropertyChanged(nameof(HasNoCustomViews));
        if (SelectedVisuale == BodyChartVisuale.Custom) RebuildViewItems();
    }

    /// <summary>
    /// Clears every stroke first, so nothing from an earlier load survives; a component without
    /// body chart data leaves the editor empty.
    /// </summary>
    public override void LoadFrom(ClinicalComponents c)
    {
        Strokes.Clear();
        if (c.BodyChart?.Drawings != null)
        {
            foreach (var d in c.BodyChart.Drawings)
            {
                // Two drawings with the same visuale and view key overwrite each other, the later
                // one winning.
                var key = d.Visuale + "/" + d.ViewKey;
                // Each drawing goes base64 → UTF-8 JSON text → list of DTOs → strokes; bad base64
                // or JSON throws out of this method, and a JSON null leaves that key absent.
                var bytes = Convert.FromBase64String(d.DataBase64);
                var dtos = JsonSerializer.Deserialize<List<DrawingStrokeDto>>(Encoding.UTF8.GetString(bytes));
                if (dtos != null)
                    Strokes[key] = dtos.Select(DrawingStroke.FromDto).ToList();
            }
        }
        RebuildViewItems();
        NotifyDrawingChanged();
    }

    /// <summary>
    /// Encodes each non-empty stroke list the reverse way of LoadFrom: DTOs → JSON → UTF-8 bytes →
    /// base64.
    /// </summary>
    public override object? Build()
    {
        var drawings = new List<BodyChartDrawing>();
        foreach (var (key, strokes) in Strokes)
        {
            if (strokes.Count == 0) continue;
            // Splitting into at most two parts keeps any "/" after the first inside the view key,
            // e.g. "Sistemica/Renale" gives "Sistemica" and "Renale".
            var parts = key.Split('/', 2);
            var visuale = parts[0];
            var viewKey = parts.Length > 1 ? parts[1] : string.Empty;
            var dtos = strokes.Select(s => s.ToDto()).ToList();
            var json = JsonSerializer.Serialize(dtos);
            var base64 = Convert.ToBase64String(Encoding.UTF8.GetBytes(json));
            drawings.Add(new BodyChartDrawing(visuale, viewKey, base64));
        }

        // Returns null when nothing is drawn; otherwise the chart carries only drawings and an
        // empty list of region marks.
        if (drawings.Count == 0) return null;
        return new BodyChart(Array.Empty<BodyRegionMark>(), drawings);
    }
}
