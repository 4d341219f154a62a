/*
 * Draws the interactive overlay of the rule editor onto VCACanvas and turns pointer drags back
 * into rule values. Counting arrows and width-calibration ticks are built from the shared segments
 * list. The direction arrows and handles, the midpoint and vertex-delete handles, and the other
 * zones' outlines are built from vertices, zone points and the form controls. Each draggable shape
 * is an Ellipse or Line carrying a Tag object and wired to Shape_PointerPressed. The Update and
 * Translate methods write the new direction, acceptance threshold or counter position and then
 * call RenderVCA to redraw from that state.
 */
using System;
using System.Collections.Generic;
using Avalonia;
using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.Controls.Shapes;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia.Platform;
using System.Security;
using System.Runtime.InteropServices;
using ZentaDex.Settings.Support;
using Vigil.Avalonia.Controls;
namespace ZentaDex.Settings.UI.Views;

public partial class EditVCARuleWindowView : VigilWindow
{
    // ==================== Helpers ====================

    private void DrawCountingLines()
    {
        // Counting arrows are only drawn when the rule type has a counting line.
        if (!countingLineAvailable)
        {
            return;
        }

        foreach (var s in segments)
        {
            var p1 = s.V1.Point;
            var p2 = s.V2.Point;
            // Atan of the slope plus or minus a quarter turn gives the perpendicular, with the
            // sign picked from the segment's X direction; e.g. p1=(0,0), p2=(10,0) gives 0+π/2, an
            // arrow pointing down the screen, while p2=(-10,0) gives -π/2, pointing up.
            var angle = Math.Atan((p2 - p1).Y / (p2 - p1).X) + (p2.X >= p1.X ? Math.PI : -Math.PI) / 2;

            if (CountingDirectionA?.IsChecked == true || CountingDirectionBoth?.IsChecked == true)
            {
                // Direction A uses the perpendicular as computed; direction B turns it half a
                // circle, and Both draws the two arrows.
                DrawArrow(s.MidPoint, 30, angle, 10, 10, 3);
            }

            if (CountingDirectionB?.IsChecked == true || CountingDirectionBoth?.IsChecked == true)
            {
                DrawArrow(s.MidPoint, 30, angle + Math.PI, 10, 10, 3);
            }
        }
    }

    private void DrawWidthCalibration()
    {
        // A zero calibration width would put every tick on the midpoint, so nothing is drawn.
        if (!countingLineAvailable || WidthCalibration?.Value == 0)
        {
            return;
        }

        var width = (double)(WidthCalibration?.Value ?? 0);

        foreach (var s in segments)
        {
            var p1 = s.V1.Point;
            var p2 = s.V2.Point;
            var angle = Math.Atan((p2 - p1).Y / (p2 - p1).X);
            var perpendicular = angle + Math.PI / 2;

            // Ticks are centred on the midpoint; half is capped at 2.5 widths. E.g. length 200 and
            // width 20 give half 50 and middle 10, so ticks sit at ±40, ±50 and ±60.
            var halfLength = s.Length / 2;
            var half = Math.Min(halfLength, width * 2.5);
            // When the segment is shorter than five widths, the spacing shrinks to a fifth of
            // halfLength; e.g. length 200 and width 50 give half 100 and middle 20.
            var middle = half < halfLength ? width * 0.5 : (halfLength / 2.5) * 0.5;

            List<double> furthers = [half - middle, half, half + middle];
            List<(Point, Point)> fines = [];
            for (var i = 0; i <= 2; i++)
            {
                // Distances past the segment end are dropped; in the width 50 example the 120 tick
                // is skipped.
                if (furthers[i] <= halfLength)
                {
                    var v1 = new Point(s.MidPoint.X + furthers[i] * Math.Cos(angle), s.MidPoint.Y + furthers[i] * Math.Sin(angle));
                    var v2 = new Point(s.MidPoint.X + -furthers[i] * Math.Cos(angle), s.MidPoint.Y + -furthers[i] * Math.Sin(angle));
                    // The centre tick (i == 1) is 40 px long, twice the 20 px of the outer ticks.
                    var offset = i == 1 ? 20 : 10;
                    var p11 = new Point(v1.X + offset * Math.Cos(perpendicular), v1.Y + offset * Math.Sin(perpendicular));
                    var p12 = new Point(v1.X - offset * Math.Cos(perpendicular), v1.Y - offset * Math.Sin(perpendicular));
                    var p21 = new Point(v2.X + offset * Math.Cos(perpendicular), v2.Y + offset * Math.Sin(perpendicular));
                    var p22 = new Point(v2.X - offset * Math.Cos(perpendicular), v2.Y - offset * Math.Sin(perpendicular));
                    fines.Add((p11, p12));
                    fines.Add((p21, p22));
                }
            }

            foreach (var (start, end) in fines)
            {
                // Points from a zero-length or degenerate segment are filtered by NoNaN before a
                // Line is created.
                if (NoNaN(start) && NoNaN(end))
                {
                    var l = new Line() { Stroke = Brushes.White, StrokeThickness = 2, Opacity = 1, StartPoint = start, EndPoint = end };
                    VCACanvas.Children.Add(l);
                }
            }
        }
    }

    /// <summary>
    /// Zone points are stored as 0..ushort.MaxValue fractions and are scaled to canvas pixels here;
    /// e.g. x = 65535 maps to the right edge, and a null zone yields an empty array.
    /// </summary>
    Point[] GetZonePoints(VCAZone? zone)
    {
        List<Point> points = [];
        if (zone != null)
        {
            foreach (var p in zone.points)
            {
                points.Add(new Point((double)p.x / ushort.MaxValue * VCACanvas.Width, (double)p.y / ushort.MaxValue * VCACanvas.Height));
            }
        }

        return points.ToArray();
    }

    Point[] GetVertexPoints()
    {
        List<Point> points = [];
        foreach (var v in vertices)
        {
            points.Add(v.Point);
        }

        return points.ToArray();
    }

    private void DrawDirection()
    {
        if (!directionAvailable)
        {
            return;
        }

        // Vertices being edited take priority; otherwise the arrow is centred on the selected
        // other zone.
        var pts = vertices.Count > 0 ? GetVertexPoints() : GetZonePoints(selectedOtherZone);
        if (pts.Length == 0)
        {
            return;
        }

        var avg = new Point();
        foreach (var p in pts)
        {
            avg += p;
        }

        // The centre is the plain mean of the points, not the polygon's area centroid.
        var center = avg / pts.Length;
        // Degrees are measured clockwise from up. Subtracting π/2 converts to screen radians; e.g.
        // 90° becomes 0 rad, pointing right.
        var directionAngle = (double)(DirectionAngle.Value ?? 0) * Math.PI / 180 - Math.PI / 2;
        var acceptAngle = (double)(DirectionAngleThreshold?.Value ?? 0) * Math.PI / 180;

        // direction arrow
        DrawArrow(center, 60, directionAngle, 15, 15, 3);
        // The two thinner arrows mark the accepted range at ±threshold around the main direction.
        DrawArrow(center, 40, directionAngle + acceptAngle, 10, 10, 2);
        DrawArrow(center, 40, directionAngle - acceptAngle, 10, 10, 2);

        // direction drag handle
        var handle = new Ellipse { Stroke = Brushes.White, Fill = Brushes.White, StrokeThickness = 2, Opacity = 1, Width = 12, Height = 12, Cursor = new Cursor(StandardCursorType.SizeAll) };
        // The filled centre handle has no Tag, unlike the dashed handles that follow.
        handle.PointerPressed += Shape_PointerPressed;
        VCACanvas.Children.Add(handle);
        Canvas.SetLeft(handle, center.X - 6d);
        Canvas.SetTop(handle, center.Y - 6d);
        // The dashed direction handle sits 80 px out along the direction. Its DirectionHandle tag
        // keeps the centre so UpdateDirection can measure angles from it.
        var dp = new Point(center.X + 80 * Math.Cos(directionAngle), center.Y + 80 * Math.Sin(directionAngle));
        var dirHandle = new Ellipse { Stroke = Brushes.White, Fill = Brushes.Transparent, StrokeDashArray = new AvaloniaList<double> { 2 }, StrokeDashOffset = 3, StrokeThickness = 2, Opacity = 1, Width = 20, Height = 20, Tag = new DirectionHandle { Point = center } };
        handle = dirHandle;
        handle.PointerPressed += Shape_PointerPressed;
        VCACanvas.Children.Add(handle);
        Canvas.SetLeft(handle, dp.X - 10d);
        Canvas.SetTop(handle, dp.Y - 10d);

        // accept dirrection
        List<Point> sps = [new Point(center.X + 50 * Math.Cos(directionAngle + acceptAngle + 22.5 * Math.PI / 180), center.Y + 50 * Math.Sin(directionAngle + acceptAngle + 22.5 * Math.PI / 180)),
                            new Point(center.X + 50 * Math.Cos(directionAngle - acceptAngle - 22.5 * Math.PI / 180), center.Y + 50 * Math.Sin(directionAngle - acceptAngle - 22.5 * Math.PI / 180))];
        // Each acceptance handle sits 50 px from the centre, 22.5° outside its threshold arrow,
        // and is tagged with an AcceptHandle holding the centre for UpdateAcceptAngle.
        foreach (var p in sps)
        {
            handle = new Ellipse { Stroke = Brushes.White, Fill = Brushes.Transparent, StrokeDashArray = new AvaloniaList<double> { 2 }, StrokeDashOffset = 3, StrokeThickness = 2, Opacity = 1, Width = 20, Height = 20, Tag = new AcceptHandle { Point = center } };
            handle.PointerPressed += Shape_PointerPressed;
            VCACanvas.Children.Add(handle);
            Canvas.SetLeft(handle, p.X - 10d);
            Canvas.SetTop(handle, p.Y - 10d);
        }
    }

    private void DrawBisectors()
    {
        // In zone-mask mode the shape is not editable, so no midpoint handles are offered.
        if (zoneMaskMode)
        {
            return;
        }

        foreach (var s in segments)
        {
            // Tagging the handle with its segment lets the press handler know which edge was
            // grabbed.
            var handle = new Ellipse { Stroke = Brushes.DarkGray, Fill = Brushes.DarkGray, StrokeThickness = 2, Opacity = 0.75, Width = 12, Height = 12, Cursor = new Cursor(StandardCursorType.Hand), Tag = s };
            handle.PointerPressed += Shape_PointerPressed;
            VCACanvas.Children.Add(handle);
            Canvas.SetLeft(handle, s.MidPoint.X - 6d);
            Canvas.SetTop(handle, s.MidPoint.Y - 6d);
        }
    }

    private void DrawVertexKillers()
    {
        // Delete buttons appear only above the minimum count, 3 vertices for a polygon and 2 for a
        // line, so removal cannot go below that.
        if (zoneMaskMode || vertices.Count <= (polygonMode ? 3 : 2))
        {
            return;
        }

        foreach (var v in vertices)
        {
            VertexKiller vk = new() { Vertex = v };
            var handle = new Ellipse { Stroke = Brushes.Red, Fill = Brushes.Red, StrokeThickness = 2, Opacity = 1, Width = 12, Height = 12, Cursor = new Cursor(StandardCursorType.Hand), Tag = vk };
            handle.PointerPressed += Shape_PointerPressed;
            VCACanvas.Children.Add(handle);

            // The button sits up and to the right of the vertex, clamped so it stays at most 6 px
            // from the right edge and no higher than -12.
            var p = new Point(Math.Min(v.Point.X + 6, VCACanvas.Width - 6), Math.Max(v.Point.Y - 24, -12));
            Canvas.SetLeft(handle, p.X);
            Canvas.SetTop(handle, p.Y);

            // The white bar across the red circle's middle shares the same VertexKiller tag, so a
            // press on either shape acts the same.
            var crossBar = new Line() { Stroke = Brushes.White, StrokeThickness = 2, Opacity = 1, StartPoint = new Point(p.X + 1d, p.Y + 6), EndPoint = new Point(p.X + 12d - 1d, p.Y + 6), Cursor = new Cursor(StandardCursorType.Hand), Tag = vk };
            crossBar.PointerPressed += Shape_PointerPressed;
            VCACanvas.Children.Add(crossBar);
        }
    }

    /// <summary>
    /// The shaft runs from origin to length minus arrowHeight, and a triangle fills the rest; e.g.
    /// length 30 and height 10 give a 20 px shaft and a 10 px head.
    /// </summary>
    private void DrawArrow(Point origin, double length, double angle, double arrowHeight, double arrowWidth, double thickness)
    {
        var perpendicular = angle + Math.PI / 2;
        var w2 = arrowWidth / 2;

        var tip = new Point(origin.X + length * Math.Cos(angle), origin.Y + length * Math.Sin(angle));
        var point3 = new Point(origin.X + (length - arrowHeight) * Math.Cos(angle), origin.Y + (length - arrowHeight) * Math.Sin(angle));
        var base1 = new Point(point3.X + w2 * Math.Cos(perpendicular), point3.Y + w2 * Math.Sin(perpendicular));
        var base2 = new Point(point3.X - w2 * Math.Cos(perpendicular), point3.Y - w2 * Math.Sin(perpendicular));

        // Only the shaft is checked with NoNaN; the head is added regardless.
        if (NoNaN(origin) && NoNaN(point3))
        {
            VCACanvas.Children.Add(new Line() { Stroke = Brushes.White, StrokeThickness = thickness, Opacity = 1, StartPoint = origin, EndPoint = point3 });
        }

        var arrowHead = new Polygon() { Fill = Brushes.White, Opacity = 1 };
        arrowHead.Points.Add(tip);
        arrowHead.Points.Add(base1);
        arrowHead.Points.Add(base2);
        VCACanvas.Children.Add(arrowHead);
    }

    // Drawing the other zones
    private void DrawOtherZones()
    {
        if (otherZones == null || ShowAllZones.IsChecked != true)
        {
            return;
        }

        // Once built, the cached canvas is re-added unchanged, so its highlight reflects
        // selectedOtherZone at the time it was first built.
        if (otherZonesCanvas != null)
        {
            VCACanvas.Children.Add(otherZonesCanvas);
            return;
        }

        otherZonesCanvas = new() { Width = VCACanvas.Width, Height = VCACanvas.Height };
        foreach (var zone in otherZones)
        {
            if (zone.polygon)
            {
                var colour = Avalonia.Media.Color.FromRgb(zone.colour.r, zone.colour.g, zone.colour.b);
                Polygon p = new()
                {
                    Fill = !zone.detection ? GetNonDetectBrush(colour) : new SolidColorBrush(colour, 1),
                    Opacity = (zone == selectedOtherZone) ? 0.75 : 0.25
                };
                if (!zone.detection)
                {
                    p.Stroke = new SolidColorBrush(colour, 1);
                    p.StrokeThickness = 3;
                    p.StrokeDashArray = new AvaloniaList<double> { 2 };
                    p.StrokeDashOffset = 3;
                }
                else if (zone.mask)
                {
                    p.Stroke = Brushes.Yellow;
                    p.StrokeThickness = 3;
                }
                foreach (var point in zone.points)
                {
                    p.Points.Add(new Point((double)point.x / ushort.MaxValue * VCACanvas.Width, (double)point.y / ushort.MaxValue * VCACanvas.Height));
                }
                otherZonesCanvas.Children.Add(p);
            }
            else
            {
                // Non-polygon zones are drawn as an open polyline of consecutive points, so a
                // single point draws nothing.
                for (var i = 0; i < zone.points.Count - 1; i++)
                {
                    Line l = new()
                    {
                        Stroke = new SolidColorBrush(Avalonia.Media.Color.FromRgb(zone.colour.r,
                        zone.colour.g,
                        zone.colour.b), 1),
                        StrokeThickness = 2,
                        Opacity = (zone == selectedOtherZone) ? 0.9 : 0.5,
                        StartPoint = new Point((double)zone.points[i].x / ushort.MaxValue * VCACanvas.Width, (double)zone.points[i].y / ushort.MaxValue * VCACanvas.Height),
                        EndPoint = new Point((double)zone.points[i + 1].x / ushort.MaxValue * VCACanvas.Width, (double)zone.points[i + 1].y / ushort.MaxValue * VCACanvas.Height),
                    };
                    otherZonesCanvas.Children.Add(l);
                }
            }
        }
        VCACanvas.Children.Add(otherZonesCanvas);
    }
    private void UpdateDirection(Point p)
    {
        if (dirHandle == null)
        {
            return;
        }

        var center = dirHandle.Point;
        // The degree result uses the same clockwise-from-up convention as DrawDirection. Examples
        // relative to centre: (10,0) gives 0+90=90, (0,-10) gives -90+90=0, and (-10,0) gives
        // 0+270=270.
        var angle = Math.Atan((p - center).Y / (p - center).X);
        // Floor truncates to whole degrees before storing the value in the numeric control.
        DirectionAngle.Value = (decimal)Math.Floor(angle * 180 / Math.PI + (p.X >= center.X ? 90 : 270));

        RenderVCA();
    }

    private void UpdateAcceptAngle(Point p)
    {
        if (acceptHandle == null)
        {
            return;
        }

        var center = acceptHandle.Point;
        // Same conversion as UpdateDirection, giving degrees clockwise from up.
        var angle = Math.Atan((p - center).Y / (p - center).X) * 180 / Math.PI + (p.X >= center.X ? 90 : 270);
        var directionAngle = (double)(DirectionAngle?.Value ?? 0);

        // These branches undo wrap-around at 0/360; e.g. a direction of 350 with the pointer at 10
        // gives 370, so the difference is 20, not 340.
        if (directionAngle >= 270 && angle < 90)
        {
            angle += 360;
        }
        else if (angle >= 270 && directionAngle < 90)
        {
            angle -= 360;
        }

        // The threshold is the absolute angular difference, capped at 90 degrees.
        DirectionAngleThreshold.Value = (decimal)Math.Min(90, Math.Abs(angle - directionAngle));

        RenderVCA();
    }

    private void UpdateNonDetectBrush()
    {
        // The pattern brush only matters when the zone is non-detecting, so it is not rebuilt in
        // detection mode.
        if (detectionMode || ZoneColorPicker == null)
        {
            return;
        }

        nonDetectBrush = GetNonDetectBrush(ZoneColorPicker.Color);
    }

    // Recoloring the grayscale image according to the given colour
    private ImageBrush GetNonDetectBrush(Avalonia.Media.Color color)
    {
        // Copy pixels somewhere
        var bmp = baseNonDetectBrushBmp;
        var width = (int)bmp.Size.Width;
        var height = (int)bmp.Size.Height;
        var size = width * height;
        // This is the row stride (width × 4 bytes). The unmanaged buffer holds width × height
        // 32-bit pixels.
        var bytesPerPixel = width * 4;
        var bufferSize = size * 4;
        var format = bmp.Format ?? PixelFormat.Bgra8888;
        var alphaFormat = bmp.AlphaFormat.GetValueOrDefault();
        var nativeBuffer = Marshal.AllocHGlobal(bufferSize);
        var lockedBuffer = new LockedFramebuffer(nativeBuffer, bmp.PixelSize, bytesPerPixel, bmp.Dpi, format, null);
        bmp.CopyPixels(lockedBuffer, alphaFormat);

        // Handle the data as array of 32-bit integers
        var pixels = new int[size];
        Marshal.Copy(nativeBuffer, pixels, 0, size);

        // Change color
        var c = (int)color.ToUInt32();

        for (var i = 0; i < size; i++)
        {
            // Zero pixels stay untouched, and every other pixel is replaced by the packed colour,
            // so only the pattern's marked pixels take the zone colour.
            if (pixels[i] != 0)
            {
                pixels[i] = c;
            }
        }

        // Copy back
        Marshal.Copy(pixels, 0, nativeBuffer, size);

        // Get a resulting bitmap
        var resultBmp = new WriteableBitmap(format, alphaFormat, nativeBuffer, bmp.PixelSize, bmp.Dpi, bytesPerPixel);
        // The brush tiles at the bitmap's native size without stretching, so the pattern repeats
        // across the zone.
        ImageBrush nonDetectBrush = new(resultBmp)
        {
            TileMode = TileMode.Tile,
            Stretch = Stretch.None,
            SourceRect = new RelativeRect(resultBmp.Size, RelativeUnit.Absolute),
            DestinationRect = new RelativeRect(resultBmp.Size, RelativeUnit.Absolute),
        };
        // Allocated memory can be freed
        Marshal.FreeHGlobal(nativeBuffer);

        return nonDetectBrush;
    }

    private void StartTranslateCounter(Point p)
    {
        dragCounterStart = p;
        // CounterX and CounterY are fractions of the canvas, so the start position is converted to
        // pixels.
        originalCounterPosition = new Point(CounterX * VCACanvas.Width, CounterY * VCACanvas.Height);
    }

    private void TranslateCounter(Point p)
    {
        // Without a preceding StartTranslateCounter, the drag is ignored.
        if (dragCounterStart == null || originalCounterPosition == null)
        {
            return;
        }

        var v = p - dragCounterStart.Value;
        // The new position is clamped horizontally to [3% of width, width - 5] and vertically to
        // [5% of height, height]; e.g. a 640 px canvas allows x from 19.2 to 635.
        var n = new Point(Math.Min(Math.Max(VCACanvas.Width * 0.03, originalCounterPosition.Value.X + v.X), VCACanvas.Width - 5),
                            Math.Min(Math.Max(VCACanvas.Height * 0.05, originalCounterPosition.Value.Y + v.Y), VCACanvas.Height));
        // The position is stored back as fractions so it stays valid if the canvas size changes.
        CounterX = n.X / VCACanvas.Width;
        CounterY = n.Y / VCACanvas.Height;
        RenderVCA();
    }
}
