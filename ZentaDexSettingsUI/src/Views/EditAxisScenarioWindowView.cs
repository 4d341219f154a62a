/*
 * Shows an axis scenario's trigger areas and exclude-area filters as draggable shapes on a canvas
 * laid over a live video. Setting Scenario, or a change in video size, clears and rebuilds every
 * shape from the scenario's vertex lists and selects the first one. A press on a shape selects it
 * and records the press point. Canvas pointer moves then translate the selected shape until the
 * pointer is released. The selected shape's filter index goes out through SelectedFilterIndex.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using System;
using System.Collections.Generic;
using System.Linq;
using ZentaDex.Settings.Support;
using ZentaDex.Settings.UI.Controls;

namespace ZentaDex.Settings.UI.Views;

public partial class EditAxisScenarioWindowView : Vigil.Avalonia.Controls.VigilWindow
{
    /// <summary>
    /// The getter passed here always returns null, so the property can be set from a one-way
    /// binding but not read back.
    /// </summary>
    public static readonly DirectProperty<EditAxisScenarioWindowView, AxisScenario> ScenarioProperty =
        AvaloniaProperty.RegisterDirect<EditAxisScenarioWindowView, AxisScenario>(
            nameof(Scenario),
            x => null,
            (x, v) => x.Scenario = v,
            null,
            BindingMode.OneWay);

    /// <summary>
    /// One-way-to-source: the view pushes its selection out to the binding and never takes a value
    /// in.
    /// </summary>
    public static readonly DirectProperty<EditAxisScenarioWindowView, int> SelectedFilterIndexProperty =
        AvaloniaProperty.RegisterDirect<EditAxisScenarioWindowView, int>(
            nameof(SelectedFilterIndex),
            x => x.SelectedFilterIndex,
            null,
            0,
            BindingMode.OneWayToSource);

    public AxisScenario Scenario
    {
        set
        {
            // The field must be set before the rebuild, which reads it.
            scenario = value;
            LoadSceneObjects();
        }
    }

    public int SelectedFilterIndex
    {
        get { return selectedFilterIndex; }
        set { SetAndRaise(SelectedFilterIndexProperty, ref selectedFilterIndex, value); }
    }

    const int VERTEX_RADIUS = 6;
    readonly IBrush includeBrush = Brushes.Yellow;
    readonly IBrush excludeBrush = Brushes.Red;
    readonly List<SceneObject> sceneObjects = new List<SceneObject>();
    SceneObject selectedSceneObject = null;
    /// <summary>
    /// Holds -1 whenever no shape is selected or the selected shape gives no filter index.
    /// </summary>
    int selectedFilterIndex = -1;
    /// <summary>
    /// Canvas position of the last press on a shape, or null when no drag is under way.
    /// </summary>
    Point? pressedPoint = null;
    AxisScenario scenario = null;

    public EditAxisScenarioWindowView()
    {
        InitializeComponent();
        // Moves and releases are handled on the canvas rather than on each shape, so a drag keeps
        // going when the pointer leaves the shape.
        SceneCanvas.PointerMoved += SceneCanvas_PointerMoved;
        SceneCanvas.PointerReleased += SceneCanvas_PointerReleased;
        Video.VideoSizeChanged += Video_VideoSizeChanged;
    }

    void LoadSceneObjects()
    {
        sceneObjects.Clear();
        SceneCanvas.Children.Clear();
        if (scenario != null)
        {
            foreach (AxisScenarioTrigger trigger in scenario.triggers)
            {
                if (trigger.vertices != null)
                {
                    // Alarm direction wins over counting direction, and "leftToRight" is used when
                    // both are null.
                    string direction = trigger.alarmDirection ?? trigger.countingDirection ?? "leftToRight";
                    SceneObject sceneObject = new SceneObject(SceneCanvas, trigger.type == "includeArea", trigger.vertices, direction == "leftToRight", includeBrush);
                    sceneObject.Pressed += SceneObject_Pressed;
                    sceneObjects.Add(sceneObject);
                }
            }
            if (scenario.filters != null)
            {
                foreach (AxisScenarioFilter filter in scenario.filters)
                {
                    if (filter.type == "excludeArea" && filter.vertices != null)
                    {
                        SceneObject sceneObject = new SceneObject(SceneCanvas, true, filter.vertices, false, excludeBrush)
                        {
                            FilterIndex = scenario.filters.IndexOf(filter)
                        };
                        sceneObject.Pressed += SceneObject_Pressed;
                        sceneObjects.Add(sceneObject);
                    }
                }
            }
        }
        // With no shapes this passes null, which clears the selection and sets the index to -1.
        SelectSceneObject(sceneObjects.FirstOrDefault());
    }

    void SelectSceneObject(SceneObject obj)
    {
        // Only the selected shape shows its vertices; the previous one is hidden first.
        selectedSceneObject?.HideVertices();
        selectedSceneObject = obj;
        selectedSceneObject?.ShowVertices();
        SelectedFilterIndex = selectedSceneObject?.FilterIndex ?? -1;
    }

    void SceneObject_Pressed(SceneObject sender, PointerPressedEventArgs e)
    {
        SelectSceneObject(sender);
        pressedPoint = e.GetCurrentPoint(SceneCanvas).Position;
    }

    void SceneCanvas_PointerReleased(object sender, PointerReleasedEventArgs e)
    {
        pressedPoint = null;
        foreach (SceneObject sceneObject in sceneObjects)
        {
            sceneObject.Release();
        }
    }

    void SceneCanvas_PointerMoved(object sender, PointerEventArgs e)
    {
        if (selectedSceneObject == null || !pressedPoint.HasValue)
            return;
        // The offset is measured from the press point each time: pressed at (100,50) with the
        // pointer now at (110,45), the shape gets (10,-5).
        selectedSceneObject.Translate(e.GetCurrentPoint(SceneCanvas).Position - pressedPoint.Value);
    }

    void Video_VideoSizeChanged(object sender, Controls.LiveVideo.VideoSizeChangedEventArgs e)
    {
        SceneCanvas.Width = e.Width;
        SceneCanvas.Height = e.Height;
        // Centres the canvas vertically, for example (400 - 300) / 2 = 50; a negative result
        // becomes 0.
        double vDiff = Math.Max(0, (Video.Height - Video.Container.Height) / 2);
        // The side margin is at least 10: a width of 500 in a 400 container gives 10 + 50 = 60,
        // while 300 in 400 gives -40, which is raised to 10.
        double hDiff = Math.Max(10, 10 + (Video.Width - Video.Container.Width) / 2);
        SceneCanvas.Margin = new Thickness(hDiff, vDiff, hDiff, 0);
        // The shapes are rebuilt after the canvas takes its new size.
        LoadSceneObjects();
    }
}
