// Stands in for QuestPDF's PDF output: pages are laid out twice (the first pass counts the pages
// for TotalPages) and drawn with PDFsharp; fonts come from the machine through a font resolver.
using System.Collections.Concurrent;
using System.Globalization;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;
using QuestPDF.Fluent;
using QuestPDF.Infrastructure;

namespace QuestPDF.Layout;

internal sealed class LayoutContext(XGraphics measure)
{
    private readonly Dictionary<(string, XFont, float), float> _widths = [];
    private readonly Dictionary<(string, float, bool, bool), XFont> _fonts = [];
    private float _x, _y;

    /// <summary>Null during the counting pass: elements lay out but nothing is drawn.</summary>
    public XGraphics? Graphics { get; set; }
    public int PageNumber { get; set; }
    public int TotalPages { get; set; }
    public TextStyle DefaultStyle { get; set; } = TextStyle.Default;

    public void At(float dx, float dy, Action draw)
    {
        _x += dx;
        _y += dy;
        try { draw(); }
        finally
        {
            _x -= dx;
            _y -= dy;
        }
    }

    public XFont Font(TextStyle style)
    {
        var key = (style.Family ?? "Arial", style.Size ?? 12, style.IsBold ?? false, style.IsItalic ?? false);
        if (_fonts.TryGetValue(key, out var font)) return font;
        var fontStyle = (key.Item3, key.Item4) switch
        {
            (true, true) => XFontStyleEx.BoldItalic,
            (true, false) => XFontStyleEx.Bold,
            (false, true) => XFontStyleEx.Italic,
            _ => XFontStyleEx.Regular
        };
        return _fonts[key] = new XFont(key.Item1, key.Item2, fontStyle);
    }

    public static (float Ascent, float Descent) Metrics(XFont font)
    {
        var m = font.Metrics;
        var scale = (float)font.Size / m.UnitsPerEm;
        return ((float)m.Ascent * scale, (float)Math.Abs(m.Descent) * scale);
    }

    public float TextWidth(string text, XFont font, float spacing)
    {
        if (_widths.TryGetValue((text, font, spacing), out var width)) return width;
        width = (float)measure.MeasureString(text, font).Width + spacing * text.Length;
        return _widths[(text, font, spacing)] = width;
    }

    private static XColor Color(string hex)
    {
        var h = hex.TrimStart('#');
        var v = uint.Parse(h, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
        return h.Length == 8
            ? XColor.FromArgb((int)(v >> 24), (int)(v >> 16) & 0xFF, (int)(v >> 8) & 0xFF, (int)v & 0xFF)
            : XColor.FromArgb((int)(v >> 16) & 0xFF, (int)(v >> 8) & 0xFF, (int)v & 0xFF);
    }

    public void FillRect(float x, float y, float width, float height, string color)
        => Graphics?.DrawRectangle(new XSolidBrush(Color(color)), _x + x, _y + y, width, height);

    public void Line(float x1, float y1, float x2, float y2, float width, string color)
        => Graphics?.DrawLine(new XPen(Color(color), width), _x + x1, _y + y1, _x + x2, _y + y2);

    public void DrawImage(XImage image, float width, float height)
        => Graphics?.DrawImage(image, _x, _y, width, height);

    public void DrawText(string text, XFont font, string color, float spacing, float x, float baseline)
    {
        if (Graphics is null) return;
        var brush = new XSolidBrush(Color(color));
        if (spacing == 0)
        {
            Graphics.DrawString(text, font, brush, _x + x, _y + baseline, XStringFormats.BaseLineLeft);
            return;
        }
        foreach (var ch in text)
        {
            var s = ch.ToString();
            Graphics.DrawString(s, font, brush, _x + x, _y + baseline, XStringFormats.BaseLineLeft);
            x += TextWidth(s, font, spacing);
        }
    }

    public void Rotated(float degrees, Area size, Action draw)
    {
        if (Graphics is null)
        {
            draw();
            return;
        }
        var state = Graphics.Save();
        Graphics.RotateAtTransform(degrees, new XPoint(_x + size.Width / 2, _y + size.Height / 2));
        draw();
        Graphics.Restore(state);
    }
}

internal static class PdfRenderer
{
    private const int PageLimit = 10_000;

    /// <summary>
    /// Output is drawn with PDFsharp, first on a measuring context and then on PDF pages, while
    /// QuestPDF renders through SkiaSharp; text widths, font handling and the resulting bytes
    /// therefore come from PDFsharp.
    /// </summary>
    public static byte[] Render(IReadOnlyList<PageDescriptor> pages)
    {
        MachineFontResolver.Install();
        using var measure = XGraphics.CreateMeasureContext(new XSize(2000, 2000), XGraphicsUnit.Point, XPageDirection.Downwards);
        var ctx = new LayoutContext(measure);

        ctx.TotalPages = Layout(pages, ctx, null);
        foreach (var page in pages)
            foreach (var slot in Slots(page))
                slot?.Reset();

        using var document = new PdfDocument();
        Layout(pages, ctx, document);
        using var stream = new MemoryStream();
        document.Save(stream, false);
        return stream.ToArray();
    }

    private static IEnumerable<Container?> Slots(PageDescriptor p)
        => [p.HeaderSlot, p.ContentSlot, p.FooterSlot, p.ForegroundSlot, p.BackgroundSlot];

    private static int Layout(IReadOnlyList<PageDescriptor> pages, LayoutContext ctx, PdfDocument? document)
    {
        var pageNumber = 0;
        foreach (var page in pages)
        {
            ctx.DefaultStyle = page.DefaultStyle;
            var pageWidth = page.Dimensions.Width;
            var pageHeight = page.Dimensions.Height;
            var contentWidth = pageWidth - page.LeftMargin - page.RightMargin;
            var contentHeight = pageHeight - page.TopMargin - page.BottomMargin;
            var content = page.ContentSlot ?? new Container();

            do
            {
                if (++pageNumber > PageLimit)
                    throw new InvalidOperationException("The document layout does not end.");
                ctx.PageNumber = pageNumber;

                XGraphics? graphics = null;
                if (document is not null)
                {
                    var pdfPage = document.AddPage();
                    pdfPage.Width = XUnit.FromPoint(pageWidth);
                    pdfPage.Height = XUnit.FromPoint(pageHeight);
                    graphics = XGraphics.FromPdfPage(pdfPage);
                }
                ctx.Graphics = graphics;

                DrawRepeated(ctx, page.BackgroundSlot, 0, 0, new Area(pageWidth, pageHeight), fill: true);
                var headerHeight = DrawRepeated(ctx, page.HeaderSlot, page.LeftMargin, page.TopMargin,
                    new Area(contentWidth, contentHeight), fill: false);
                var footerHeight = Height(ctx, page.FooterSlot, new Area(contentWidth, contentHeight - headerHeight));
                DrawRepeated(ctx, page.FooterSlot, page.LeftMargin, pageHeight - page.BottomMargin - footerHeight,
                    new Area(contentWidth, footerHeight), fill: true);

                var area = new Area(contentWidth, contentHeight - headerHeight - footerHeight);
                // Content too large for an empty page raises an InvalidOperationException here,
                // whereas QuestPDF reports this case with its own DocumentLayoutException.
                if (content.Measure(ctx, area).Kind == SpaceKind.Wrap)
                    throw new InvalidOperationException(
                        $"The content does not fit on page {pageNumber}: an element is larger than the page.");
                ctx.At(page.LeftMargin, page.TopMargin + headerHeight, () => content.Draw(ctx, area));

                DrawRepeated(ctx, page.ForegroundSlot, 0, 0, new Area(pageWidth, pageHeight), fill: true);
                graphics?.Dispose();
                ctx.Graphics = null;
            }
            while (!content.Completed);
        }
        return pageNumber;
    }

    private static float Height(LayoutContext ctx, Container? slot, Area available)
    {
        if (slot is null) return 0;
        slot.Reset();
        var s = slot.Measure(ctx, available);
        return s.Kind == SpaceKind.Wrap ? 0 : s.Height;
    }

    /// <summary>Header, footer and layers start over on every page.</summary>
    private static float DrawRepeated(LayoutContext ctx, Container? slot, float x, float y, Area available, bool fill)
    {
        if (slot is null) return 0;
        var height = fill ? available.Height : Height(ctx, slot, available);
        slot.Reset();
        ctx.At(x, y, () => slot.Draw(ctx, available with { Height = height }));
        return height;
    }
}

/// <summary>
/// PDFsharp finds no fonts by itself on Linux: every family the templates name ("Arial") is served
/// from a sans-serif font file on this machine (DejaVu Sans, else Liberation Sans or Arial).
/// </summary>
internal sealed class MachineFontResolver : IFontResolver
{
    private static readonly object Gate = new();
    private static readonly string[][] Candidates =
    [
        ["DejaVuSans.ttf", "DejaVuSans-Bold.ttf", "DejaVuSans-Oblique.ttf", "DejaVuSans-BoldOblique.ttf"],
        ["LiberationSans-Regular.ttf", "LiberationSans-Bold.ttf", "LiberationSans-Italic.ttf", "LiberationSans-BoldItalic.ttf"],
        ["arial.ttf", "arialbd.ttf", "ariali.ttf", "arialbi.ttf"]
    ];

    private readonly string?[] _files;
    private readonly ConcurrentDictionary<string, byte[]> _data = new();

    private MachineFontResolver(string?[] files) => _files = files;

    public static void Install()
    {
        lock (Gate)
        {
            if (GlobalFontSettings.FontResolver is not null) return;
            GlobalFontSettings.FontResolver = new MachineFontResolver(FindFiles());
        }
    }

    private static string?[] FindFiles()
    {
        var home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
        var dirs = new[]
        {
            "/usr/share/fonts", "/usr/local/share/fonts", Path.Combine(home, ".local/share/fonts"),
            Path.Combine(home, ".fonts"), Environment.GetFolderPath(Environment.SpecialFolder.Fonts),
            "/Library/Fonts", "/System/Library/Fonts/Supplemental"
        }.Where(d => d.Length > 0 && Directory.Exists(d)).ToList();

        var all = dirs
            .SelectMany(d => Directory.EnumerateFiles(d, "*.ttf", new EnumerationOptions { RecurseSubdirectories = true, IgnoreInaccessible = true, MatchCasing = MatchCasing.CaseInsensitive }))
            .GroupBy(Path.GetFileName, StringComparer.OrdinalIgnoreCase)
            .ToDictionary(g => g.Key!, g => g.First(), StringComparer.OrdinalIgnoreCase);

        foreach (var set in Candidates)
            if (all.TryGetValue(set[0], out _))
                return set.Select(name => all.TryGetValue(name, out var path) ? path : null).ToArray();

        throw new InvalidOperationException(
            "No font for PDF output: install DejaVu Sans (Debian package fonts-dejavu-core).");
    }

    /// <summary>
    /// The family name is ignored, so every family a style names is served from the same set of
    /// sans-serif files; QuestPDF instead looks fonts up by the family the style names.
    /// </summary>
    public FontResolverInfo? ResolveTypeface(string familyName, bool isBold, bool isItalic)
    {
        var index = (isBold ? 1 : 0) + (isItalic ? 2 : 0);
        if (_files[index] is not null)
            return new FontResolverInfo($"face{index}");
        // The style's own file is missing: PDFsharp simulates it from the regular face.
        return new FontResolverInfo("face0", isBold, isItalic);
    }

    public byte[]? GetFont(string faceName)
        => _data.GetOrAdd(faceName, name => File.ReadAllBytes(_files[int.Parse(name["face".Length..], CultureInfo.InvariantCulture)]!));
}
