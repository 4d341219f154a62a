/*
 * Handles pointer, video-size and editor-control events for a canvas drawn over live video, where
 * the user edits a VCA zone and its handles. A press sets one drag state from the shape or panel
 * that was hit: dragVertex, dragVerticesStart with the dragStartVertices snapshot, dirHandle,
 * acceptHandle or dragCounterStart. Pointer moves act on whichever state is set and redraw through
 * RenderVCA. Release clears every state, and after a vertex or whole-shape drag it also commits
 * the result with UpdateZonePoints. Video size changes resize and position the canvas, then
 * rebuild the vertices and redraw.
 */
using System;
using System.Collections.Generic;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Controls.Shapes;
using Avalonia.Input;
using Avalonia.Media;
using Avalonia.Data;
using Avalonia.Controls.Primitives;
using Vigil.Avalonia.Controls;
using ZentaDex.Settings.Support;
using ZentaDex.Settings.UI.Controls;

namespace ZentaDex.Settings.UI.Views
{
    public partial class EditVCARuleWindowView : VigilWindow
    {
        /// <summary>
        /// Defines the <see cref="VCAServerMode"/> property.
        /// </summary>
        public static readonly DirectProperty<EditVCARuleWindowView, bool> VCAServerModeProperty =
            AvaloniaProperty.RegisterDirect<EditVCARuleWindowView, bool>("VCAServerMode",
                getter: x => false,
                setter: (x, v) => x.VCAServerMode = v);

        /// <summary>
        /// Defines the <see cref="ZonePoints"/> property.
        /// </summary>
        public static readonly DirectProperty<EditVCARuleWindowView, List<Point>> ZonePointsProperty =
            AvaloniaProperty.RegisterDirect<EditVCARuleWindowView, List<Point>>("ZonePoints",
                getter: x => x.ZonePoints,
                setter: (x, v) => x.ZonePoints = v,
                defaultBindingMode: BindingMode.TwoWay);

        /// <summary>
        /// Defines the <see cref="PolygonMode"/> property.
        /// </summary>
        public static readonly DirectProperty<EditVCARuleWindowView, bool> PolygonModeProperty =
            AvaloniaProperty.RegisterDirect<EditVCARuleWindowView, bool>("PolygonMode",
                getter: x => false,
                setter: (x, v) => x.PolygonMode = v);

        /// <summary>
        /// Defines the <see cref="DetectionMode"/> property.
        /// </summary>
        public static readonly DirectProperty<EditVCARuleWindowView, bool> DetectionModeProperty =
            AvaloniaProperty.RegisterDirect<EditVCARuleWindowView, bool>("DetectionMode",
                getter: x => false,
                setter: (x, v) => x.DetectionMode = v);

        /// <summary>
        /// Defines the <see cref="ZoneMaskMode"/> property.
        /// </summary>
        public static readonly DirectProperty<EditVCARuleWindowView, bool> ZoneMaskModeProperty =
            AvaloniaProperty.RegisterDirect<EditVCARuleWindowView, bool>("ZoneMaskMode",
                getter: x => false,
                setter: (x, v) => x.ZoneMaskMode = v);

        /// <summary>
        /// Defines the <see cref="DirectionAvailable"/> property.
        /// </summary>
        public static readonly DirectProperty<EditVCARuleWindowView, bool> DirectionAvailableProperty =
            AvaloniaProperty.RegisterDirect<EditVCARuleWindowView, bool>("DirectionAvailable",
                getter: x => false,
                setter: (x, v) => x.DirectionAvailable = v);

        /// <summary>
        /// Defines the <see cref="CountingLineAvailable"/> property.
        /// </summary>
        public static readonly DirectProperty<EditVCARuleWindowView, bool> CountingLineAvailableProperty =
            AvaloniaProperty.RegisterDirect<EditVCARuleWindowView, bool>("CountingLineAvailable",
                getter: x => false,
                setter: (x, v) => x.CountingLineAvailable = v);

        /// <summary>
        /// Defines the <see cref="AvailableInputItems"/> property.
        /// </summary>
        public static readonly DirectProperty<EditVCARuleWindowView, object> AvailableInputItemsProperty =
            AvaloniaProperty.RegisterDirect<EditVCARuleWindowView, object>("AvailableInputItems",
                getter: x => null,
                setter: (x, v) => x.AvailableInputItems = v);

        /// <summary>
        /// Defines the <see cref="CounterX"/> property.
        /// </summary>
        public static readonly DirectProperty<EditVCARuleWindowView, double> CounterXProperty =
            AvaloniaProperty.RegisterDirect<EditVCARuleWindowView, double>("CounterX",
                getter: x => x.CounterX,
                setter: (x, v) => x.CounterX = v,
                defaultBindingMode: BindingMode.TwoWay);

        /// <summary>
        /// Defines the <see cref="CounterY"/> property.
        /// </summary>
        public static readonly DirectProperty<EditVCARuleWindowView, double> CounterYProperty =
            AvaloniaProperty.RegisterDirect<EditVCARuleWindowView, double>("CounterY",
                getter: x => x.CounterY,
                setter: (x, v) => x.CounterY = v,
                defaultBindingMode: BindingMode.TwoWay);

        /// <summary>
        /// Defines the <see cref="CounterMode"/> property.
        /// </summary>
        public static readonly DirectProperty<EditVCARuleWindowView, bool> CounterModeProperty =
            AvaloniaProperty.RegisterDirect<EditVCARuleWindowView, bool>("CounterMode",
                getter: x => false,
                setter: (x, v) => x.CounterMode = v);

        /// <summary>
        /// Defines the <see cref="OtherZones"/> property.
        /// </summary>
        public static readonly DirectProperty<EditVCARuleWindowView, IEnumerable<VCAZone>> OtherZonesProperty =
            AvaloniaProperty.RegisterDirect<EditVCARuleWindowView, IEnumerable<VCAZone>>("OtherZones",
                getter: x => null,
                setter: (x, v) => x.OtherZones = v);

        /// <summary>
        /// Defines the <see cref="SelectedOtherZone"/> property.
        /// </summary>
        public static readonly DirectProperty<EditVCARuleWindowView, VCAZone> SelectedOtherZoneProperty =
            AvaloniaProperty.RegisterDirect<EditVCARuleWindowView, VCAZone>("SelectedOtherZone",
                getter: x => null,
                setter: (x, v) => x.SelectedOtherZone = v);

        /// <summary>
        /// Records the press point and copies every vertex, so TranslateVertices can offset the
        /// original positions by the total pointer movement instead of adding up small per-move
        /// deltas.
        /// </summary>
        private void StartTranslateVertices(Point p)
        {
            dragVerticesStart = p;
            // Clearing first keeps the snapshot one-to-one with the current vertices; otherwise
            // copies from an earlier drag would still be in the list.
            dragStartVertices.Clear();
            // Each copy is a new Vertex, so replacing or moving live vertices during the drag
            // leaves the snapshot unchanged.
            foreach (Vertex v in vertices)
                dragStartVertices.Add(new Vertex { Point = new Point(v.Point.X, v.Point.Y) });
        }

        private void TranslateVertices(Point p)
        {
            // Does nothing unless a whole-shape drag has started and the release has not yet
            // cleared it.
            if (!dragVerticesStart.HasValue)
                return;
            // The live list is rebuilt from the snapshot on every move, so the result depends only
            // on the press point and the current pointer position.
            vertices.Clear();
            // Total offset since the press; for example, a press at (100,50) and a pointer at
            // (130,40) give (30,-10).
            Point v = p - dragVerticesStart.Value;
            foreach (Vertex s in dragStartVertices)
            {
                // Each vertex is clamped on its own to 0..canvas size. A vertex at x=20 moved by
                // -30 stops at 0 while the others move the full 30, so the shape squeezes against
                // the edge instead of stopping as a whole.
                double x = Math.Min(Math.Max(0, s.Point.X + v.X), VCACanvas.Width);
                double y = Math.Min(Math.Max(0, s.Point.Y + v.Y), VCACanvas.Height);
                vertices.Add(new Vertex { Point = new Point(x, y) });
            }
            // Segments are refreshed from the new vertices before the redraw.
            UpdateSegments();
            RenderVCA();
        }

        /// <summary>
        /// True only when neither coordinate is NaN.
        /// </summary>
        private static bool NoNaN(Point p) => !Double.IsNaN(p.X) && !Double.IsNaN(p.Y);

        private void Video_VideoSizeChanged(object? sender, LiveVideo.VideoSizeChangedEventArgs e)
        {
            // The canvas takes the reported video size, so vertex coordinates are in video pixels.
            VCACanvas.Width = e.Width;
            VCACanvas.Height = e.Height;
            // Top margin is half of how far the video's height exceeds its container, and never
            // negative; for example, 600 against 500 gives 50.
            double m = Math.Max(0, (Video.Height - Video.Container.Height) / 2);
            // Side margins are 10 plus half the width excess, with 10 as the floor; for example,
            // 800 against 700 gives 60, and a narrower video still gives 10.
            double s = Math.Max(10, 10 + (Video.Width - Video.Container.Width) / 2);
            VCACanvas.Margin = new Thickness(s, m, s, 0);
            // In counter mode the panel grows to the canvas height plus the top margin plus 40.
            if (counterMode)
                ContainerPanel.Height = VCACanvas.Height + m + 40;
            // otherZonesCanvas is dropped on each size change, before the vertices are updated and
            // the overlay is redrawn.
            otherZonesCanvas = null;
            UpdateVertices();
            RenderVCA();
        }

        /// <summary>
        /// Serves only one drag per move, in this priority: single vertex, direction handle, accept
        /// handle, whole shape, then counter.
        /// </summary>
        private void VCACanvas_PointerMoved(object? sender, PointerEventArgs e)
        {
            if (dragVertex != null)
            {
                Point p = e.GetPosition(VCACanvas);
                // The dragged vertex is clamped inside the canvas on both axes.
                dragVertex.Point = new Point(Math.Min(Math.Max(0, p.X), VCACanvas.Width), Math.Min(Math.Max(0, p.Y), VCACanvas.Height));
                // In zone mask mode with four vertices, the shape stays an axis-aligned rectangle.
                // Vertices 0 and 1 share Y, 1 and 2 share X, 2 and 3 share Y, and 3 and 0 share X,
                // so the two neighbours of the dragged corner follow it.
                if ((zoneMaskMode) && (vertices.Count == 4))
                {
                    switch (vertices.IndexOf(dragVertex))
                    {
                        case 0:
                            // Example: dragging corner 0 to (40,30) sets vertex 1's Y to 30 and
                            // vertex 3's X to 40.
                            vertices[1].Point = new Point(vertices[1].Point.X, dragVertex.Point.Y);
                            vertices[3].Point = new Point(dragVertex.Point.X, vertices[3].Point.Y);
                            break;
                        case 1:
                            vertices[0].Point = new Point(vertices[0].Point.X, dragVertex.Point.Y);
                            vertices[2].Point = new Point(dragVertex.Point.X, vertices[2].Point.Y);
                            break;
                        case 2:
                            // Corner 2 pairs the other way from corner 0: vertex 1 takes its X and
                            // vertex 3 takes its Y.
                            vertices[1].Point = new Point(dragVertex.Point.X, vertices[1].Point.Y);
                            vertices[3].Point = new Point(vertices[3].Point.X, dragVertex.Point.Y);
                            break;
                        case 3:
                            vertices[0].Point = new Point(dragVertex.Point.X, vertices[0].Point.Y);
                            vertices[2].Point = new Point(vertices[2].Point.X, dragVertex.Point.Y);
                            break;
                    }
                }
                // Only redraws here; ZonePoints is updated on release, not on every move.
                RenderVCA();
            }
            else if (dirHandle != null)
                UpdateDirection(e.GetPosition(VCACanvas));
            else if (acceptHandle != null)
                UpdateAcceptAngle(e.GetPosition(VCACanvas));
            else if (dragVerticesStart.HasValue)
                TranslateVertices(e.GetPosition(VCACanvas));
            else if (dragCounterStart.HasValue)
                TranslateCounter(e.GetPosition(VCACanvas));
        }

        private void VCACanvas_PointerReleased(object? sender, PointerReleasedEventArgs e)
        {
            // Only vertex and whole-shape drags commit through UpdateZonePoints; direction,
            // accept-angle and counter drags skip it.
            if ((dragVertex != null) || dragVerticesStart.HasValue)
            {
                dragVertex = null;
                dragVerticesStart = null;
                UpdateZonePoints();
            }
            // These are cleared on every release, whether or not they were in use.
            dirHandle = null;
            acceptHandle = null;
            dragCounterStart = null;
        }

        /// <summary>
        /// The hit shape's Tag chooses the action, and the first match wins. A press on a Panel
        /// starts moving the counter.
        /// </summary>
        private void Shape_PointerPressed(object? sender, PointerPressedEventArgs e)
        {
            if (sender is Shape shape)
            {
                // A vertex press only arms the drag; PointerMoved does the moving.
                if (shape.Tag is Vertex vertex)
                    dragVertex = vertex;
                else if (shape.Tag is Segment segment)
                    Bisect(segment);
                else if (shape.Tag is VertexKiller killer)
                    KillVertex(killer.Vertex);
                else if (shape.Tag is DirectionHandle dirHandle)
                    this.dirHandle = dirHandle;
                else if (shape.Tag is AcceptHandle accHandle)
                    acceptHandle = accHandle;
                else if (shape is Polygon || shape is Avalonia.Controls.Shapes.Line)
                    StartTranslateVertices(e.GetPosition(VCACanvas));
            }
            else if (sender is Panel)
                StartTranslateCounter(e.GetPosition(VCACanvas));
        }

        private void RadioButton_IsCheckedChanged(object? sender, RoutedEventArgs e)
        {
            // Any radio button change triggers a full redraw so the overlay matches the new
            // choice.
            RenderVCA();
        }

        private void NumericUpDown_ValueChanged(object? sender, NumericUpDownValueChangedEventArgs e)
        {
            // A numeric value change likewise redraws the overlay at once.
            RenderVCA();
        }

        private void ZoneColorPicker_ColorChanged(object? sender, ColorChangedEventArgs e)
        {
            // The new zone brush is set before UpdateNonDetectBrush, so the non-detect brush is
            // built after the new colour is in place, and both are in place before the redraw.
            zoneBrush = new SolidColorBrush(e.NewColor);
            UpdateNonDetectBrush();
            RenderVCA();
        }
    }
}
