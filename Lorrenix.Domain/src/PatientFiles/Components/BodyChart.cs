namespace Lorrenix.Domain.PatientFiles.Components;

/// <summary>
/// Mappa del dolore: marked body regions plus free-hand drawings, one per view.
/// </summary>
public sealed record BodyChart(
    IReadOnlyList<BodyRegionMark> Marks,
    IReadOnlyList<BodyChartDrawing>? Drawings = null);

/// <summary>
/// A symptomatic region; Intensity is optional.
/// </summary>
public sealed record BodyRegionMark(
    string RegionCode,
    int? Intensity = null,
    string? Notes = null);

/// <summary>
/// The strokes drawn on one view (Visuale + ViewKey), kept as Base64 of their UTF-8 JSON.
/// </summary>
public sealed record BodyChartDrawing(
    string Visuale,
    string ViewKey,
    string DataBase64);
