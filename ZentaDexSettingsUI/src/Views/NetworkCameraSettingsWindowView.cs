using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.XamlIl.Runtime;
using Avalonia.Media.Imaging;
using Avalonia.Platform;
using System;
using ZentaDex.Settings.UI.Views.Converters;

namespace ZentaDex.Settings.UI.Views
{
    public partial class NetworkCameraSettingsWindowView : global::Vigil.Avalonia.Controls.VigilWindow
    {
        private const string ColourConverterKey = "vcaColorRGBToSolidColorBrushConverter";
        private const string ResetImageUri = "avares://ZentaDex.Settings.UI/Assets/reset.png";

#if DECOMPILED_REMNANT
        /// <summary>
        /// Runs the cached populate delegate agd when it is set; otherwise builds the view through
        /// agr with a fresh root service provider, so exactly one path populates the view.
        /// </summary>
        private static void InitializeComponent(NetworkCameraSettingsWindowView view)
        {
            if (agd != null)
            {
                agd(view);
                return;
            }
            agr(XamlIlRuntimeHelpers.CreateRootServiceProviderV3(null), view);
        }
#endif

        private class VCARuleTypeInfo
        {
            public string RuleType { get; set; } = "";
            public bool Polygon { get; set; }
        }

        private static BytesToBitmapConverter CreateBytesToBitmapConverter()
        {
            return new BytesToBitmapConverter();
        }

        private static VCAColourRGBToSolidColorBrushConverter CreateColourConverter()
        {
            return new VCAColourRGBToSolidColorBrushConverter();
        }

        private Control BuildRuleNameCell()
        {
            var text = new TextBlock();
            text.Bind(TextBlock.TextProperty, new Binding("DisplayName"));
            return text;
        }

        private Control BuildRuleActionCell()
        {
            var text = new TextBlock();
            text.Bind(TextBlock.TextProperty, new Binding("Action"));
            text.HorizontalAlignment = HorizontalAlignment.Center;
            return text;
        }

        private Control BuildRuleColorCell()
        {
            return BuildColourBadge("RuleColor");
        }

        private Control BuildCounterValueCell()
        {
            var text = new TextBlock();
            text.Bind(TextBlock.TextProperty, new Binding("CounterValue"));
            text.HorizontalAlignment = HorizontalAlignment.Center;
            return text;
        }

        private Control BuildCounterActionCell()
        {
            var text = new TextBlock();
            text.Bind(TextBlock.TextProperty, new Binding("Action"));
            text.HorizontalAlignment = HorizontalAlignment.Center;
            return text;
        }

        /// <summary>
        /// Each call decodes a new Bitmap from the reset.png asset, so every counter row holds its
        /// own copy; AssetLoader.Open throws if the avares URI does not resolve.
        /// </summary>
        private Control BuildCounterResetCell()
        {
            var button = new Button();
            button.Classes.Add("image");
            // The command comes from the row's OnReset property, so the button only acts on the
            // counter it is shown with.
            button.Bind(Button.CommandProperty, new Binding("OnReset"));
            button.HorizontalAlignment = HorizontalAlignment.Center;
            button.Content = new Image
            {
                Source = new Bitmap(AssetLoader.Open(new Uri(ResetImageUri)))
            };
            return button;
        }

        private Control BuildCounterColorCell()
        {
            return BuildColourBadge("Color");
        }

        /// <summary>
        /// Background is bound through the converter found under ColourConverterKey; FindResource
        /// searches this window's resources and ancestors, and the as-cast leaves the binding
        /// without a converter when nothing with that key is an IValueConverter.
        /// </summary>
        private Control BuildColourBadge(string colourPath)
        {
            var badge = new Border();
            var binding = new Binding(colourPath)
            {
                Converter = this.FindResource(ColourConverterKey) as IValueConverter
            };
            badge.Bind(Border.BackgroundProperty, binding);
            badge.Width = 50;
            badge.Height = 18;
            // A radius of 10 on an 18-high badge exceeds half its height, so the ends render fully
            // rounded as a pill.
            badge.CornerRadius = new CornerRadius(10, 10, 10, 10);
            return badge;
        }
    }
}
