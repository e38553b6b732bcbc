/*
 * Turns pointer input on DrawCanvas into freehand strokes, white eraser strokes, text labels and
 * symbol stamps, and records each one as a DrawingStroke in the view model's current stroke list.
 * The canvas is rebuilt from that list whenever the visual or view key changes, or when the view
 * model raises DrawingCleared or ViewChanged. During a drag, line segments go straight onto the
 * canvas as live feedback, and the finished stroke is committed on pointer release. The color,
 * size and symbol toolbars are built once in the constructor from static view-model lists, and
 * their highlight is refreshed from view-model state. The view model arrives through DataContext,
 * and its event handlers move from the old instance to the new one on each change.
 */
using System;
using System.Collections.Generic;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Shapes;
using Avalonia.Input;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Lorrenix.Infrastructure.Presentation.ViewModels.PatientFiles.Editors;

namespace Lorrenix.Infrastructure.Presentation.Views.PatientFiles;

public partial class BodyChartView : UserControl
{
    /// <summary>
    /// Null whenever DataContext is not a BodyChartEditorViewModel; every handler and update method
    /// then returns early, so input does nothing.
    /// </summary>
    private BodyChartEditorViewModel? _vm;
    /// <summary>
    /// Filled in ColorPalette order; UpdateColorButtonStates matches circles to colors by index.
    /// </summary>
    private readonly List<Border> _colorCircles = [];
    /// <summary>
    /// Filled in SizeOptions order and matched by index in UpdateSizeButtonStates.
    /// </summary>
    private readonly List<Border> _sizeDots = [];
    /// <summary>
    /// Holds only symbols whose bitmap loaded.
    /// </summary>
    private readonly Dictionary<string, Border> _symbolButtons = [];
    /// <summary>
    /// In-progress stroke state: _currentPoints gathers every pointer position for the commit on
    /// release, and _lastPoint is where the next live segment starts.
    /// </summary>
    private bool _isDrawing;
    private List<Point>? _currentPoints;
    private Point _lastPoint;

    public BodyChartView()
    {
        InitializeComponent();
        DataContextChanged += OnDataContextChanged;

        DrawCanvas.PointerPressed += OnPointerPressed;
        DrawCanvas.PointerMoved += OnPointerMoved;
        DrawCanvas.PointerReleased += OnPointerReleased;
        DrawCanvas.PointerCaptureLost += OnPointerCaptureLost;

        // The toolbars are built before any view model is attached, so their selected look is
        // applied later in OnDataContextChanged.
        PopulateColorPalette();
        PopulateSizeButtons();
        PopulateSymbolPanel();
    }

    private void OnDataContextChanged(object? sender, EventArgs e)
    {
        // Detaching from the previous view model keeps it from driving this view after DataContext
        // moves on.
        if (_vm is not null)
        {
            _vm.PropertyChanged -= OnVmPropertyChanged;
            _vm.DrawingCleared -= OnDrawingCleared;
            _vm.ViewChanged -= OnViewChanged;
        }

        _vm = DataContext as BodyChartEditorViewModel;

        if (_vm is not null)
        {
            _vm.PropertyChanged += OnVmPropertyChanged;
            _vm.DrawingCleared += OnDrawingCleared;
            _vm.ViewChanged += OnViewChanged;
        }

        // Runs even when the new context is null: RedrawCanvas still clears the canvas and
        // UpdateImages blanks both images.
        RedrawCanvas();
        UpdateColorButtonStates();
        UpdateSizeButtonStates();
        UpdateSymbolButtonStates();
    }

    private void OnVmPropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if (e.PropertyName is nameof(BodyChartEditorViewModel.SelectedVisuale) or nameof(BodyChartEditorViewModel.SelectedViewKey))
            RedrawCanvas();
        else if (e.PropertyName is nameof(BodyChartEditorViewModel.BrushColor) or nameof(BodyChartEditorViewModel.IsEraserMode) or nameof(BodyChartEditorViewModel.IsTextMode))
        {
            UpdateColorButtonStates();
            UpdateSizeButtonStates();
        }
        else if (e.PropertyName == nameof(BodyChartEditorViewModel.BrushSize))
            UpdateSizeButtonStates();
        else if (e.PropertyName is nameof(BodyChartEditorViewModel.IsSymbolMode) or nameof(BodyChartEditorViewModel.SelectedSymbol))
            UpdateSymbolButtonStates();
    }

    private void OnDrawingCleared(object? sender, EventArgs e) => RedrawCanvas();
    private void OnViewChanged(object? sender, EventArgs e) => RedrawCanvas();

    private void OnPointerPressed(object? sender, PointerPressedEventArgs e)
    {
        if (_vm is null) return;
        var pos = e.GetPosition(DrawCanvas);

        // Text mode wins over symbol mode, and neither of them starts a stroke.
        if (_vm.IsTextMode)
        {
            ShowTextInput(pos);
            return;
        }

        // Symbol mode with no symbol selected falls through to freehand drawing.
        if (_vm.IsSymbolMode && _vm.SelectedSymbol is { } symKey)
        {
            PlaceSymbolStamp(pos, symKey);
            return;
        }

        _isDrawing = true;
        _lastPoint = pos;
        // The press point is kept, so a click with no movement still commits a one-point stroke.
        // That stroke draws no segment when the canvas is redrawn.
        _currentPoints = [pos];
        // Capture keeps the move and release events on the canvas even when the pointer leaves it.
        e.Pointer.Capture(DrawCanvas);
    }

    private void OnPointerMoved(object? sender, PointerEventArgs e)
    {
        if (!_isDrawing || _vm is null || _currentPoints is null) return;
        var pos = e.GetPosition(DrawCanvas);
        _currentPoints.Add(pos);

        // The eraser paints white at three times the brush size; for example, BrushSize 4 gives a
        // 12-wide line.
        if (_vm.IsEraserMode)
        {
            var line = new Line
            {
                StartPoint = _lastPoint,
                EndPoint = pos,
                Stroke = new SolidColorBrush(Colors.White, 1),
                StrokeThickness = _vm.BrushSize * 3,
                StrokeLineCap = PenLineCap.Round
            };
            DrawCanvas.Children.Add(line);
        }
        else
        {
            var line = new Line
            {
                StartPoint = _lastPoint,
                EndPoint = pos,
                Stroke = new SolidColorBrush(_vm.BrushColor, 1),
                StrokeThickness = _vm.BrushSize,
                StrokeLineCap = PenLineCap.Round
            };
            DrawCanvas.Children.Add(line);
        }

        _lastPoint = pos;
    }

    private void OnPointerReleased(object? sender, PointerReleasedEventArgs e)
    {
        if (!_isDrawing || _vm is null || _currentPoints is null) return;
        _isDrawing = false;

        // The list is taken into a local before capture is released, so the commit below does not
        // depend on the field, which OnPointerCaptureLost clears.
        var points = _currentPoints;
        _currentPoints = null;
        e.Pointer.Capture(null);

        if (points.Count > 0)
        {
            // Color and thickness repeat the live preview's choices, so a later redraw looks the
            // same. Points are copied into a fresh list.
            var stroke = new DrawingStroke
            {
                Points = new List<Point>(points),
                Color = _vm.IsEraserMode ? Colors.White : _vm.BrushColor,
                Thickness = _vm.IsEraserMode ? _vm.BrushSize * 3 : _vm.BrushSize,
                IsEraser = _vm.IsEraserMode
            };
            // The stroke is added straight to the list the view model returns, then
            // NotifyDrawingChanged is called.
            _vm.GetCurrentStrokes().Add(stroke);
            _vm.NotifyDrawingChanged();
        }
    }

    /// <summary>
    /// Losing capture mid-stroke drops the gathered points without committing them. Segments
    /// already drawn stay on the canvas until the next redraw.
    /// </summary>
    private void OnPointerCaptureLost(object? sender, PointerCaptureLostEventArgs e)
    {
        _isDrawing = false;
        _currentPoints = null;
    }

    /// <summary>
    /// Places an editable box at the click point; the label is committed only when the box loses
    /// focus.
    /// </summary>
    private void ShowTextInput(Point position)
    {
        var input = new TextBox
        {
            MinWidth = 120,
            Background = Brushes.White,
            BorderBrush = Brushes.Gray,
            BorderThickness = new Avalonia.Thickness(1),
            Padding = new Avalonia.Thickness(2)
        };
        Canvas.SetLeft(input, position.X);
        Canvas.SetTop(input, position.Y);
        DrawCanvas.Children.Add(input);
        input.Focus();

        input.LostFocus += (_, _) =>
        {
            // The text is read before the box is removed from the canvas.
            var text = input.Text ?? string.Empty;
            DrawCanvas.Children.Remove(input);
            // Blank or whitespace-only input just discards the box.
            if (string.IsNullOrWhiteSpace(text) || _vm is null) return;

            var stroke = new DrawingStroke
            {
                Color = _vm.BrushColor,
                Thickness = _vm.BrushSize,
                Text = text,
                TextPosition = position
            };
            _vm.GetCurrentStrokes().Add(stroke);
            _vm.NotifyDrawingChanged();

            var tb = new TextBlock
            {
                Text = text,
                Foreground = new SolidColorBrush(_vm.BrushColor, 1),
                FontSize = Math.Max(10, _vm.BrushSize * 2)
            };
            Canvas.SetLeft(tb, position.X);
            Canvas.SetTop(tb, position.Y);
            DrawCanvas.Children.Add(tb);
        };
    }

    /// <summary>
    /// Rebuilds the canvas from scratch, which also removes any open text box. Each stroke is drawn
    /// as a symbol if it has a SymbolKey and a point, as text if it has Text and a TextPosition,
    /// and otherwise as line segments.
    /// </summary>
    private void RedrawCanvas()
    {
        DrawCanvas.Children.Clear();
        UpdateImages();

        if (_vm is null) return;

        foreach (var stroke in _vm.GetCurrentStrokes())
        {
            if (stroke.SymbolKey is { } sk && stroke.Points.Count > 0)
            {
                var symbolBitmap = LoadBitmap(BodyChartEditorViewModel.GetSymbolUri(sk));
                if (symbolBitmap is not null)
                {
                    var img = new Image
                    {
                        Source = symbolBitmap,
                        Width = stroke.SymbolSize,
                        Height = stroke.SymbolSize
                    };
                    // Centers the image on the stored point; for example, size 20 at (100,50)
                    // gives left 90 and top 40.
                    Canvas.SetLeft(img, stroke.Points[0].X - stroke.SymbolSize / 2);
                    Canvas.SetTop(img, stroke.Points[0].Y - stroke.SymbolSize / 2);
                    DrawCanvas.Children.Add(img);
                }
            }
            else if (stroke.Text is not null && stroke.TextPosition is { } pos)
            {
                var tb = new TextBlock
                {
                    Text = stroke.Text,
                    Foreground = new SolidColorBrush(stroke.Color, 1),
                    FontSize = Math.Max(10, stroke.Thickness * 2)
                };
                Canvas.SetLeft(tb, pos.X);
                Canvas.SetTop(tb, pos.Y);
                DrawCanvas.Children.Add(tb);
            }
            else
            {
                // Draws one segment per pair of consecutive points, so strokes with fewer than two
                // points draw nothing.
                for (int i = 1; i < stroke.Points.Count; i++)
                {
                    var line = new Line
                    {
                        StartPoint = stroke.Points[i - 1],
                        EndPoint = stroke.Points[i],
                        Stroke = new SolidColorBrush(stroke.Color, 1),
                        StrokeThickness = stroke.Thickness,
                        StrokeLineCap = PenLineCap.Round
                    };
                    DrawCanvas.Children.Add(line);
                }
            }
        }
    }

    private void UpdateImages()
    {
        // With no view model, both images are cleared.
        if (_vm is null) { SilhouetteImage.Source = null; SystemImage.Source = null; return; }

        // The silhouette shows only for the Sistemica visual. The system image follows the current
        // view definition and is cleared when that has no image URI.
        var showSilhouette = _vm.SelectedVisuale == BodyChartVisuale.Sistemica;
        SilhouetteImage.IsVisible = showSilhouette;
        SilhouetteImage.Source = showSilhouette
            ? LoadBitmap(BodyChartEditorViewModel.SilhouetteUri)
            : null;

        var sysUri = _vm.CurrentViewDef?.ImageUri;
        SystemImage.Source = sysUri is not null ? LoadBitmap(sysUri) : null;
    }

    /// <summary>
    /// Tries the string as a file path first, then as an asset URI. Any exception gives null, and
    /// callers then skip the image or button.
    /// </summary>
    private static Bitmap? LoadBitmap(string uri)
    {
        try
        {
            if (System.IO.File.Exists(uri))
                return new Bitmap(uri);
            // Fallback: load from embedded asset
            using var stream = Avalonia.Platform.AssetLoader.Open(new Uri(uri));
            return new Bitmap(stream);
        }
        catch
        {
            return null;
        }
    }

    private void PopulateColorPalette()
    {
        foreach (var c in BodyChartEditorViewModel.ColorPalette)
        {
            var circle = new Border
            {
                Width = 22, Height = 22,
                CornerRadius = new CornerRadius(11),
                Background = new SolidColorBrush(c, 1),
                Margin = new Avalonia.Thickness(0, 0, 4, 0),
                Cursor = new Cursor(StandardCursorType.Hand)
            };
            // Each handler gets its own copy of the loop color.
            var captured = c;
            circle.PointerPressed += (_, _) =>
            {
                // Before a view model is attached the click changes nothing, and the update calls
                // return early.
                _vm?.SetBrushColorCommand.Execute(captured);
                UpdateColorButtonStates();
                UpdateSizeButtonStates();
            };
            _colorCircles.Add(circle);
            ColorPaletteControl.Items.Add(circle);
        }
    }

    private void PopulateSizeButtons()
    {
        foreach (var s in BodyChartEditorViewModel.SizeOptions)
        {
            // The dot diameter is the size with a floor of 4, plus 10; for example, size 2 gives a
            // 14-pixel dot and size 8 gives 18.
            var d = Math.Max(4, s);
            var dot = new Border
            {
                Width = d + 10, Height = d + 10,
                CornerRadius = new CornerRadius((d + 10) / 2),
                Background = Brushes.Gray,
                Margin = new Avalonia.Thickness(0, 0, 6, 0),
                Cursor = new Cursor(StandardCursorType.Hand)
            };
            ToolTip.SetTip(dot, $"{s}px");
            var captured = s;
            dot.PointerPressed += (_, _) =>
            {
                _vm?.SetBrushSizeCommand.Execute(captured);
                UpdateSizeButtonStates();
            };
            _sizeDots.Add(dot);
            SizeControl.Items.Add(dot);
        }
    }

    private void UpdateColorButtonStates()
    {
        if (_vm is null) return;
        bool erasing = _vm.IsEraserMode;
        // Bounded by both counts, in case the lists differ in length.
        for (int i = 0; i < _colorCircles.Count && i < BodyChartEditorViewModel.ColorPalette.Count; i++)
        {
            // In eraser mode no color is marked as selected.
            bool selected = !erasing && BodyChartEditorViewModel.ColorPalette[i] == _vm.BrushColor;
            _colorCircles[i].BorderBrush = selected ? Brushes.White : Brushes.Transparent;
            _colorCircles[i].BorderThickness = new Avalonia.Thickness(selected ? 2 : 0);
        }
    }

    private void UpdateSizeButtonStates()
    {
        if (_vm is null) return;
        var selColor = _vm.IsEraserMode ? Colors.Gray : _vm.BrushColor;
        for (int i = 0; i < _sizeDots.Count && i < BodyChartEditorViewModel.SizeOptions.Count; i++)
        {
            // Compared with a tolerance because sizes are floating-point.
            bool selected = Math.Abs(BodyChartEditorViewModel.SizeOptions[i] - _vm.BrushSize) < 0.01;
            _sizeDots[i].Background = new SolidColorBrush(selected ? selColor : Colors.Gray, 1);
            _sizeDots[i].BorderBrush = selected ? Brushes.White : Brushes.Transparent;
            _sizeDots[i].BorderThickness = new Avalonia.Thickness(selected ? 2 : 0);
        }
    }

    private void PlaceSymbolStamp(Point pos, string symbolKey)
    {
        if (_vm is null) return;
        // A stamp is five times the brush size, at least 16; for example, size 2 gives 16 and size
        // 6 gives 30.
        var size = Math.Max(16, _vm.BrushSize * 5);
        var stroke = new DrawingStroke
        {
            Points = [pos],
            Color = _vm.BrushColor,
            SymbolKey = symbolKey,
            SymbolSize = size
        };
        // The stroke is recorded even if the bitmap fails to load below; RedrawCanvas skips such a
        // stroke in the same way.
        _vm.GetCurrentStrokes().Add(stroke);
        _vm.NotifyDrawingChanged();

        // Render on canvas immediately
        var bmp = LoadBitmap(BodyChartEditorViewModel.GetSymbolUri(symbolKey));
        if (bmp is null) return;
        var img = new Image { Source = bmp, Width = size, Height = size };
        Canvas.SetLeft(img, pos.X - size / 2);
        Canvas.SetTop(img, pos.Y - size / 2);
        DrawCanvas.Children.Add(img);
    }

    /// <summary>
    /// Adds a header and a wrapping row per group. Keys whose bitmap fails get no button, so they
    /// cannot be picked from this panel.
    /// </summary>
    private void PopulateSymbolPanel()
    {
        foreach (var group in BodyChartEditorViewModel.SymbolGroups)
        {
            var header = new TextBlock
            {
                Text = group.Label,
                FontSize = 10,
                Opacity = 0.7,
                Margin = new Avalonia.Thickness(0, 4, 0, 1)
            };
            SymbolsPanelHost.Children.Add(header);

            var flow = new WrapPanel { Orientation = Avalonia.Layout.Orientation.Horizontal };
            foreach (var key in group.Keys)
            {
                var capturedKey = key;
                var bmp = LoadBitmap(BodyChartEditorViewModel.GetSymbolUri(key));
                if (bmp is null) continue;
                var btn = new Border
                {
                    Width = 28, Height = 28,
                    Margin = new Avalonia.Thickness(1),
                    Padding = new Avalonia.Thickness(3),
                    CornerRadius = new CornerRadius(4),
                    Cursor = new Cursor(StandardCursorType.Hand),
                    Child = new Image { Source = bmp, Stretch = Avalonia.Media.Stretch.Uniform }
                };
                ToolTip.SetTip(btn, key);
                // Clicking only runs the command; the highlight updates when the view model raises
                // PropertyChanged for IsSymbolMode or SelectedSymbol.
                btn.PointerPressed += (_, _) => _vm?.SelectSymbolCommand.Execute(capturedKey);
                // If a key appears in more than one group, the later button replaces the earlier
                // one here, and only that button gets highlight updates.
                _symbolButtons[key] = btn;
                flow.Children.Add(btn);
            }
            SymbolsPanelHost.Children.Add(flow);
        }
    }

    private void UpdateSymbolButtonStates()
    {
        if (_vm is null) return;
        foreach (var (key, btn) in _symbolButtons)
        {
            // A button counts as selected only while symbol mode is on and its key equals
            // SelectedSymbol.
            bool selected = _vm.IsSymbolMode && _vm.SelectedSymbol == key;
            btn.Background = selected
                ? new SolidColorBrush(Avalonia.Media.Color.FromArgb(60, 0, 120, 212), 1)
                : Brushes.Transparent;
            btn.BorderBrush = selected ? Brushes.CornflowerBlue : Brushes.Transparent;
            btn.BorderThickness = new Avalonia.Thickness(selected ? 1.5 : 0);
        }
    }
}
