/*
 * Renders one axis region on a canvas as an editable shape: either a half-transparent filled
 * polygon, or a stroked polyline with red direction arrows on each segment. Vertex pairs in the
 * range -1 to 1, with y pointing up, are mapped to canvas pixels. During a drag they are edited
 * through the shape's own point list, and they are written back into the caller's vertex list only
 * by Release, Bisect or DeleteVertex. Left presses on the shape or on a vertex handle raise
 * Pressed, so the window can drive Translate and then Release. Right-clicking a handle deletes its
 * vertex, and clicking an edge's midpoint handle inserts a vertex there and starts dragging it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Shapes;
using Vigil.Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Markup.Xaml;
using ReactiveUI;
using ZentaDex.Settings.UI.ViewModels;
using Avalonia.Media;
using DynamicData;
using Avalonia.Interactivity;
using Avalonia.Layout;

namespace ZentaDex.Settings.UI.Views;

public partial class EditAxisScenarioWindowView : VigilWindow
{
    private class SceneObject
    {
        private readonly Canvas canvas;
        /// <summary>
        /// This is the caller's list, kept and changed in place: UpdatePoints clears it and refills
        /// it with [x, y] pairs, so edits reach whoever owns it.
        /// </summary>
        private readonly List<List<double>> axisVertices;
        private readonly bool isPolygon;
        private readonly Polygon polygon = new();
        private readonly Polyline polyline = new();
        private readonly List<Ellipse> vertices = [];
        private readonly List<Ellipse> bisectors = [];
        /// <summary>
        /// The handle being dragged. Null means Translate moves the whole shape. Its Tag holds its
        /// index into points.
        /// </summary>
        private Ellipse? selectedVertex;
        /// <summary>
        /// Committed pixel positions. During a drag the shape's own point list changes while this
        /// list stays fixed, so Translate can apply a delta measured from the drag start.
        /// </summary>
        private List<Point> points = [];
        private readonly List<Shape> arrowParts = [];
        private readonly bool triggerLeftToRight;
        public int FilterIndex { get; set; } = -1;

        public event EventHandler<SceneObject, PointerPressedEventArgs>? Pressed;
        public SceneObject(Canvas canvas, bool isPolygon, List<List<double>> axisVertices, bool triggerLeftToRight, IBrush brush)
        {
            this.canvas = canvas;
            this.isPolygon = isPolygon;
            this.axisVertices = axisVertices;
            this.triggerLeftToRight = triggerLeftToRight;
            // Points must be loaded first because the shape below is seeded from them.
            this.LoadPoints();
            if (isPolygon)
            {
                this.polygon.Fill = brush;
                this.polygon.Opacity = 0.5d;
                this.polygon.Cursor = new(StandardCursorType.SizeAll);
                this.polygon.PointerPressed += this.Poly_PointerPressed;
                this.polygon.Points.AddRange(this.points);
                canvas.Children.Add(this.polygon);
            }
            else
            {
                this.polyline.Stroke = brush;
                this.polyline.StrokeThickness = 3;
                this.polyline.Cursor = new(StandardCursorType.SizeAll);
                this.polyline.PointerPressed += this.Poly_PointerPressed;
                this.polyline.Points.AddRange(this.points);
                canvas.Children.Add(this.polyline);
            }
            this.ShowArrows();
        }

        private void ShowArrows()
        {
            if (this.isPolygon)
            {
                return;
            }
            var points = this.GetPolyPoints();
            foreach (var arrowPart in this.arrowParts)
            {
                this.canvas.Children.Remove(arrowPart);
            }
            this.arrowParts.Clear();
            for (var i = 0; i < points.Count - 1; ++i)
            {
                var p0 = points[i];
                var p1 = points[i + 1];
                // Arrows stand perpendicular to each segment, turned +90° when triggerLeftToRight
                // is set and -90° otherwise; since canvas y grows downward, a segment from (0,0)
                // to (10,0) gets an arrow pointing down the screen in the true case.
                var angle = Math.Atan2(p1.Y - p0.Y, p1.X - p0.X) + ((Math.PI / 2d) * (this.triggerLeftToRight ? 1 : -1));
                // Each arrow starts at the segment midpoint and is 20 px long, with an 8 px head,
                // 6 px head width and a 2 px shaft.
                this.DrawArrow(new((p0.X + p1.X) / 2, (p0.Y + p1.Y) / 2), 20, angle, 8, 6, 2);
            }
        }

        private void DrawArrow(Point origin, double length, double angle, double arrowHeight, double arrowWidth, double thickness)
        {
            // Perpendicular to the arrow's direction; used to spread the corners of the head's
            // base.
            var arrowAngle = angle + (Math.PI / 2d);

            var halfwidth = arrowWidth / 2.0;

            // a is the tip and b is where the head meets the shaft; with length 20 and arrowHeight
            // 8, b lies 12 px from origin.
            var a = new Point(origin.X + (length * Math.Cos(angle)), origin.Y + (length * Math.Sin(angle)));
            var b = new Point(origin.X + ((length - arrowHeight) * Math.Cos(angle)), origin.Y + ((length - arrowHeight) * Math.Sin(angle)));

            // c and d sit halfwidth (3 px for width 6) on either side of b, and together with a
            // they form the head triangle.
            var c = new Point(b.X + (halfwidth * Math.Cos(arrowAngle)), b.Y + (halfwidth * Math.Sin(arrowAngle)));
            var d = new Point(b.X - (halfwidth * Math.Cos(arrowAngle)), b.Y - (halfwidth * Math.Sin(arrowAngle)));

            // A NaN point skips only the shaft; the head triangle is still added.
            if (NoNaN(origin) && NoNaN(b))
            {
                var line = new Line
                {
                    Stroke = Brushes.Red,
                    StrokeThickness = thickness,
                    Opacity = 1,
                    StartPoint = origin,
                    EndPoint = b
                };
                this.arrowParts.Add(line);
                this.canvas.Children.Add(line);
            }

            var poly = new Polygon
            {
                Fill = Brushes.Red,
                Opacity = 1
            };
            poly.Points.Add(a);
            poly.Points.Add(c);
            poly.Points.Add(d);
            // Both parts are tracked so that ShowArrows can remove them before redrawing.
            this.arrowParts.Add(poly);
            this.canvas.Children.Add(poly);
        }

        /// <summary>
        /// Ends a drag by clearing the selection and committing the shape's current points to
        /// points and axisVertices.
        /// </summary>
        public void Release()
        {
            this.selectedVertex = null;
            this.UpdatePoints();
        }

        /// <summary>
        /// Moves either the selected vertex or every vertex by delta, measured from the committed
        /// points rather than from the previous call, so calls with (10,0) and then (20,0) take a
        /// point at (50,50) to (70,50). Each result is clamped to the canvas, so an x of -5 becomes
        /// 0.
        /// </summary>
        public void Translate(Point delta)
        {
            var polyPoints = this.GetPolyPoints();
            int a, b;
            if (this.selectedVertex == null)
            {
                a = 0;
                b = this.points.Count - 1;
            }
            else
            {
                a = (int)this.selectedVertex.Tag!;
                b = a;
            }
            // Writes into the shape's live point list and moves the matching handles, which
            // ShowVertices must have created, one per point.
            for (var i = a; i <= b; ++i)
            {
                var p = this.points[i];
                var x = Math.Min(Math.Max(0, p.X + delta.X), this.canvas.Width);
                var y = Math.Min(Math.Max(0, p.Y + delta.Y), this.canvas.Height);
                polyPoints[i] = new(x, y);
                Canvas.SetLeft(this.vertices[i], x - VERTEX_RADIUS);
                Canvas.SetTop(this.vertices[i], y - VERTEX_RADIUS);
            }
            // Midpoint handles and arrows are rebuilt from the moved positions.
            this.ShowBisectors();
            this.ShowArrows();
        }

        private IList<Point> GetPolyPoints() => this.isPolygon ? this.polygon.Points : this.polyline.Points;

        private void LoadPoints()
        {
            this.points.Clear();
            foreach (var vertex in this.axisVertices)
            {
                // Entries with fewer than two values are skipped, so points can hold fewer items
                // than axisVertices until UpdatePoints rewrites it.
                if (vertex.Count < 2)
                {
                    continue;
                }
                // Maps -1..1 to 0..Width and flips y so that +1 is the top: on a 200×100 canvas,
                // (0, 0) becomes (100, 50) and (1, 1) becomes (200, 0).
                this.points.Add(new(((vertex[0] + 1d) / 2d) * this.canvas.Width, (1d - ((vertex[1] + 1d) / 2d)) * this.canvas.Height));
            }
        }

        public void ShowVertices()
        {
            // Handles are rebuilt only when the point count has changed, as after Bisect or
            // DeleteVertex; otherwise the existing ones are reused, and their Tags 0..n-1 stay
            // aligned with points.
            if (this.vertices.Count != this.points.Count)
            {
                this.HideVertices();
                this.vertices.Clear();
                var count = 0;
                foreach (var _ in this.points)
                {
                    var vertex = new Ellipse
                    {
                        Fill = Brushes.White,
                        Stroke = Brushes.Black,
                        StrokeThickness = 1,
                        Width = VERTEX_RADIUS * 2,
                        Height = VERTEX_RADIUS * 2,
                        Cursor = new(StandardCursorType.Hand),
                        Tag = count++
                    };
                    vertex.PointerPressed += this.Vertex_PointerPressed;
                    this.vertices.Add(vertex);
                }
            }
            // Each handle is centered on its point by offsetting it by VERTEX_RADIUS.
            foreach (var vertex in this.vertices)
            {
                this.canvas.Children.Add(vertex);
                var idx = (int)vertex.Tag!;
                Canvas.SetLeft(vertex, this.points[idx].X - VERTEX_RADIUS);
                Canvas.SetTop(vertex, this.points[idx].Y - VERTEX_RADIUS);
            }
            this.ShowBisectors();
        }

        /// <summary>
        /// Removes the handles from the canvas but keeps the list, so a later ShowVertices with an
        /// unchanged count reuses them.
        /// </summary>
        public void HideVertices()
        {
            foreach (var vertex in this.vertices)
            {
                this.canvas.Children.Remove(vertex);
            }
            this.ClearBisectors();
        }

        private void ShowBisectors()
        {
            this.ClearBisectors();
            var q = this.GetPolyPoints();
            // A polygon gets one handle per edge, including the closing edge from last to first
            // through the modulo, and a polyline gets one fewer; 4 points give 4 or 3 handles.
            for (var i = 0; i < q.Count - (this.isPolygon ? 0 : 1); ++i)
            {
                var a = q[i];
                var b = q[(i + 1) % q.Count];
                var c = new Point((a.X + b.X) / 2, (a.Y + b.Y) / 2);

                // Tag is the edge index, which Bisect uses to insert the new point after point i.
                var bisector = new Ellipse
                {
                    Stroke = Brushes.Black,
                    Fill = Brushes.DarkGray,
                    StrokeThickness = 1,
                    Opacity = 0.75,
                    Width = 12,
                    Height = 12,
                    Cursor = new(StandardCursorType.Hand),
                    Tag = i
                };
                bisector.PointerPressed += this.Bisector_PointerPressed;
                this.bisectors.Add(bisector);
                this.canvas.Children.Add(bisector);

                // The 12 px handle is offset by half its size so that it is centered on the
                // midpoint.
                Canvas.SetLeft(bisector, c.X - 6);
                Canvas.SetTop(bisector, c.Y - 6);
            }
        }

        private void ClearBisectors()
        {
            foreach (var bisector in this.bisectors)
            {
                this.canvas.Children.Remove(bisector);
            }
            this.bisectors.Clear();
        }

        private void UpdatePoints()
        {
            // Snapshots the live shape points as the new committed points, then rewrites
            // axisVertices as the inverse of LoadPoints: on a 200×100 canvas, (100, 50) gives (0,
            // 0).
            this.points = this.GetPolyPoints().ToList();
            this.axisVertices.Clear();
            foreach (var p in this.points)
            {
                this.axisVertices.Add([(2 * p.X / this.canvas.Width) - 1, (-2 * p.Y / this.canvas.Height) + 1]);
            }
        }

        /// <summary>
        /// Inserts the midpoint of edge idx as a new point at idx + 1, taken from the committed
        /// points, and then commits. Because the count grows, ShowVertices rebuilds every handle
        /// with fresh indices.
        /// </summary>
        private void Bisect(int idx)
        {
            var a = this.points[idx];
            var b = this.points[(idx + 1) % this.points.Count];
            var c = new Point((a.X + b.X) / 2, (a.Y + b.Y) / 2);
            var q = this.GetPolyPoints();
            q.Insert(idx + 1, c);
            this.UpdatePoints();
            this.ShowVertices();
            this.ShowArrows();
        }


        private void DeleteVertex(int idx)
        {
            var q = this.GetPolyPoints();
            // A polygon keeps at least 3 points and a polyline at least 2, and a deletion below
            // that is ignored.
            if (q.Count <= (this.isPolygon ? 3 : 2))
            {
                return;
            }
            q.RemoveAt(idx);
            this.UpdatePoints();
            this.ShowVertices();
            this.ShowArrows();
        }

        private static bool NoNaN(Point p)
        {
            return !(double.IsNaN(p.X) || double.IsNaN(p.Y));
        }

        /// <summary>
        /// Only left presses on the shape raise Pressed; selectedVertex stays null, so a following
        /// Translate moves the whole shape.
        /// </summary>
        private void Poly_PointerPressed(object? sender, PointerPressedEventArgs e)
        {
            if (e.Properties.IsLeftButtonPressed)
            {
                this.Pressed?.Invoke(this, e);
            }
        }

        private void Vertex_PointerPressed(object? sender, PointerPressedEventArgs e)
        {
            if (sender is not Ellipse source)
            {
                return;
            }
            if (e.Properties.IsLeftButtonPressed)
            {
                this.selectedVertex = (Ellipse)sender;
                this.Pressed?.Invoke(this, e);
            }
            else if (e.Properties.IsRightButtonPressed)
            {
                // A right-click removes this handle's point, subject to the minimum enforced in
                // DeleteVertex.
                this.DeleteVertex((int)source.Tag!);
            }
        }

        private void Bisector_PointerPressed(object? sender, PointerPressedEventArgs e)
        {
            if (sender is not Ellipse source)
            {
                return;
            }
            if (e.Properties.IsLeftButtonPressed)
            {
                var idx = (int)source.Tag!;
                this.Bisect(idx);
                // After the insert, the new point sits at idx + 1, and its freshly built handle is
                // selected as if pressed, so the same press goes on to drag it.
                this.Vertex_PointerPressed(this.vertices[idx + 1], e);
            }
        }
    }
}
