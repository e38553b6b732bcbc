/*
 * DrawingStroke holds one drawn stroke, text label or symbol, using Avalonia points and colors.
 * DrawingStrokeDto and PointDto carry the same data in a plain shape whose JsonPropertyName
 * attributes fix the short JSON keys. ToDto and FromDto convert between the two forms, so a stroke
 * can round-trip through JSON.
 */
using System.Text.Json.Serialization;
using Avalonia;
using Avalonia.Media;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.PatientFiles.Editors;

internal sealed class PointDto
{
    [JsonPropertyName("x")] public double X { get; set; }
    [JsonPropertyName("y")] public double Y { get; set; }
}

internal sealed class DrawingStrokeDto
{
    [JsonPropertyName("points")] public List<PointDto> Points { get; set; } = [];
    [JsonPropertyName("color")]  public string Color { get; set; } = "#FF0000";
    [JsonPropertyName("size")]    public double Size  { get; set; } = 4;
    [JsonPropertyName("eraser")]  public bool IsEraser { get; set; }
    [JsonPropertyName("text")]    public string? Text { get; set; }
    [JsonPropertyName("textX")]   public double? TextX { get; set; }
    [JsonPropertyName("textY")]   public double? TextY { get; set; }
    [JsonPropertyName("symbol")]  public string? SymbolKey  { get; set; }
    [JsonPropertyName("symSize")] public double? SymbolSize { get; set; }
}

internal sealed class DrawingStroke
{
    public List<Point> Points   { get; set; } = [];
    public Color       Color    { get; set; } = Colors.Red;
    public double      Thickness { get; set; } = 4;
    public bool        IsEraser  { get; set; }        // true = gomma, false = penna
    public string?     Text      { get; set; }
    public Point?      TextPosition { get; set; }     // null = nessun testo
    public string?     SymbolKey  { get; set; }
    public double      SymbolSize { get; set; } = 24;

    /// <summary>
    /// The color is written as its string form, which FromDto reads back with Color.TryParse.
    /// SymbolSize is written only when SymbolKey is set, so strokes without a symbol leave
    /// "symSize" null.
    /// </summary>
    internal DrawingStrokeDto ToDto() => new()
    {
        Points     = Points.Select(p => new PointDto { X = p.X, Y = p.Y }).ToList(),
        Color      = Color.ToString(),
        Size       = Thickness,
        IsEraser   = IsEraser,
        Text       = Text,
        TextX      = TextPosition?.X,
        TextY      = TextPosition?.Y,
        SymbolKey  = SymbolKey,
        SymbolSize = SymbolKey is null ? null : SymbolSize,
    };

    /// <summary>
    /// A color that fails to parse falls back to red. A text position is rebuilt only when both
    /// coordinates are present: textX 10 with textY null gives no position. A missing symSize
    /// becomes 24, the same as the class default.
    /// </summary>
    internal static DrawingStroke FromDto(DrawingStrokeDto dto) => new()
    {
        Points    = dto.Points.Select(p => new Point(p.X, p.Y)).ToList(),
        Color     = Color.TryParse(dto.Color, out var c) ? c : Colors.Red,
        Thickness = dto.Size,
        IsEraser  = dto.IsEraser,
        Text      = dto.Text,
        TextPosition = (dto.TextX is { } tx && dto.TextY is { } ty) ? new Point(tx, ty) : null,
        SymbolKey  = dto.SymbolKey,
        SymbolSize = dto.SymbolSize ?? 24,
    };
}
