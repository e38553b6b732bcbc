// Stands in for QuestPDF's QuestPDF, QuestPDF.Infrastructure and QuestPDF.Helpers namespaces:
// licence setting, containers, units, page sizes and the text style used by the templates.
using QuestPDF.Fluent;

namespace QuestPDF
{
    using QuestPDF.Infrastructure;

    public static class Settings
    {
        /// <summary>Kept for the callers; the stand-in needs no licence to render.</summary>
        public static LicenseType? License { get; set; }
    }
}

namespace QuestPDF.Infrastructure
{
    public enum LicenseType
    {
        Community,
        Professional,
        Enterprise
    }

    public enum Unit
    {
        Point,
        Centimetre,
        Millimetre,
        Inch
    }

    /// <summary>A slot that takes exactly one element (set by the fluent extension methods).</summary>
    public interface IContainer
    {
    }

    public interface ITableCellContainer : IContainer
    {
    }

    public interface IDocumentContainer
    {
        void Page(Action<PageDescriptor> handler);
    }

    /// <summary>Immutable text style; unset values fall back to the page's default style.</summary>
    public sealed class TextStyle
    {
        internal static readonly TextStyle Empty = new();
        internal static readonly TextStyle Default = new()
        {
            Family = "Arial", Size = 12, Color = "#000000", IsBold = false, IsItalic = false, Spacing = 0
        };

        internal string? Family { get; private init; }
        internal float? Size { get; private init; }
        internal string? Color { get; private init; }
        internal bool? IsBold { get; private init; }
        internal bool? IsItalic { get; private init; }
        internal float? Spacing { get; private init; }

        public TextStyle FontFamily(string value) => With(family: value);
        public TextStyle FontSize(float value) => With(size: value);
        public TextStyle FontColor(string value) => With(color: value);

        internal TextStyle With(string? family = null, float? size = null, string? color = null,
            bool? bold = null, bool? italic = null, float? spacing = null) => new()
        {
            Family = family ?? Family,
            Size = size ?? Size,
            Color = color ?? Color,
            IsBold = bold ?? IsBold,
            IsItalic = italic ?? IsItalic,
            Spacing = spacing ?? Spacing
        };

        /// <summary>Values set here win over those of <paramref name="parent"/>.</summary>
        internal TextStyle Over(TextStyle parent) => parent.With(Family, Size, Color, IsBold, IsItalic, Spacing);
    }

    internal static class UnitExtensions
    {
        public static float ToPoints(this float value, Unit unit) => unit switch
        {
            Unit.Centimetre => value * 72f / 2.54f,
            Unit.Millimetre => value * 72f / 25.4f,
            Unit.Inch => value * 72f,
            _ => value
        };
    }
}

namespace QuestPDF.Helpers
{
    public sealed class PageSize
    {
        public PageSize(float width, float height)
        {
            Width = width;
            Height = height;
        }

        public float Width { get; }
        public float Height { get; }
    }

    public static class PageSizes
    {
        public static PageSize A4 => new(595.28f, 841.89f);
    }
}
