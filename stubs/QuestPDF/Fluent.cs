// Stands in for QuestPDF.Fluent: Document, the page/column/row/table/text/image descriptors and
// the IContainer extension methods that the templates call.
using PdfSharp.Drawing;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;
using QuestPDF.Layout;

namespace QuestPDF.Fluent;

public sealed class Document
{
    private readonly Action<IDocumentContainer> _handler;

    private Document(Action<IDocumentContainer> handler) => _handler = handler;

    public static Document Create(Action<IDocumentContainer> handler) => new(handler);

    public byte[] GeneratePdf()
    {
        var container = new DocumentContainer();
        _handler(container);
        return PdfRenderer.Render(container.Pages);
    }
}

internal sealed class DocumentContainer : IDocumentContainer
{
    public readonly List<PageDescriptor> Pages = [];

    public void Page(Action<PageDescriptor> handler)
    {
        var page = new PageDescriptor();
        handler(page);
        Pages.Add(page);
    }
}

public sealed class PageDescriptor
{
    internal PageSize Dimensions { get; private set; } = PageSizes.A4;
    internal float LeftMargin, RightMargin, TopMargin, BottomMargin;
    internal TextStyle DefaultStyle { get; private set; } = TextStyle.Default;
    internal Container? HeaderSlot, ContentSlot, FooterSlot, ForegroundSlot, BackgroundSlot;

    public void Size(PageSize pageSize) => Dimensions = pageSize;

    public void MarginHorizontal(float value, Unit unit = Unit.Point)
        => LeftMargin = RightMargin = value.ToPoints(unit);

    public void MarginTop(float value, Unit unit = Unit.Point) => TopMargin = value.ToPoints(unit);

    public void MarginBottom(float value, Unit unit = Unit.Point) => BottomMargin = value.ToPoints(unit);

    public void DefaultTextStyle(Func<TextStyle, TextStyle> handler) => DefaultStyle = handler(TextStyle.Default).Over(TextStyle.Default);

    public IContainer Header() => HeaderSlot ??= new Container();
    public IContainer Content() => ContentSlot ??= new Container();
    public IContainer Footer() => FooterSlot ??= new Container();
    public IContainer Foreground() => ForegroundSlot ??= new Container();
    public IContainer Background() => BackgroundSlot ??= new Container();
}

public sealed class ColumnDescriptor
{
    internal readonly ColumnElement Column = new();

    public IContainer Item()
    {
        var item = new Container();
        Column.Items.Add(item);
        return item;
    }
}

public sealed class RowDescriptor
{
    internal readonly RowElement Row = new();

    private IContainer Add(RowItemKind kind, float size)
    {
        var item = new Container();
        Row.Items.Add((kind, size, item));
        return item;
    }

    public IContainer RelativeItem(float size = 1) => Add(RowItemKind.Relative, size);
    public IContainer ConstantItem(float size) => Add(RowItemKind.Constant, size);
    public IContainer AutoItem() => Add(RowItemKind.Auto, 0);
}

public sealed class TableColumnsDefinitionDescriptor
{
    internal readonly List<(bool Constant, float Size)> Columns = [];

    public void ConstantColumn(float width) => Columns.Add((true, width));
    public void RelativeColumn(float size = 1) => Columns.Add((false, size));
}

public sealed class TableCellDescriptor
{
    internal readonly List<TableCell> Cells = [];

    public ITableCellContainer Cell()
    {
        var cell = new TableCell();
        Cells.Add(cell);
        return cell;
    }
}

public sealed class TableDescriptor
{
    internal readonly TableElement Table = new();

    public void ColumnsDefinition(Action<TableColumnsDefinitionDescriptor> handler)
    {
        var descriptor = new TableColumnsDefinitionDescriptor();
        handler(descriptor);
        Table.Columns.AddRange(descriptor.Columns);
    }

    public void Header(Action<TableCellDescriptor> handler)
    {
        var descriptor = new TableCellDescriptor();
        handler(descriptor);
        Table.HeaderCells.AddRange(descriptor.Cells);
    }

    public ITableCellContainer Cell()
    {
        var cell = new TableCell();
        Table.Cells.Add(cell);
        return cell;
    }
}

public class TextSpanDescriptor
{
    private readonly TextSpan _span;

    internal TextSpanDescriptor(TextSpan span) => _span = span;

    private TextSpanDescriptor Style(Func<TextStyle, TextStyle> change)
    {
        _span.Style = change(_span.Style);
        return this;
    }

    public TextSpanDescriptor FontSize(float value) => Style(s => s.With(size: value));
    public TextSpanDescriptor FontColor(string value) => Style(s => s.With(color: value));
    public TextSpanDescriptor Bold() => Style(s => s.With(bold: true));
    public TextSpanDescriptor Italic() => Style(s => s.With(italic: true));

    /// <summary>Extra space after each character, in ems of the span's font size.</summary>
    public TextSpanDescriptor LetterSpacing(float value) => Style(s => s.With(spacing: value));
}

public sealed class TextDescriptor
{
    internal readonly TextBlock Block = new();

    private TextSpanDescriptor Add(string text, SpanKind kind = SpanKind.Text)
    {
        var span = new TextSpan(text, kind);
        Block.Spans.Add(span);
        return new TextSpanDescriptor(span);
    }

    public TextSpanDescriptor Span(string? text) => Add(text ?? string.Empty);
    public TextSpanDescriptor Line(string? text) => Add((text ?? string.Empty) + "\n");
    public TextSpanDescriptor EmptyLine() => Add("\n");
    public TextSpanDescriptor CurrentPageNumber() => Add(string.Empty, SpanKind.PageNumber);
    public TextSpanDescriptor TotalPages() => Add(string.Empty, SpanKind.TotalPages);
}

public sealed class ImageDescriptor
{
    private readonly ImageElement _image;

    internal ImageDescriptor(ImageElement image) => _image = image;

    public ImageDescriptor FitWidth()
    {
        _image.Scaling = ImageScaling.FitWidth;
        return this;
    }

    public ImageDescriptor FitArea()
    {
        _image.Scaling = ImageScaling.FitArea;
        return this;
    }
}

public static class ContainerExtensions
{
    private static Container Slot(IContainer container)
        => container as Container ?? throw new ArgumentException("Unknown container type.", nameof(container));

    private static T Wrap<T>(IContainer container, T element) where T : Element
    {
        Slot(container).Child = element;
        return element;
    }

    // ── Spacing ─────────────────────────────────────────────────────────────
    private static IContainer Padding(IContainer c, float left, float top, float right, float bottom)
        => Wrap(c, new PaddingElement { Left = left, Top = top, Right = right, Bottom = bottom });

    public static IContainer Padding(this IContainer c, float value) => Padding(c, value, value, value, value);
    public static IContainer PaddingTop(this IContainer c, float value) => Padding(c, 0, value, 0, 0);
    public static IContainer PaddingBottom(this IContainer c, float value) => Padding(c, 0, 0, 0, value);
    public static IContainer PaddingLeft(this IContainer c, float value) => Padding(c, value, 0, 0, 0);
    public static IContainer PaddingVertical(this IContainer c, float value) => Padding(c, 0, value, 0, value);
    public static IContainer PaddingHorizontal(this IContainer c, float value) => Padding(c, value, 0, value, 0);

    // ── Fill and borders ────────────────────────────────────────────────────
    public static IContainer Background(this IContainer c, string color) => Wrap(c, new BackgroundElement(color));

    public static IContainer Border(this IContainer c, float value)
        => Wrap(c, new BorderElement { Left = value, Top = value, Right = value, Bottom = value });

    public static IContainer BorderBottom(this IContainer c, float value) => Wrap(c, new BorderElement { Bottom = value });

    /// <summary>Colours the border set just before it.</summary>
    public static IContainer BorderColor(this IContainer c, string color)
    {
        // A container that is not a BorderElement is returned unchanged, so in this stub a colour
        // set before Border or BorderBottom is dropped. QuestPDF instead wraps a new border at
        // that point and returns it, and a later Border call on that returned container reuses it,
        // so the border is coloured in either order.
        if (c is BorderElement border) border.Color = color;
        return c;
    }

    // ── Alignment and size ──────────────────────────────────────────────────
    private static AlignmentElement Alignment(IContainer c)
        => c is AlignmentElement { Child: null } existing ? existing : Wrap(c, new AlignmentElement());

    public static IContainer AlignRight(this IContainer c)
    {
        var a = Alignment(c);
        a.Horizontal = HAlign.Right;
        return a;
    }

    public static IContainer AlignCenter(this IContainer c)
    {
        var a = Alignment(c);
        a.Horizontal = HAlign.Center;
        return a;
    }

    public static IContainer AlignMiddle(this IContainer c)
    {
        var a = Alignment(c);
        a.Vertical = VAlign.Middle;
        return a;
    }

    public static IContainer Width(this IContainer c, float value) => Wrap(c, new WidthElement(value));
    public static IContainer MaxHeight(this IContainer c, float value) => Wrap(c, new MaxHeightElement(value));
    public static IContainer Rotate(this IContainer c, float angle) => Wrap(c, new RotateElement(angle));

    public static void PageBreak(this IContainer c) => Wrap(c, new PageBreakElement());

    // ── Composition ─────────────────────────────────────────────────────────
    public static void Element(this IContainer c, Action<IContainer> handler) => handler(c);

    public static IContainer Element(this IContainer c, Func<IContainer, IContainer> handler) => handler(c);

    public static void Column(this IContainer c, Action<ColumnDescriptor> handler)
    {
        var descriptor = new ColumnDescriptor();
        handler(descriptor);
        Wrap(c, descriptor.Column);
    }

    public static void Row(this IContainer c, Action<RowDescriptor> handler)
    {
        var descriptor = new RowDescriptor();
        handler(descriptor);
        Wrap(c, descriptor.Row);
    }

    public static void Table(this IContainer c, Action<TableDescriptor> handler)
    {
        var descriptor = new TableDescriptor();
        handler(descriptor);
        Wrap(c, descriptor.Table);
    }

    // ── Content ─────────────────────────────────────────────────────────────
    private static TextBlock NewTextBlock(IContainer c)
    {
        var block = new TextBlock();
        // Text placed right inside an alignment also aligns its own lines that way.
        if (c is AlignmentElement { Horizontal: { } align }) block.Align = align;
        return Wrap(c, block);
    }

    public static TextSpanDescriptor Text(this IContainer c, string? text)
    {
        var block = NewTextBlock(c);
        var span = new TextSpan(text ?? string.Empty);
        block.Spans.Add(span);
        return new TextSpanDescriptor(span);
    }

    public static void Text(this IContainer c, Action<TextDescriptor> handler)
    {
        var descriptor = new TextDescriptor();
        handler(descriptor);
        var block = NewTextBlock(c);
        block.Spans.AddRange(descriptor.Block.Spans);
    }

    public static ImageDescriptor Image(this IContainer c, string filePath)
        => new(Wrap(c, new ImageElement(XImage.FromFile(filePath))));

    public static ImageDescriptor Image(this IContainer c, byte[] imageData)
        => new(Wrap(c, new ImageElement(XImage.FromStream(new MemoryStream(imageData)))));
}
