/*
 * Edits a zone rule drawn over a video: zone points are held as canvas fractions (0..1), turned
 * into pixel vertices, joined into segments, and drawn as Avalonia shapes on VCACanvas. Most
 * setters store a flag and call RenderVCA, which clears the canvas and rebuilds every shape in a
 * fixed layered order. Vertex edits (bisect, removal) write back through UpdateZonePoints, so
 * ZonePoints remains the normalized form of the shape. Menu items built from the available inputs
 * pass the chosen input ID to the view model. In counter mode only a draggable label box is drawn.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Controls.Shapes;
using System;
using System.Collections.Generic;
using Avalonia;
using Avalonia.Input;
using System.Linq;
using ZentaDex.Settings.Support;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia.Platform;
using ZentaDex.Settings.UI.ViewModels;
using ZentaDex.Settings.UI.Controls;
using Avalonia.Animation;
using Avalonia.Animation.Easings;
using Avalonia.Styling;

namespace ZentaDex.Settings.UI.Views
{
  public partial class EditVCARuleWindowView : Vigil.Avalonia.Controls.VigilWindow
  {
    /// <summary>
    /// Shared handlers serve the direction, threshold and calibration controls. Name and show-all
    /// changes only trigger a redraw, because DrawCounter reads CounterName.Text directly. Each add
    /// button opens its menu anchored to itself; the menus stay empty until AvailableInputItems
    /// fills them.
    /// </summary>
    public EditVCARuleWindowView()
    {
      InitializeComponent();
      VCACanvas.PointerMoved += VCACanvas_PointerMoved;
      VCACanvas.PointerReleased += VCACanvas_PointerReleased;
      ZoneColorPicker.ColorChanged += ZoneColorPicker_ColorChanged;
      DirectionAngle.ValueChanged += NumericUpDown_ValueChanged;
      DirectionAngleThreshold.ValueChanged += NumericUpDown_ValueChanged;
      CountingDirectionA.IsCheckedChanged += RadioButton_IsCheckedChanged;
      CountingDirectionB.IsCheckedChanged += RadioButton_IsCheckedChanged;
      CountingDirectionBoth.IsCheckedChanged += RadioButton_IsCheckedChanged;
      WidthCalibration.ValueChanged += NumericUpDown_ValueChanged;
      WidthCalibrationOn.IsCheckedChanged += RadioButton_IsCheckedChanged;
      WidthCalibrationOff.IsCheckedChanged += RadioButton_IsCheckedChanged;
      CounterName.TextChanged += (s, e) => { RenderVCA(); };
      ShowAllZones.IsCheckedChanged += (s, e) => { RenderVCA(); };
      ButtonAddIncrement.Click += (s, e) => addIncrementMenu.Open(ButtonAddIncrement);
      ButtonAddDecrement.Click += (s, e) => addDecrementMenu.Open(ButtonAddDecrement);
      ButtonAddOccupancy.Click += (s, e) => addOccupancyMenu.Open(ButtonAddOccupancy);
      ButtonAddReset.Click += (s, e) => addResetMenu.Open(ButtonAddReset);
      Video.VideoSizeChanged += Video_VideoSizeChanged;
      DecrementVolume.PointerPressed += DecrementVolume_PointerPressed;
      IncrementVolume.PointerPressed += IncrementVolume_PointerPressed;
    }

    /// <summary>
    /// A press on either volume control changes the volume by one step.
    /// </summary>
    private void DecrementVolume_PointerPressed(object sender, PointerPressedEventArgs e)
    {
      AddVolume(-1);
    }

    private void IncrementVolume_PointerPressed(object sender, PointerPressedEventArgs e)
    {
      AddVolume(1);
    }

    /// <summary>
    /// The Tag set in SetupMenus carries the input ID; if it is not a boxed long, or the
    /// DataContext is not the view model, the click does nothing.
    /// </summary>
    private void IncrementItem_Click(object sender, RoutedEventArgs e)
    {
      if (sender is MenuItem mi)
      {
        if (mi.Tag is long inputID)
        {
          if (this.DataContext is EditVCARuleWindowViewModel vm)
            vm.AddIncrementInput(inputID);
        }
      }
    }
    private void DecrementItem_Click(object sender, RoutedEventArgs e)
    {
      if (sender is MenuItem mi)
      {
        if (mi.Tag is long inputID)
        {
          if (this.DataContext is EditVCARuleWindowViewModel vm)
            vm.AddDecrementInput(inputID);
        }
      }
    }

    private void OccupancyItem_Click(object sender, RoutedEventArgs e)
    {
      if (sender is MenuItem mi)
      {
        if (mi.Tag is long inputID)
        {
          if (this.DataContext is EditVCARuleWindowViewModel vm)
            vm.AddOccupancyInput(inputID);
        }
      }
    }

    private void ResetItem_Click(object sender, RoutedEventArgs e)
    {
      if (sender is MenuItem mi)
      {
        if (mi.Tag is long inputID)
        {
          if (this.DataContext is EditVCARuleWindowViewModel vm)
            vm.AddResetInput(inputID);
        }
      }
    }

    /// <summary>
    /// The amount is added straight to the view model's Volume, with no bound applied here.
    /// </summary>
    private void AddVolume(int amount)
    {
      if (this.DataContext is EditVCARuleWindowViewModel vm)
      {
        vm.Volume += amount;
      }
    }

    /// <summary>
    /// Vertices are in canvas pixels, unlike zonePoints, and segments hold references to these same
    /// Vertex objects.
    /// </summary>
    private readonly List<Vertex> vertices = new List<Vertex>();
    private readonly List<Segment> segments = new List<Segment>();
    private readonly List<Vertex> dragStartVertices = new List<Vertex>();

    private Vertex dragVertex;
    /// <summary>
    /// Nullable points let an absent start position be told apart from one at (0,0).
    /// </summary>
    private Point? dragVerticesStart;
    private Point? dragCounterStart;
    private Point? originalCounterPosition;
    private DirectionHandle dirHandle;
    private AcceptHandle acceptHandle;

    /// <summary>
    /// Vertex handles are 12 by 12 pixel circles, offset by this radius so their centre sits on the
    /// vertex.
    /// </summary>
    const int VERTEX_RADIUS = 6;
    private ImageBrush nonDetectBrush = new ImageBrush();
    /// <summary>
    /// Loaded once per window from an application asset and used as the source image for
    /// nonDetectBrush.
    /// </summary>
    private readonly Bitmap? baseNonDetectBrushBmp = new Bitmap(AssetLoader.Open(new Uri("avares://ZentaDex.Settings.UI/Assets/vca_nondetect.png")));
    private bool detectionMode = true;
    private ISolidColorBrush zoneBrush = Brushes.Red;
    private readonly ContextMenu addIncrementMenu = new ContextMenu();
    private readonly ContextMenu addDecrementMenu = new ContextMenu();
    private readonly ContextMenu addOccupancyMenu = new ContextMenu();
    private readonly ContextMenu addResetMenu = new ContextMenu();

    public bool VCAServerMode
    {
      set
      {
        this.vcaServerMode = value;
      }
    }

    #region ZonePoints

    private List<Point> zonePoints = new List<Point>();

    /// <summary>
    /// Null is ignored. A new list counts as changed only if its length or any point differs;
    /// otherwise nothing is raised or redrawn, so writing back identical points, as
    /// UpdateZonePoints can, causes no extra work. The new list reference itself is stored.
    /// </summary>
    public List<Point> ZonePoints
    {
      get => this.zonePoints;
      set
      {
        if(null != value)
        {
          bool haschanged = !(this.zonePoints.Count == value.Count);
          if (!haschanged)
          {
            for (int pointIndex = 0; pointIndex < value.Count; pointIndex++)
            {
              if (value[pointIndex] != this.zonePoints[pointIndex])
              {
                haschanged = true;
                break;
              }
            }
          }

          if (haschanged)
          {
            SetAndRaise(ZonePointsProperty, ref this.zonePoints, value);
            UpdateVertices();
            RenderVCA();
          }
        }
      }
    }
    #endregion

    /// <summary>
    /// Vertices are rebuilt because the closing segment between the last and first vertex depends
    /// on this mode.
    /// </summary>
    public bool PolygonMode
    {
      set
      {
        this.polygonMode = value;
        UpdateVertices();
        RenderVCA();
      }
    }

    /// <summary>
    /// The non-detect brush is refreshed only when switching to non-detection; detection mode uses
    /// zoneBrush.
    /// </summary>
    public bool DetectionMode
    {
      set
      {
        this.detectionMode = value;
        if (!value)
        {
          UpdateNonDetectBrush();
        }
        RenderVCA();
      }
    }

    public bool ZoneMaskMode
    { 
      set
      {
        this.zoneMaskMode = value;
        RenderVCA();
      }
    }

    public object AvailableInputItems
    { 
      set
      {
        SetupMenus(value);
      }
    }

    /// <summary>
    /// All four menus are cleared first, so repeated assignments never duplicate entries; a value
    /// of any other type leaves them empty. Each input gets its own MenuItem per menu, since an
    /// Avalonia control can have only one parent. Occupancy entries appear only for polygon inputs
    /// or in server mode, so VCAServerMode must be set before this runs to have any effect.
    /// </summary>
    private void SetupMenus(object availableInputItems)
    {
      this.addIncrementMenu.Items.Clear();
      this.addDecrementMenu.Items.Clear();
      this.addOccupancyMenu.Items.Clear();
      this.addResetMenu.Items.Clear();
      if(availableInputItems is IEnumerable<EditVCARuleWindowViewModel.InputItem> items)
      {
        foreach(var item in items)
        {
          var incmi = new MenuItem()
          {
            Header = item.Name,
            Tag = item.ID
          };
          incmi.Click += IncrementItem_Click;
          this.addIncrementMenu.Items.Add(incmi);

          var decmi = new MenuItem()
          {
            Header = item.Name,
            Tag = item.ID
          };
          decmi.Click += DecrementItem_Click;
          this.addDecrementMenu.Items.Add(decmi);

          if(item.IsPolygon || this.vcaServerMode)
          {
            var omi = new MenuItem()
            {
              Header = item.Name,
              Tag = item.ID
            };
            omi.Click += OccupancyItem_Click;
            this.addOccupancyMenu.Items.Add(omi);
          }

          var remi = new MenuItem()
          {
            Header = item.Name,
            Tag = item.ID
          };
          remi.Click += ResetItem_Click;
          this.addResetMenu.Items.Add(remi);
        }
      }
    }

    public bool DirectionAvailable
    {
      set
      {
        this.directionAvailable = value;
        RenderVCA();
      }
    }

    public bool CountingLineAvailable
    {
      set
      {
        this.countingLineAvailable = value;
        RenderVCA();
      }
    }

    private bool polygonMode = false;

    private bool directionAvailable = false;

    private bool countingLineAvailable = false;

    #region CounterX

    /// <summary>
    /// Counter position is a canvas fraction; 0.5 starts it at the centre.
    /// </summary>
    private double counterX = 0.5;

    public double CounterX
    {
      get => this.counterX;
      set
      {
        if (this.counterX != value)
        {
          SetAndRaise(CounterXProperty, ref this.counterX, value);
        }
      }
    }

    #endregion

    #region CounterY

    private double counterY = 0.5;

    public double CounterY
    {
      get => this.counterY;
      set
      {
        if (this.counterY != value)
        {
          SetAndRaise(CounterYProperty, ref this.counterY, value);
        }
      }
    }

    #endregion

    private bool counterMode = false;
    public bool CounterMode
    {
      set
      {
        this.counterMode = value;
        RenderVCA();
      }
    }

    private IEnumerable<VCAZone>? otherZones;
    public IEnumerable<VCAZone>? OtherZones
    {
      set
      {
        this.otherZones = value;
        // The other-zones canvas is reset together with the zones so a drawing of the previous set
        // is not kept.
        this.otherZonesCanvas = null;
        RenderVCA();
      }
    }

    private VCAZone? selectedOtherZone;
    public VCAZone? SelectedOtherZone
    {
      set
      {
        this.selectedOtherZone = value;
        this.otherZonesCanvas = null;
        RenderVCA();
      }
    }

    private Canvas? otherZonesCanvas = null;

    private bool zoneMaskMode = false;

    private bool vcaServerMode = false;

    /// <summary>
    /// The tab control's minimum height is fixed at its laid-out height on opening, so tabs with
    /// less content cannot make it shorter; the first frame is then drawn.
    /// </summary>
    protected override void OnOpened(EventArgs e)
    {
      base.OnOpened(e);

      this.MainTabControl.MinHeight = this.MainTabControl.Bounds.Height;
      RenderVCA();
    }

    /// <summary>
    /// Nothing is done until the canvas has a size. Each fraction is scaled by the canvas size,
    /// e.g. (0.25, 0.5) on a 640 by 360 canvas gives vertex (160, 180).
    /// </summary>
    private void UpdateVertices()
    {
      if (this.VCACanvas == null || this.VCACanvas.Width == 0 || this.VCACanvas.Height == 0)
        return;

      this.vertices.Clear();
      foreach (var point in zonePoints)
      {
        this.vertices.Add(new Vertex { Point = new Point(point.X * this.VCACanvas.Width, point.Y * this.VCACanvas.Height) });
      }

      UpdateSegments();
    }

    /// <summary>
    /// Inverse of UpdateVertices: pixel (160, 180) on 640 by 360 returns to (0.25, 0.5). Assigning
    /// through ZonePoints runs the change check, and on a change the setter rebuilds the vertices
    /// and redraws.
    /// </summary>
    private void UpdateZonePoints()
    {
      if (this.VCACanvas == null || this.VCACanvas.Width == 0 || this.VCACanvas.Height == 0)
        return;

      var points = new List<Point>();
      foreach (var vert in this.vertices)
      {
        points.Add(new Point(vert.Point.X / this.VCACanvas.Width, vert.Point.Y / this.VCACanvas.Height));
      }

      this.ZonePoints = points;
    }

    /// <summary>
    /// With n vertices this gives n-1 segments, plus one closing segment in polygon mode; e.g. 4
    /// vertices in polygon mode give 4 segments. Fewer than two vertices give none.
    /// </summary>
    private void UpdateSegments()
    {
      this.segments.Clear();
      if (this.vertices.Count > 1)
      {
        for (int i = 1; i < this.vertices.Count; i++)
        {
          this.segments.Add(new Segment { V1 = this.vertices[i - 1], V2 = this.vertices[i] });
        }

        if (this.polygonMode)
        {
          this.segments.Add(new Segment() { V1 = this.vertices.Last(), V2 = this.vertices.First() });
        }
      }
    }

    /// <summary>
    /// The midpoint goes right after V1. For the closing segment (last, first), IndexOf(last)+1
    /// equals the count, so the new vertex is appended and lands between last and first.
    /// </summary>
    private void Bisect(Segment s)
    {
      this.vertices.Insert(this.vertices.IndexOf(s.V1) + 1, new Vertex { Point = s.MidPoint });
      UpdateZonePoints();
      UpdateSegments();
      RenderVCA();
    }

    /// <summary>
    /// The vertex is removed and the remaining ones are written back as fractions, so ZonePoints
    /// follows the edit.
    /// </summary>
    private void KillVertex(Vertex v)
    {
      this.vertices.Remove(v);
      UpdateZonePoints();
      UpdateSegments();
      RenderVCA();
    }

    /// <summary>
    /// Shapes added later are drawn on top, so vertices and their handles come last and stay
    /// clickable above fills and lines. Counter mode skips the zone entirely. Vertices are built
    /// lazily here when ZonePoints was set before the canvas had a size.
    /// </summary>
    private void RenderVCA()
    {
      if (this.VCACanvas == null || this.VCACanvas.Width == 0 || this.VCACanvas.Height == 0)
        return;

      this.VCACanvas.Children.Clear();

      if(this.counterMode)
      {
        DrawCounter();
        return;
      }

      if (this.vertices.Count == 0)
        UpdateVertices();

      DrawOtherZones();
      DrawPolygon();
      DrawSegments();
      DrawCountingLines();
      DrawWidthCalibration();
      DrawDirection();
      DrawVertices();
      DrawBisectors();
      DrawVertexKillers();
    }

    /// <summary>
    /// The 100 by 30 box sits 10 pixels below the counter point, and the arrow is drawn at the
    /// point itself, 5 pixels to the right.
    /// </summary>
    private void DrawCounter()
    {
      var left = this.counterX * this.VCACanvas.Width;
      var top = this.counterY * this.VCACanvas.Height;
      var draggableBox = new Panel { Width = 100, Height = 30 };
      draggableBox.Children.Add(new Rectangle() 
      {
        Fill = Brushes.MediumPurple,
        Stroke = Brushes.White,
        StrokeThickness = 1,
        Opacity = 0.5,
        Width = 100,
        Height = 30
      });
      draggableBox.Children.Add(new TextBlock
      {
        Text = this.CounterName.Text,
        Foreground = Brushes.White,
        TextWrapping = TextWrapping.NoWrap,
        TextTrimming = TextTrimming.CharacterEllipsis,
        FontSize = 15,
      });
      draggableBox.PointerPressed += Shape_PointerPressed;
      this.VCACanvas.Children.Add(draggableBox);
      draggableBox.SetValue(Canvas.LeftProperty, left);
      draggableBox.SetValue(Canvas.TopProperty, top + 10);

      DrawArrow(new Point(left + 5, top), 0, -Math.PI * 0.5, 10, 10, 1);
    }

    /// <summary>
    /// A filled shape is drawn only in polygon mode; line mode shows just segments. The fill is the
    /// zone colour when detecting, otherwise the non-detect image brush, at half opacity.
    /// </summary>
    private void DrawPolygon()
    {
      if (!this.polygonMode)
        return;

      if (this.vertices.Count == 0)
        return;

      var poly = new Polygon
      {
        Fill = this.detectionMode ? this.zoneBrush : this.nonDetectBrush,
        Opacity = 0.5
      };
      poly.PointerPressed += Shape_PointerPressed;
      foreach (var vertex in this.vertices)
      {
        poly.Points.Add(vertex.Point);
      }
      this.VCACanvas.Children.Add(poly);
    }

    /// <summary>
    /// Segments with a NaN endpoint are skipped. Mask mode draws yellow lines; non-detection mode
    /// draws them dashed.
    /// </summary>
    private void DrawSegments()
    {
      foreach (var segment in this.segments)
      {
        if (NoNaN(segment.V1.Point) && NoNaN(segment.V2.Point))
        {
          var line = new Line
          {
            Stroke = this.zoneMaskMode ? Brushes.Yellow : zoneBrush,
            StrokeThickness = 3,
            Opacity = 1d,
            StartPoint = segment.V1.Point,
            EndPoint = segment.V2.Point
          };

          if (!this.detectionMode)
          {
            line.StrokeDashArray = new Avalonia.Collections.AvaloniaList<double>()
            {
              2d
            };
            line.StrokeDashOffset = 3d;
          }

          line.PointerPressed += Shape_PointerPressed;
          this.VCACanvas.Children.Add(line);
        }
      }
    }

    /// <summary>
    /// The Tag carries the Vertex so the shared press handler can tell which vertex was grabbed;
    /// Left and Top are shifted by the radius to centre the circle on the point.
    /// </summary>
    private void DrawVertices()
    {
      foreach (var vertex in this.vertices)
      {
        var vertDisp = new Ellipse
        {
          Stroke = this.zoneBrush,
          Fill = Brushes.White,
          StrokeThickness = 2,
          Opacity = 1d,
          Width = VERTEX_RADIUS * 2,
          Height = VERTEX_RADIUS * 2,
          Cursor = new Cursor(StandardCursorType.SizeAll),
          Tag = vertex
        };
        vertDisp.PointerPressed += Shape_PointerPressed;
        this.VCACanvas.Children.Add(vertDisp);
        vertDisp.SetValue(Canvas.LeftProperty, vertex.Point.X - VERTEX_RADIUS);
        vertDisp.SetValue(Canvas.TopProperty, vertex.Point.Y - VERTEX_RADIUS);
      }
    }
  }
}
