// Stands in for QuestPDF's layout engine: elements are measured against the space left on the
// page (full, partial or no fit) and drawn page by page; text, columns and tables continue on the
// next page where they stopped.
using PdfSharp.Drawing;
using QuestPDF.Infrastructure;

namespace QuestPDF.Layout;

internal enum SpaceKind { Wrap, Partial, Full }

internal readonly record struct Space(SpaceKind Kind, float Width, float Height)
{
    public static Space Wrap => new(SpaceKind.Wrap, 0, 0);
    public static Space Full(float width, float height) => new(SpaceKind.Full, width, height);
    public static Space Partial(float width, float height) => new(SpaceKind.Partial, width, height);
}

internal readonly record struct Area(float Width, float Height);

internal abstract class Element
{
    /// <summary>Size needed in the available area; changes no state.</summary>
    public abstract Space Measure(LayoutContext ctx, Area available);

    /// <summary>Draws what fits in <paramref name="size"/> at the context's origin and moves on.</summary>
    public abstract void Draw(LayoutContext ctx, Area size);

    /// <summary>True once everything has been drawn.</summary>
    public abstract bool Completed { get; }

    /// <summary>Starts over (repeated header, footer and layers, second pass).</summary>
    public abstract void Reset();

    protected const float Epsilon = 0.01f;
}

internal class Container : Element, IContainer
{
    public Element? Child { get; set; }
    protected bool Drawn;

    public override bool Completed => Child?.Completed ?? Drawn;

    public override void Reset()
    {
        Drawn = false;
        Child?.Reset();
    }

    public override Space Measure(LayoutContext ctx, Area available)
        => Child?.Measure(ctx, available) ?? Space.Full(0, 0);

    public override void Draw(LayoutContext ctx, Area size)
    {
        Drawn = true;
        Child?.Draw(ctx, size);
    }
}

internal sealed class TableCell : Container, ITableCellContainer
{
}

internal sealed class PaddingElement : Container
{
    public float Left, Top, Right, Bottom;

    public override Space Measure(LayoutContext ctx, Area available)
    {
        var inner = new Area(Math.Max(0, available.Width - Left - Right), available.Height - Top - Bottom);
        if (inner.Height < -Epsilon)
            return Space.Wrap;
        var s = base.Measure(ctx, inner);
        return s.Kind == SpaceKind.Wrap ? s : s with { Width = s.Width + Left + Right, Height = s.Height + Top + Bottom };
    }

    public override void Draw(LayoutContext ctx, Area size)
    {
        Drawn = true;
        if (Child is null) return;
        var inner = new Area(Math.Max(0, size.Width - Left - Right), Math.Max(0, size.Height - Top - Bottom));
        ctx.At(Left, Top, () => Child.Draw(ctx, inner));
    }
}

internal sealed class BackgroundElement(string color) : Container
{
    public override void Draw(LayoutContext ctx, Area size)
    {
        ctx.FillRect(0, 0, size.Width, size.Height, color);
        base.Draw(ctx, size);
    }
}

internal sealed class BorderElement : Container
{
    public float Left, Top, Right, Bottom;
    public string Color = "#000000";

    public override void Draw(LayoutContext ctx, Area size)
    {
        base.Draw(ctx, size);
        // Lines are drawn inside the box so they never spill onto the next item.
        if (Top > 0) ctx.Line(0, Top / 2, size.Width, Top / 2, Top, Color);
        if (Bottom > 0) ctx.Line(0, size.Height - Bottom / 2, size.Width, size.Height - Bottom / 2, Bottom, Color);
        if (Left > 0) ctx.Line(Left / 2, 0, Left / 2, size.Height, Left, Color);
        if (Right > 0) ctx.Line(size.Width - Right / 2, 0, size.Width - Right / 2, size.Height, Right, Color);
    }
}

internal enum HAlign { Left, Center, Right }

internal enum VAlign { Top, Middle, Bottom }

internal sealed class AlignmentElement : Container
{
    public HAlign? Horizontal;
    public VAlign? Vertical;

    public override void Draw(LayoutContext ctx, Area size)
    {
        Drawn = true;
        if (Child is null) return;
        var s = Child.Measure(ctx, size);
        if (s.Kind == SpaceKind.Wrap) return;
        var w = Math.Min(s.Width, size.Width);
        var h = Math.Min(s.Height, size.Height);
        var x = Horizontal switch
        {
            HAlign.Right => size.Width - w,
            HAlign.Center => (size.Width - w) / 2,
            _ => 0
        };
        var y = Vertical switch
        {
            VAlign.Bottom => size.Height - h,
            VAlign.Middle => (size.Height - h) / 2,
            _ => 0
        };
        ctx.At(x, y, () => Child.Draw(ctx, new Area(w, h)));
    }
}

internal sealed class WidthElement(float width) : Container
{
    public override Space Measure(LayoutContext ctx, Area available)
    {
        var w = Math.Min(width, available.Width);
        var s = base.Measure(ctx, available with { Width = w });
        return s.Kind == SpaceKind.Wrap ? s : s with { Width = w };
    }

    public override void Draw(LayoutContext ctx, Area size)
        => base.Draw(ctx, size with { Width = Math.Min(width, size.Width) });
}

internal sealed class MaxHeightElement(float maxHeight) : Container
{
    public override Space Measure(LayoutContext ctx, Area available)
        => base.Measure(ctx, available with { Height = Math.Min(maxHeight, available.Height) });

    public override void Draw(LayoutContext ctx, Area size)
        => base.Draw(ctx, size with { Height = Math.Min(maxHeight, size.Height) });
}

/// <summary>Rotates the drawing around the centre of its box; layout is that of the unrotated child.</summary>
internal sealed class RotateElement(float degrees) : Container
{
    public override void Draw(LayoutContext ctx, Area size)
    {
        Drawn = true;
        if (Child is null) return;
        ctx.Rotated(degrees, size, () => Child.Draw(ctx, size));
    }
}

/// <summary>Takes the rest of the page the first time, nothing afterwards.</summary>
internal sealed class PageBreakElement : Element
{
    private bool _done;

    public override bool Completed => _done;
    public override void Reset() => _done = false;

    public override Space Measure(LayoutContext ctx, Area available)
        => _done ? Space.Full(0, 0) : Space.Partial(0, 0);

    public override void Draw(LayoutContext ctx, Area size) => _done = true;
}

internal enum ImageScaling { FitWidth, FitArea }

internal sealed class ImageElement(XImage image) : Element
{
    private bool _done;
    public ImageScaling Scaling = ImageScaling.FitWidth;

    private float Ratio => image.PixelWidth == 0 ? 1 : (float)image.PixelHeight / image.PixelWidth;

    public override bool Completed => _done;
    public override void Reset() => _done = false;

    private Area Fit(Area available)
    {
        var w = available.Width;
        var h = w * Ratio;
        if (Scaling == ImageScaling.FitArea && h > available.Height)
        {
            h = Math.Max(0, available.Height);
            w = h / Ratio;
        }
        return new Area(w, h);
    }

    public override Space Measure(LayoutContext ctx, Area available)
    {
        if (_done) return Space.Full(0, 0);
        var fit = Fit(available);
        // A point of tolerance lets a page-sized image fill a page whose size is rounded.
        return fit.Height > available.Height + 1f ? Space.Wrap : Space.Full(fit.Width, fit.Height);
    }

    public override void Draw(LayoutContext ctx, Area size)
    {
        _done = true;
        var fit = Fit(size with { Height = size.Height + 1f });
        ctx.DrawImage(image, fit.Width, fit.Height);
    }
}

internal sealed class ColumnElement : Element
{
    public readonly List<Container> Items = [];
    private int _index;
    private bool _drawn;

    public override bool Completed => _drawn && _index >= Items.Count;

    public override void Reset()
    {
        _index = 0;
        _drawn = false;
        foreach (var item in Items) item.Reset();
    }

    public override Space Measure(LayoutContext ctx, Area available)
    {
        if (Completed) return Space.Full(0, 0);
        float y = 0, width = 0;
        for (var i = _index; i < Items.Count; i++)
        {
            var s = Items[i].Measure(ctx, available with { Height = available.Height - y });
            if (s.Kind == SpaceKind.Wrap)
                return i == _index ? Space.Wrap : Space.Partial(width, y);
            width = Math.Max(width, s.Width);
            y += s.Height;
            if (s.Kind == SpaceKind.Partial)
                return Space.Partial(width, y);
        }
        return Space.Full(width, y);
    }

    public override void Draw(LayoutContext ctx, Area size)
    {
        _drawn = true;
        float y = 0;
        while (_index < Items.Count)
        {
            var item = Items[_index];
            var s = item.Measure(ctx, size with { Height = size.Height - y });
            if (s.Kind == SpaceKind.Wrap) break;
            ctx.At(0, y, () => item.Draw(ctx, size with { Height = s.Height }));
            y += s.Height;
            if (s.Kind == SpaceKind.Full || item.Completed) _index++;
            if (s.Kind == SpaceKind.Partial) break;
        }
    }
}

internal enum RowItemKind { Constant, Relative, Auto }

internal sealed class RowElement : Element
{
    public readonly List<(RowItemKind Kind, float Size, Container Container)> Items = [];
    private bool _drawn;

    public override bool Completed => _drawn && Items.All(i => i.Container.Completed);

    public override void Reset()
    {
        _drawn = false;
        foreach (var item in Items) item.Container.Reset();
    }

    private float[] Widths(LayoutContext ctx, Area available)
    {
        var widths = new float[Items.Count];
        var constant = Items.Where(i => i.Kind == RowItemKind.Constant).Sum(i => i.Size);
        float auto = 0;
        for (var i = 0; i < Items.Count; i++)
        {
            var (kind, size, container) = Items[i];
            if (kind == RowItemKind.Constant)
                widths[i] = size;
            else if (kind == RowItemKind.Auto)
            {
                var s = container.Measure(ctx, available with { Width = Math.Max(0, available.Width - constant) });
                widths[i] = s.Kind == SpaceKind.Wrap ? 0 : s.Width;
                auto += widths[i];
            }
        }
        var relativeTotal = Items.Where(i => i.Kind == RowItemKind.Relative).Sum(i => i.Size);
        var remaining = Math.Max(0, available.Width - constant - auto);
        for (var i = 0; i < Items.Count; i++)
            if (Items[i].Kind == RowItemKind.Relative && relativeTotal > 0)
                widths[i] = remaining * Items[i].Size / relativeTotal;
        return widths;
    }

    public override Space Measure(LayoutContext ctx, Area available)
    {
        if (Completed) return Space.Full(0, 0);
        var widths = Widths(ctx, available);
        float height = 0;
        var partial = false;
        for (var i = 0; i < Items.Count; i++)
        {
            var container = Items[i].Container;
            if (container.Completed) continue;
            var s = container.Measure(ctx, new Area(widths[i], available.Height));
            if (s.Kind == SpaceKind.Wrap) return Space.Wrap;
            height = Math.Max(height, s.Height);
            partial |= s.Kind == SpaceKind.Partial;
        }
        var width = widths.Sum();
        return partial ? Space.Partial(width, height) : Space.Full(width, height);
    }

    public override void Draw(LayoutContext ctx, Area size)
    {
        _drawn = true;
        var widths = Widths(ctx, size);
        float x = 0;
        for (var i = 0; i < Items.Count; i++)
        {
            var container = Items[i].Container;
            var area = new Area(widths[i], size.Height);
            if (!container.Completed && container.Measure(ctx, area).Kind != SpaceKind.Wrap)
                ctx.At(x, 0, () => container.Draw(ctx, area));
            x += widths[i];
        }
    }
}

/// <summary>
/// Cells fill the columns left to right, row after row. The header is drawn again at the top of
/// every page the table reaches; rows move whole to the next page unless the first row on a page
/// is itself too tall, which is then split.
/// </summary>
internal sealed class TableElement : Element
{
    public readonly List<(bool Constant, float Size)> Columns = [];
    public readonly List<TableCell> HeaderCells = [];
    /// <summary>
    /// Cells here span exactly one row and one column and are placed strictly in order, while
    /// QuestPDF table cells can also take a RowSpan, a ColumnSpan and an explicit row and column.
    /// </summary>
    public readonly List<TableCell> Cells = [];
    private int _row;
    private bool _drawn;

    private int ColumnCount => Math.Max(1, Columns.Count);
    private int RowCount => (Cells.Count + ColumnCount - 1) / ColumnCount;

    public override bool Completed => _drawn && _row >= RowCount;

    public override void Reset()
    {
        _row = 0;
        _drawn = false;
        foreach (var cell in HeaderCells) cell.Reset();
        foreach (var cell in Cells) cell.Reset();
    }

    private float[] Widths(float available)
    {
        if (Columns.Count == 0) return [available];
        var constant = Columns.Where(c => c.Constant).Sum(c => c.Size);
        var relative = Columns.Where(c => !c.Constant).Sum(c => c.Size);
        var remaining = Math.Max(0, available - constant);
        return Columns.Select(c => c.Constant ? c.Size : relative > 0 ? remaining * c.Size / relative : 0).ToArray();
    }

    private IEnumerable<(TableCell Cell, int Column)> RowCells(List<TableCell> cells, int row)
    {
        for (var c = 0; c < ColumnCount; c++)
        {
            var index = row * ColumnCount + c;
            if (index < cells.Count) yield return (cells[index], c);
        }
    }

    private (SpaceKind Kind, float Height) MeasureRow(LayoutContext ctx, IEnumerable<(TableCell Cell, int Column)> cells, float[] widths, float height)
    {
        float h = 0;
        bool any = false, wrap = false, partial = false;
        foreach (var (cell, column) in cells)
        {
            if (cell.Completed) continue;
            var s = cell.Measure(ctx, new Area(widths[column], height));
            if (s.Kind == SpaceKind.Wrap) { wrap = true; continue; }
            any = true;
            partial |= s.Kind == SpaceKind.Partial;
            h = Math.Max(h, s.Height);
        }
        if (wrap) return any ? (SpaceKind.Partial, h) : (SpaceKind.Wrap, 0);
        return (partial ? SpaceKind.Partial : SpaceKind.Full, h);
    }

    private float HeaderHeight(LayoutContext ctx, float[] widths, float height, out bool fits)
    {
        fits = true;
        if (HeaderCells.Count == 0) return 0;
        foreach (var cell in HeaderCells) cell.Reset();
        var (kind, h) = MeasureRow(ctx, HeaderCells.Select((c, i) => (c, i % ColumnCount)), widths, height);
        fits = kind == SpaceKind.Full;
        return h;
    }

    public override Space Measure(LayoutContext ctx, Area available)
    {
        if (Completed) return Space.Full(0, 0);
        var widths = Widths(available.Width);
        var y = HeaderHeight(ctx, widths, available.Height, out var headerFits);
        if (!headerFits) return Space.Wrap;
        var placed = 0;
        for (var r = _row; r < RowCount; r++)
        {
            var (kind, h) = MeasureRow(ctx, RowCells(Cells, r), widths, available.Height - y);
            if (kind == SpaceKind.Full) { y += h; placed++; continue; }
            if (placed == 0 && kind == SpaceKind.Partial) return Space.Partial(available.Width, y + h);
            return placed == 0 ? Space.Wrap : Space.Partial(available.Width, y);
        }
        return Space.Full(available.Width, y);
    }

    public override void Draw(LayoutContext ctx, Area size)
    {
        _drawn = true;
        var widths = Widths(size.Width);
        var y = HeaderHeight(ctx, widths, size.Height, out _);
        if (HeaderCells.Count > 0)
            DrawCells(ctx, HeaderCells.Select((c, i) => (c, i % ColumnCount)), widths, 0, y);

        var placed = 0;
        while (_row < RowCount)
        {
            var cells = RowCells(Cells, _row).ToList();
            var (kind, h) = MeasureRow(ctx, cells, widths, size.Height - y);
            if (kind == SpaceKind.Wrap || (kind == SpaceKind.Partial && placed > 0)) break;
            DrawCells(ctx, cells, widths, y, h);
            y += h;
            placed++;
            if (cells.All(c => c.Cell.Completed)) _row++;
            if (kind == SpaceKind.Partial) break;
        }
    }

    private static void DrawCells(LayoutContext ctx, IEnumerable<(TableCell Cell, int Column)> cells, float[] widths, float y, float height)
    {
        foreach (var (cell, column) in cells)
        {
            if (cell.Completed) continue;
            var area = new Area(widths[column], height);
            if (cell.Measure(ctx, area).Kind == SpaceKind.Wrap) continue;
            var x = widths.Take(column).Sum();
            ctx.At(x, y, () => cell.Draw(ctx, area));
        }
    }
}
