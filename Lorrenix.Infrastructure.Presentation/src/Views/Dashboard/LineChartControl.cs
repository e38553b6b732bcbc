/*
 * Draws two monthly series, a baseline and a year legend into a plot area inset from the control's
 * bounds. Render finds one maximum over both series, so the two share a vertical scale. DrawSeries
 * then turns each pair of neighbouring values into a line segment. Changing any of the four styled
 * properties schedules a new Render.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;

namespace Lorrenix.Infrastructure.Presentation.Views.Dashboard;

/// <summary>
/// Monthly line chart of the dashboard: the current year's twelve values over the previous year's,
/// both scaled to the larger of the two maxima.
/// </summary>
public sealed class LineChartControl : Control
{
    public static readonly StyledProperty<IReadOnlyList<double>?> CurrentYearDataProperty =
        AvaloniaProperty.Register<LineChartControl, IReadOnlyList<double>?>(nameof(CurrentYearData));
    public static readonly StyledProperty<IReadOnlyList<double>?> PreviousYearDataProperty =
        AvaloniaProperty.Register<LineChartControl, IReadOnlyList<double>?>(nameof(PreviousYearData));
    public static readonly StyledProperty<int> CurrentYearProperty =
        AvaloniaProperty.Register<LineChartControl, int>(nameof(CurrentYear));
    public static readonly StyledProperty<int> PreviousYearProperty =
        AvaloniaProperty.Register<LineChartControl, int>(nameof(PreviousYear));

    /// <summary>
    /// Setting any of these four properties invalidates the visual. Assigning a new list triggers a
    /// redraw, but changing the items of the same list does not change the property value.
    /// </summary>
    static LineChartControl() =>
        AffectsRender<LineChartControl>(CurrentYearDataProperty, PreviousYearDataProperty, CurrentYearProperty, PreviousYearProperty);

    public IReadOnlyList<double>? CurrentYearData { get => GetValue(CurrentYearDataProperty); set => SetValue(CurrentYearDataProperty, value); }
    public IReadOnlyList<double>? PreviousYearData { get => GetValue(PreviousYearDataProperty); set => SetValue(PreviousYearDataProperty, value); }
    public int CurrentYear { get => GetValue(CurrentYearProperty); set => SetValue(CurrentYearProperty, value); }
    public int PreviousYear { get => GetValue(PreviousYearProperty); set => SetValue(PreviousYearProperty, value); }

    private static readonly IPen CurrentPen = new Pen(Brushes.SteelBlue, 2);
    private static readonly IPen PreviousPen = new Pen(Brushes.Silver, 2);

    public override void Render(DrawingContext context)
    {
        // Leaves 8 px on the left, top and right and 24 px at the bottom for the legend. For
        // example, a 400x200 control gives a plot area at (8,8) measuring 384x168.
        var bounds = new Rect(Bounds.Size).Deflate(new Thickness(8, 8, 8, 24));
        // The baseline is drawn before the early return, so an empty chart still shows its axis.
        context.DrawLine(PreviousPen, bounds.BottomLeft, bounds.BottomRight);
        // DefaultIfEmpty(0) keeps Max from throwing when both series are null or empty. If every
        // value is zero or negative, max is at most 0 and nothing more is drawn, which also avoids
        // dividing by zero.
        var max = (CurrentYearData ?? []).Concat(PreviousYearData ?? []).DefaultIfEmpty(0).Max();
        if (max <= 0 || bounds.Width <= 0 || bounds.Height <= 0)
            return;
        // The previous year is drawn first so the current year's line paints over it where they
        // cross.
        DrawSeries(context, PreviousYearData, PreviousPen, bounds, max);
        DrawSeries(context, CurrentYearData, CurrentPen, bounds, max);
        // The legend text is the current year followed by the previous year. It sits 6 px below
        // the baseline, inside the reserved bottom margin.
        var legend = new FormattedText($"{CurrentYear}   {PreviousYear}", System.Globalization.CultureInfo.CurrentCulture,
            FlowDirection.LeftToRight, Typeface.Default, 11, Brushes.Gray);
        context.DrawText(legend, new Point(bounds.Left, bounds.Bottom + 6));
    }

    private static void DrawSeries(DrawingContext context, IReadOnlyList<double>? data, IPen pen, Rect bounds, double max)
    {
        // A line needs two points, so a series with a single value draws nothing.
        if (data is null || data.Count < 2)
            return;
        // The first point sits on the left edge and the last on the right. For example, 12 values
        // over 384 px give a step of 384/11, about 34.9 px.
        var step = bounds.Width / (data.Count - 1);
        // y is the value's share of max, measured up from the bottom. With max 1000 and a height
        // of 168, a value of 500 lands 84 px above the baseline. A negative value would fall below
        // it.
        for (var i = 1; i < data.Count; i++)
            context.DrawLine(pen,
                new Point(bounds.Left + step * (i - 1), bounds.Bottom - data[i - 1] / max * bounds.Height),
                new Point(bounds.Left + step * i, bounds.Bottom - data[i] / max * bounds.Height));
    }
}
