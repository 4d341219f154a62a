/*
 * A user control that lets the user paint a grid of mask cells, shows per-cell motion numbers over
 * that grid, and draws either a selection rectangle or a direction arrow on a canvas above it.
 * Bound values come in through property setters that redraw the view: the mask array sets cell
 * opacities, the motion array fills bordered labels, and the coordinate string redraws the arrow.
 * Pointer handlers send results back by assigning MotionMaskArray or VectorCoords, so the same
 * setters redraw from the committed value. The cell lists are filled once in the constructor from
 * the XAML grids, and their order links each cell to an array index.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Shapes;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Media;

namespace ZentaDex.Settings.UI.Controls;

public partial class MotionMask : UserControl {
    /// <summary>
    /// Two-way, so a mask painted here flows back to the bound source when the release handler
    /// assigns the property.
    /// </summary>
    public static readonly DirectProperty<MotionMask, bool[]?> MotionMaskArrayProperty = AvaloniaProperty.RegisterDirect<MotionMask, bool[]?>(
        nameof(MotionMaskArray), x => x.MotionMaskArray, (x, v) => x.MotionMaskArray = v, defaultBindingMode: Avalonia.Data.BindingMode.TwoWay);
    /// <summary>
    /// The getters of this and the next three properties return null, false or 0 rather than the
    /// stored field, so the control only consumes these values and never reports them back.
    /// </summary>
    public static readonly DirectProperty<MotionMask, int[]?> MotionArrayProperty = AvaloniaProperty.RegisterDirect<MotionMask, int[]?>(
        nameof(MotionArray), x => null, (x, v) => x.MotionArray = v, defaultBindingMode: Avalonia.Data.BindingMode.OneWay);
    public static readonly DirectProperty<MotionMask, bool> ShowMotionProperty = AvaloniaProperty.RegisterDirect<MotionMask, bool>(
        nameof(ShowMotion), x => false, (x, v) => x.ShowMotion = v, unsetValue: false, defaultBindingMode: Avalonia.Data.BindingMode.OneWay);
    public static readonly DirectProperty<MotionMask, int> MotionSensitivityProperty = AvaloniaProperty.RegisterDirect<MotionMask, int>(
        nameof(MotionSensitivity), x => 0, (x, v) => x.MotionSensitivity = v, unsetValue: 0, defaultBindingMode: Avalonia.Data.BindingMode.OneWay);
    public static readonly DirectProperty<MotionMask, bool> RegionModeProperty = AvaloniaProperty.RegisterDirect<MotionMask, bool>(
        nameof(RegionMode), x => false, (x, v) => x.RegionMode = v, unsetValue: false, defaultBindingMode: Avalonia.Data.BindingMode.OneWay);
    public static readonly DirectProperty<MotionMask, bool> VectorModeProperty = AvaloniaProperty.RegisterDirect<MotionMask, bool>(
        nameof(VectorMode), x => false, (x, v) => x.VectorMode = v, unsetValue: false, defaultBindingMode: Avalonia.Data.BindingMode.OneWay);
    /// <summary>
    /// Two-way; the string holds four comma-separated numbers, start X, start Y, end X and end Y,
    /// each as a fraction of the canvas size.
    /// </summary>
    public static readonly DirectProperty<MotionMask, string> VectorCoordsProperty = AvaloniaProperty.RegisterDirect<MotionMask, string>(
        nameof(VectorCoords), x => x.VectorCoords, (x, v) => x.VectorCoords = v, defaultBindingMode: Avalonia.Data.BindingMode.TwoWay);

    private bool[]? motionMaskArray = null;
    public bool[]? MotionMaskArray {
        get => motionMaskArray;
        set {
            // The field is stored before the reload because LoadMotionMask reads the field, not
            // the value.
            SetAndRaise(MotionMaskArrayProperty, ref motionMaskArray, value);
            LoadMotionMask();
        }
    }
    private int[]? motionArray = null;
    public int[]? MotionArray {
        set {
            SetAndRaise(MotionArrayProperty, ref motionArray, value);
            LoadMotion();
        }
    }
    private bool showMotion = false;
    public bool ShowMotion {
        set {
            SetAndRaise(ShowMotionProperty, ref showMotion, value);
            // Only one of the two grids is visible at a time, so the paintable mask is hidden
            // while motion values are shown.
            MaskGrid.IsVisible = !showMotion;
            MotionGrid.IsVisible = showMotion;
            LoadMotion();
        }
    }
    private int motionSensitivity = 0;
    public int MotionSensitivity { set => SetAndRaise(MotionSensitivityProperty, ref motionSensitivity, value); }
    private bool regionMode = false;
    public bool RegionMode {
        set {
            SetAndRaise(RegionModeProperty, ref regionMode, value);
            // The canvas goes above the grids when either drawing mode is on, so it is drawn and
            // hit by the pointer first; at -1 it falls behind the grids.
            VectorCanvas.ZIndex = regionMode || vectorMode ? 1 : -1;
        }
    }
    private bool vectorMode = false;
    public bool VectorMode {
        set {
            SetAndRaise(VectorModeProperty, ref vectorMode, value);
            VectorCanvas.ZIndex = regionMode || vectorMode ? 1 : -1;
        }
    }
    private string? vectorCoords = "";
    public string VectorCoords {
        get => vectorCoords!;
        set {
            SetAndRaise(VectorCoordsProperty, ref vectorCoords, value);
            LoadVector();
        }
    }

    /// <summary>
    /// Index i of the rectangle list matches index i of the mask array, and index i of the border
    /// and text lists matches index i of the motion array; the order comes from the XAML children.
    /// </summary>
    private readonly List<Rectangle> allMaskRects = [];
    private readonly List<Border> allMaskBorders = [];
    private readonly List<TextBlock> allMaskTextBlocks = [];

    private const double FILL_OPACITY = 0.5;
    private const double ARROW_LENGTH = 15;
    private const double ARROW_WIDTH = 15;

    private bool maskMouseDown = false;
    /// <summary>
    /// Chosen on press and kept for the whole drag, so one stroke either fills or clears every cell
    /// it crosses.
    /// </summary>
    private bool maskFillMode = false;

    private bool vectorMouseDown = false;
    /// <summary>
    /// Positions are in canvas pixels; they become fractions only when committed.
    /// </summary>
    private Point? vectorCanvasStartPos = null;
    private Point? vectorCanvasEndPos = null;

    public MotionMask() {
        InitializeComponent();

        MaskGrid.PointerPressed += MaskGrid_PointerPressed;
        MaskGrid.PointerReleased += MaskGrid_PointerReleased;
        MaskGrid.PointerMoved += MaskGrid_PointerMoved;
        foreach (var tRect in MaskGrid.Children.OfType<Rectangle>()) {
            allMaskRects.Add(tRect);
        }

        MotionGrid.IsVisible = false;
        foreach (var tBorder in MotionGrid.Children.OfType<Border>()) {
            allMaskBorders.Add(tBorder);
            // A border whose child is not a TextBlock gets a detached placeholder, so the border
            // and text lists stay the same length and index-aligned.
            var tTextBlock = tBorder.Child as TextBlock ?? new TextBlock();
            allMaskTextBlocks.Add(tTextBlock);
        }

        VectorCanvas.PointerPressed += VectorCanvas_PointerPressed;
        VectorCanvas.PointerReleased += VectorCanvas_PointerReleased;
        VectorCanvas.PointerMoved += VectorCanvas_PointerMoved;
        // The stored vector is relative, so it is redrawn whenever the canvas viewport changes to
        // rescale the arrow to the new size.
        VectorCanvas.EffectiveViewportChanged += (s, e) => {
            LoadVector();
        };
    }

    private void LoadMotionMask() {
        foreach (var rect in allMaskRects) {
            rect.Opacity = 0;
        }
        if (motionMaskArray is null) {
            return;
        }

        // The minimum covers both a short array and a short grid; with 10 cells and an 8-element
        // array, cells 8 and 9 stay cleared from the loop above.
        var count = Math.Min(allMaskRects.Count, motionMaskArray.Length);
        for (var i = 0; i < count; ++i) {
            allMaskRects[i].Opacity = motionMaskArray[i] ? FILL_OPACITY : 0;
        }
    }

    private void LoadMotion() {
        for (int i = 0; i < allMaskTextBlocks.Count; i++) {
            // A label shows only in motion view when both arrays cover index i, the cell is masked
            // and the value is not negative; every other case clears the text and border.
            if (showMotion && motionArray is not null && motionMaskArray is not null
                && i < motionArray.Length && i < motionMaskArray.Length && motionMaskArray[i] && motionArray[i] >= 0) {
                // With sensitivity 20, a value of 25 shows red with a 1-pixel border and a value
                // of 12 shows lime with no border.
                allMaskTextBlocks[i].Foreground = motionArray[i] >= motionSensitivity ? Brushes.Red : Brushes.Lime;
                allMaskTextBlocks[i].Text = motionArray[i].ToString();
                allMaskBorders[i].BorderThickness = new Thickness(motionArray[i] >= motionSensitivity ? 1 : 0);
            } else {
                allMaskTextBlocks[i].Text = "";
                allMaskBorders[i].BorderThickness = new Thickness(0);
            }
        }
    }

    /// <summary>
    /// Read back from cell opacities, so the result has one entry per cell regardless of the
    /// incoming array's length.
    /// </summary>
    private bool[] GetMotionMask() {
        var maskArray = new List<bool>();
        foreach (var tRect in allMaskRects) {
            maskArray.Add(tRect.Opacity > 0);
        }
        return maskArray.ToArray();
    }


    private void UpdateMaskRect(Rectangle r) {
        r.Opacity = maskFillMode ? FILL_OPACITY : 0;
    }

    private Rectangle? GetMaskRect(Point pt) {
        // Returns null when the point falls in a gap between cells, and callers then change
        // nothing.
        return allMaskRects.FirstOrDefault(r => r.Bounds.Contains(pt));
    }

    /// <summary>
    /// Any drag direction becomes a top-left corner plus a non-negative size; src (50,40) and dst
    /// (10,70) give x 10, y 40, width 40, height 30.
    /// </summary>
    private static void AddRectangle(Canvas canvas, Point src, Point dst) {
        var x = Math.Min(dst.X, src.X);
        var y = Math.Min(dst.Y, src.Y);
        var newWidth = Math.Max(dst.X, src.X) - x;
        var newHeight = Math.Max(dst.Y, src.Y) - y;

        canvas.Children.Add(new Rectangle {
            Stroke = Brushes.Blue,
            StrokeThickness = 3,
            Opacity = FILL_OPACITY,
            Width = newWidth,
            Height = newHeight,
            RenderTransform = new TranslateTransform { X = x, Y = y }
        });
    }

    private static void AddArrowLine(Canvas canvas, Point src, Point dst, double arrowLength, double arrowWidth) {
        // A zero-length drag would give 0/0 in the slope, so it draws no arrow, as does NaN from a
        // zero-sized canvas.
        if (src == dst || !double.IsFinite(src.X) || !double.IsFinite(src.Y) || !double.IsFinite(dst.X) || !double.IsFinite(dst.Y)) {
            return;
        }
        // slope = m = (y2-y1) / (x2-x1)
        // angle = θ = tan⁻¹(m)
        var dx = dst.X - src.X;
        // Y is flipped so the angle uses upward-positive math axes; points are converted back
        // below with src.Y minus the offset.
        var dy = src.Y - dst.Y;
        var slope = dy / dx;
        // A vertical drag makes the slope infinite, and Atan then returns plus or minus pi/2, so
        // vertical arrows still work.
        var angle = Math.Atan(slope);

        // Atan only covers -pi/2 to pi/2, so for leftward drags the offset is negated to keep
        // stepping back from the tip toward src; the head's base sits arrowLength short of dst.
        var offsetX = arrowLength * Math.Cos(angle) * (dx < 0 ? -1 : 1);
        var offsetY = arrowLength * Math.Sin(angle) * (dx < 0 ? -1 : 1);
        var otherX = dx - offsetX;
        var otherY = dy - offsetY;

        //Angle of the Line + 90 deg (to find the other points and make the arrow head)
        angle += Math.PI / 2;
        // From src (0,0) to dst (30,0): the base centre is (15,0) and the half-width offset is
        // (0,7.5), so the head has corners (30,0), (15,-7.5) and (15,7.5).
        offsetX = (arrowWidth / 2) * Math.Cos(angle);
        offsetY = (arrowWidth / 2) * Math.Sin(angle);
        var oneWayX = otherX + offsetX;
        var oneWayY = otherY + offsetY;
        var otherWayX = otherX - offsetX;
        var otherWayY = otherY - offsetY;

        // The corners are relative to src in flipped Y, so X adds src.X and Y is src.Y minus the
        // value.
        canvas.Children.Add(new Polygon {
            Fill = Brushes.Blue,
            Opacity = FILL_OPACITY,
            Points = new List<Point> { new Point(dst.X, dst.Y), new Point(oneWayX + src.X, src.Y - oneWayY), new Point(otherWayX + src.X, src.Y - otherWayY) }
        });

        // The shaft ends at the base of the head rather than at dst, so the thick stroke does not
        // poke past the tip.
        canvas.Children.Add(new Line {
            Stroke = Brushes.Blue,
            StrokeThickness = 3,
            Opacity = FILL_OPACITY,
            StartPoint = new Point(src.X, src.Y),
            EndPoint = new Point(otherX + src.X, src.Y - otherY)
        });
    }

    private void LoadVector() {
        // Cleared first so each redraw replaces the previous arrow, including when the string is
        // null or too short.
        VectorCanvas.Children.Clear();
        if (vectorCoords is null) {
            return;
        }
        // Fewer than four parts draws nothing, and any parts beyond four are ignored.
        var parts = vectorCoords.Split(',');
        if (parts.Length >= 4) {
            // Unparsable parts are left at 0 rather than aborting; an all-zero vector gives
            // src == dst, which AddArrowLine rejects, so it draws nothing.
            _ = double.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out var startX);
            _ = double.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var startY);
            _ = double.TryParse(parts[2], NumberStyles.Float, CultureInfo.InvariantCulture, out var endX);
            _ = double.TryParse(parts[3], NumberStyles.Float, CultureInfo.InvariantCulture, out var endY);

            // "0.25,0.5,0.75,0.5" on a 400x200 canvas gives an arrow from (100,100) to (300,100).
            var src = new Point(startX * VectorCanvas.Bounds.Width, startY * VectorCanvas.Bounds.Height);
            var dst = new Point(endX * VectorCanvas.Bounds.Width, endY * VectorCanvas.Bounds.Height);
            AddArrowLine(VectorCanvas, src, dst, ARROW_LENGTH, ARROW_WIDTH);
        }
    }

    private string GetVectorCoords(Point? src, Point? dst) {
        if (src is null || dst is null) {
            // Returned when no press position was recorded.
            return "0,0,0,0";
        }
        var startX = src.Value.X / VectorCanvas.Bounds.Width;
        var startY = src.Value.Y / VectorCanvas.Bounds.Height;
        var endX = dst.Value.X / VectorCanvas.Bounds.Width;
        var endY = dst.Value.Y / VectorCanvas.Bounds.Height;
        // Invariant culture matches the parse in LoadVector; up to seven decimals are kept and
        // trailing zeros are dropped.
        return string.Create(CultureInfo.InvariantCulture, $"{startX:0.#######},{startY:0.#######},{endX:0.#######},{endY:0.#######}");
    }

    private void MaskGrid_PointerPressed(object? sender, PointerPressedEventArgs e) {
        maskMouseDown = true;
        var rect = GetMaskRect(e.GetPosition(this));
        if (rect is not null) {
            // Pressing an empty cell starts a filling stroke; pressing a filled cell starts a
            // clearing stroke.
            maskFillMode = rect.Opacity == 0;
            UpdateMaskRect(rect);
        }
    }

    private void MaskGrid_PointerReleased(object? sender, PointerReleasedEventArgs e) {
        maskMouseDown = false;
        // Committed only on release, which raises the two-way change once per stroke and re-runs
        // LoadMotionMask from the same values.
        MotionMaskArray = GetMotionMask();
    }

    private void MaskGrid_PointerMoved(object? sender, PointerEventArgs e) {
        if (maskMouseDown) {
            var rect = GetMaskRect(e.GetPosition(this));
            if (rect is not null) {
                UpdateMaskRect(rect);
            }
        }
    }

    private void VectorCanvas_PointerPressed(object? sender, PointerPressedEventArgs e) {
        vectorCanvasStartPos = e.GetPosition(VectorCanvas);
        vectorMouseDown = true;
    }

    private void VectorCanvas_PointerReleased(object? sender, PointerReleasedEventArgs e) {
        vectorCanvasEndPos = e.GetPosition(VectorCanvas);
        vectorMouseDown = false;
        if (regionMode) {
            // The move handler clears the canvas before drawing each preview, so the first
            // Rectangle is the latest preview; a press without a move leaves none.
            var lastDrawnRect = VectorCanvas.Children.OfType<Rectangle>().FirstOrDefault();
            if (lastDrawnRect is not null) {
                _ = VectorCanvas.Children.Remove(lastDrawnRect);
            }
            if (lastDrawnRect?.RenderTransform is TranslateTransform transform) {
                var rect = new Rect(transform.X, transform.Y, lastDrawnRect.Width, lastDrawnRect.Height);
                // A region only fills cells, any cell its rectangle overlaps; it never clears
                // cells.
                foreach (var tRect in allMaskRects) {
                    if (rect.Intersects(tRect.Bounds)) {
                        tRect.Opacity = FILL_OPACITY;
                    }
                }
                MotionMaskArray = GetMotionMask();
            }
            // Clears the canvas and redraws the stored arrow, if any, after the preview is
            // removed.
            LoadVector();
        } else if (vectorMode) {
            // The setter redraws the arrow from the committed fractions.
            VectorCoords = GetVectorCoords(vectorCanvasStartPos, vectorCanvasEndPos);
        }
    }

    private void VectorCanvas_PointerMoved(object? sender, PointerEventArgs e) {
        // Ignores moves unless a press began on the canvas.
        if (!vectorMouseDown || vectorCanvasStartPos is null) {
            return;
        }
        VectorCanvas.Children.Clear();

        var pos = e.GetPosition(VectorCanvas);
        if (regionMode) {
            AddRectangle(VectorCanvas, vectorCanvasStartPos.Value, pos);
        } else if (vectorMode) {
            AddArrowLine(VectorCanvas, vectorCanvasStartPos.Value, pos, ARROW_LENGTH, ARROW_WIDTH);
        }
    }

}
