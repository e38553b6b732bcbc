namespace Lorrenix.Infrastructure.Presentation.ViewModels.PatientFiles.Editors;

/// <summary>
/// Descrive una vista del body-chart (fronte, retro o laterali): chiave di tipo, etichetta
/// visibile e URI Avalonia dell'immagine (<c>avares://…</c>).
/// </summary>
public sealed record BodyChartViewDef(string Key, string Label, string ImageUri);
