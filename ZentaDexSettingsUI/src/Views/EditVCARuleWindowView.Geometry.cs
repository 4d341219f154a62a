/*
 * Defines point-based types for an editable shape: vertices, segments joining two vertices, and
 * standalone points for handles. It also holds shared static converters and a list-item template.
 * For each item, the template builds a bordered row showing the item's Name and a remove button
 * whose command and parameter bind to that item's OnRemove and ID.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Media.Imaging;
using Avalonia.Media.Immutable;
using Avalonia.Platform;
using System;
using Vigil.Avalonia.Controls;
using ZentaDex.Settings.UI.Views.Converters;

namespace ZentaDex.Settings.UI.Views;

public partial class EditVCARuleWindowView : VigilWindow
{
    // ------------------------------------------------------------------
    // Схема
    // ------------------------------------------------------------------
    class Vertex
    { public Point Point { get; set; } }

    class Segment
    {
        /// <summary>
        /// Both ends start as new vertices at the default point, so a new segment never has a null
        /// end.
        /// </summary>
        public Vertex V1 { get; set; } = new Vertex();
        public Vertex V2 { get; set; } = new Vertex();

        /// <summary>
        /// Averages the two endpoints; ends (0,0) and (4,2) give (2,1).
        /// </summary>
        public Point MidPoint => (V1.Point + V2.Point) / 2.0;

        /// <summary>
        /// Straight-line distance; ends (0,0) and (3,4) give 5.
        /// </summary>
        public double Length => Point.Distance(V1.Point, V2.Point);
    }

    class VertexKiller
    { public Vertex Vertex { get; set; } = new Vertex(); }

    class DirectionHandle
    { public Point Point { get; set; } }

    class AcceptHandle
    { public Point Point { get; set; } }

    // ------------------------------------------------------------------

    static readonly VCAColourRGBToColorConverter colourConverter = new VCAColourRGBToColorConverter();
    static readonly VCAPointListToNormalizedPointListConverter pointListConverter = new VCAPointListToNormalizedPointListConverter();

    /// <summary>
    /// Ignores the item and scope, so each item gets a new control whose bindings resolve against
    /// its data context.
    /// </summary>
    static readonly FuncDataTemplate<object> removableItemTemplate =
        new FuncDataTemplate<object>((item, scope) => CreateRemovableItem());

    static Control CreateRemovableItem()
    {
        var name = new TextBlock();
        name.Bind(TextBlock.TextProperty, new Binding("Name"));

        var remove = new Button
        {
            Margin = new Thickness(0),
            Content = new Image
            {
                Source = new Bitmap(AssetLoader.Open(new Uri("avares://ZentaDex.Settings.UI/Assets/remove.png"))),
                Margin = new Thickness(0)
            }
        };
        remove.Classes.Add("image");
        remove.Bind(Button.CommandProperty, new Binding("OnRemove"));
        // A click passes the item's ID to that item's own OnRemove command.
        remove.Bind(Button.CommandParameterProperty, new Binding("ID"));

        return new Border
        {
            BorderBrush = new ImmutableSolidColorBrush(0xFFA9A9A9),
            BorderThickness = new Thickness(1),
            CornerRadius = new CornerRadius(3),
            Child = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                Children = { name, remove }
            }
        };
    }
}
