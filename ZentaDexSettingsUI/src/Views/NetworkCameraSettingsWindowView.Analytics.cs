/*
 * Builds and wires the analytics controls of the network camera settings window: one add menu of
 * on-camera rule types, one of server rule types and one of Axis scenario types. Each menu item
 * carries its type in Tag, and shared click handlers read it back and pass it to an add call on
 * the view model. Double-tap and the Delete key on the rule, counter, zone and scenario lists call
 * the matching edit and delete methods. The view model is looked up from DataContext at event
 * time, so any handler does nothing if DataContext is not a NetworkCameraSettingsWindowViewModel.
 * Server rule items are shown or hidden just before that menu opens.
 */
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Threading;
using Vigil.Avalonia.Controls;
using ZentaDex.Settings.UI.Utils;
using ZentaDex.Settings.UI.ViewModels;

namespace ZentaDex.Settings.UI.Views
{
   public partial class NetworkCameraSettingsWindowView : VigilWindow
   {
      /// <summary>
      /// Fills vcaAddMenu and attaches handlers; nothing here clears the menu, so a second call
      /// would add every item and handler again.
      /// </summary>
      private void InitVCAUI()
      {
         this.ButtonAddVCARule.Click += (s, e) => this.vcaAddMenu.Open(this.ButtonAddVCARule);
         // The ?. call makes each list handler a no-op while DataContext is null or of another
         // type.
         this.VCARules.DoubleTapped += (s, e) => (this.DataContext as NetworkCameraSettingsWindowViewModel)?.EditSelectedVCARule();
         // Only the Delete key deletes the selection; every other key is ignored by this handler.
         this.VCARules.KeyDown += (s, e) => { if (e.Key == Key.Delete) { (this.DataContext as NetworkCameraSettingsWindowViewModel)?.DeleteSelectedVCARule(); } };
         this.VCACounters.DoubleTapped += (s, e) => (this.DataContext as NetworkCameraSettingsWindowViewModel)?.EditSelectedVCACounter();
         this.VCACounters.KeyDown += (s, e) => { if (e.Key == Key.Delete) { (this.DataContext as NetworkCameraSettingsWindowViewModel)?.DeleteSelectedVCACounter(); } };

         // Presence is offered twice with the same rule type; only the Polygon flag differs, true
         // here and left at its default for Presence Line below.
         this.vcaAddMenu.Items.Add(new MenuItem()
         {
            Header = "Presence Polygon",
            Tag = new VCARuleTypeInfo { RuleType = "vca.observable.Presence", Polygon = true }
         });

         this.vcaAddMenu.Items.Add(new MenuItem()
         {
            Header = "Presence Line",
            Tag = new VCARuleTypeInfo { RuleType = "vca.observable.Presence" }
         });

         this.vcaAddMenu.Items.Add(new MenuItem()
         {
            Header = "Enter",
            Tag = new VCARuleTypeInfo { RuleType = "vca.observable.Enter", Polygon = true }
         });

         this.vcaAddMenu.Items.Add(new MenuItem()
         {
            Header = "Exit",
            Tag = new VCARuleTypeInfo { RuleType = "vca.observable.Exit", Polygon = true }
         });

         this.vcaAddMenu.Items.Add(new MenuItem()
         {
            Header = "Appear",
            Tag = new VCARuleTypeInfo { RuleType = "vca.observable.Appear", Polygon = true }
         });

         this.vcaAddMenu.Items.Add(new MenuItem()
         {
            Header = "Disappear",
            Tag = new VCARuleTypeInfo { RuleType = "vca.observable.Disappear", Polygon = true }
         });

         this.vcaAddMenu.Items.Add(new MenuItem()
         {
            Header = "Stopped",
            Tag = new VCARuleTypeInfo { RuleType = "vca.observable.Stopped", Polygon = true }
         });

         this.vcaAddMenu.Items.Add(new MenuItem()
         {
            Header = "Dwell",
            Tag = new VCARuleTypeInfo { RuleType = "vca.observable.Dwell", Polygon = true }
         });

         // Items that do not set Polygon, such as Direction, Tailgating and Counting Line, keep
         // the property's default value.
         this.vcaAddMenu.Items.Add(new MenuItem()
         {
            Header = "Direction",
            Tag = new VCARuleTypeInfo { RuleType = "vca.observable.Direction" }
         });

         this.vcaAddMenu.Items.Add(new MenuItem()
         {
            Header = "Directional Crossing",
            Tag = new VCARuleTypeInfo { RuleType = "vca.observable.DirectionalCrossing", Polygon = true }
         });

         this.vcaAddMenu.Items.Add(new MenuItem()
         {
            Header = "Tailgating",
            Tag = new VCARuleTypeInfo { RuleType = "vca.observable.Tailgating" }
         });

         this.vcaAddMenu.Items.Add(new MenuItem()
         {
            Header = "Counting Line",
            Tag = new VCARuleTypeInfo { RuleType = "vca.observable.Line_Counter" }
         });

         // A Separator is not a MenuItem, so the loop below skips it and it gets no click handler.
         this.vcaAddMenu.Items.Add(new Separator());

         // No RuleType is set here, so AddVCARule receives whatever default RuleType holds,
         // together with Polygon true.
         this.vcaAddMenu.Items.Add(new MenuItem()
         {
            Header = "Non-detect Zone",
            Tag = new VCARuleTypeInfo { Polygon = true }
         });

         // Handlers are attached after all items are added, so one pass covers every MenuItem in
         // the menu.
         foreach (var item in this.vcaAddMenu.Items)
         {
            if (item is MenuItem menuItem)
            {
               menuItem.Click += AddMenuItem_Click;
            }
         }

      }

      /// <summary>
      /// Reads the VCARuleTypeInfo from the clicked item's Tag; if the Tag or DataContext has
      /// another type, the click does nothing.
      /// </summary>
      private void AddMenuItem_Click(object? sender, RoutedEventArgs e)
      {
         if (sender is MenuItem menuItem)
         {
            if (menuItem.Tag is VCARuleTypeInfo info && this.DataContext is NetworkCameraSettingsWindowViewModel context)
            {
               // InvokeAsync queues the add on the UI thread, so it runs after the current click
               // handling returns rather than inside it.
               Dispatcher.UIThread.InvokeAsync(() => { context.AddVCARule(info.RuleType, info.Polygon); });
            }
         }
      }

      /// <summary>
      /// Unlike InitVCAUI, this menu's items are built from a list of rule type strings and their
      /// visibility is refreshed on every open.
      /// </summary>
      private void InitVCAServerUI()
      {
         // Visibility is refreshed before Open so the menu reflects the view model's current state
         // each time it is shown.
         this.ButtonAddVCAServerRule.Click += (s, e) => { UpdateVCAServerAddRuleMenu(); this.vcaServerAddRuleMenu.Open(this.ButtonAddVCAServerRule); };
         this.VCAServerZones.DoubleTapped += (s, e) => (this.DataContext as NetworkCameraSettingsWindowViewModel)?.EditSelectedVCAServerZone();
         this.VCAServerZones.KeyDown += (s, e) => { if (e.Key == Key.Delete) { (this.DataContext as NetworkCameraSettingsWindowViewModel)?.DeleteSelectedVCAServerZone(); } };
         this.VCAServerRules.DoubleTapped += (s, e) => (this.DataContext as NetworkCameraSettingsWindowViewModel)?.EditSelectedVCAServerRule();
         this.VCAServerRules.KeyDown += (s, e) => { if (e.Key == Key.Delete) { (this.DataContext as NetworkCameraSettingsWindowViewModel)?.DeleteSelectedVCAServerRule(); } };

         // Each string becomes one menu item in array order; the header comes from VCAUtil and the
         // Tag keeps the raw rule type string.
         foreach (string rule in new string[]
         {               
            "vca.observable.Abandoned",
            "vca.observable.Removed",
            "vca.observable.And",
            "vca.observable.Appear",
            "vca.observable.Continuously",
            "vca.observable.Dwell",
            "vca.observable.Absence",
            "vca.observable.Counter",
            "vca.observable.Direction",
            "vca.observable.DirectionalCrossing",
            "vca.observable.Disappear",
            "vca.observable.Enter",
            "vca.observable.Exit",
            "vca.observable.SourceFilter",
            "vca.observable.ObjectFilter",
            "vca.observable.AccessoryFilter",
            "vca.observable.StationaryFilter",
            "vca.observable.ColourFilter",
            "vca.observable.ZoneColour",
            "vca.observable.Not",
            "vca.observable.Or",
            "vca.observable.Speed",
            "vca.observable.Presence",
            "vca.observable.Previous",
            "vca.observable.Stopped",
            "vca.observable.Tailgating",
            "vca.observable.HandsUp",
            "vca.observable.Repeatedly",
            "vca.observable.Retrigger",
            "vca.observable.Fall",
            "vca.observable.Unattended",
            "vca.observable.AggressiveBehaviour",
            "vca.observable.Occupancy"
         })
         {
            this.vcaServerAddRuleMenu.Items.Add(new MenuItem()
            {
               Header = VCAUtil.CoreGetRuleTypeFriendlyName(rule),
               Tag = new VCARuleTypeInfo { RuleType = rule }
            });
         }

         // Every item in this menu is a MenuItem, so each gets the server rule click handler.
         foreach (var item in this.vcaServerAddRuleMenu.Items)
         {
            if (item is MenuItem menuItem)
            {
               menuItem.Click += AddVCAServerRuleMenuItem_Click;
            }
         }
      }

      /// <summary>
      /// Sets each item's IsVisible from CanAddVCAServerRule; for example, if it returns false for
      /// "vca.observable.Fall", the Fall item is hidden until a later open where it returns true.
      /// Without a matching DataContext, visibility stays as it was.
      /// </summary>
      private void UpdateVCAServerAddRuleMenu()
      {
         if (this.DataContext is NetworkCameraSettingsWindowViewModel context)
         {
            foreach (var item in this.vcaServerAddRuleMenu.Items)
            {
               if (item is MenuItem menuItem)
               {
                  if (menuItem.Tag is VCARuleTypeInfo info)
                  {
                     menuItem.IsVisible = context.CanAddVCAServerRule(info.RuleType);
                  }
               }
            }
         }
      }



      /// <summary>
      /// Same pattern as AddMenuItem_Click, but only the rule type string is passed, with no
      /// polygon flag.
      /// </summary>
      private void AddVCAServerRuleMenuItem_Click(object? sender, RoutedEventArgs e)
      {
         if (sender is MenuItem menuItem)
         {
            if (menuItem.Tag is VCARuleTypeInfo info && this.DataContext is NetworkCameraSettingsWindowViewModel context)
            {
               Dispatcher.UIThread.InvokeAsync(() => { context.AddVCAServerRule(info.RuleType); });
            }
         }
      }

      /// <summary>
      /// Builds the Axis scenario menu with one item per enum value; that menu's items are not
      /// filtered before opening.
      /// </summary>
      private void InitAxisUI()
      {
         this.AxisScenarios.DoubleTapped += (s, e) => (this.DataContext as NetworkCameraSettingsWindowViewModel)?.EditSelectedAxisScenario();
         this.AxisScenarios.KeyDown += (s, e) => { if (e.Key == Key.Delete) { (this.DataContext as NetworkCameraSettingsWindowViewModel)?.DeleteSelectedAxisScenario(); } };
         this.ButtonAddAxisScenario.Click += (s, e) => this.axisServerScenarioMenu.Open(this.ButtonAddAxisScenario);

         // Each integer value from ObjectInArea up to but not including Unknown gets an item, so
         // Unknown itself is never offered.
         for (AxisScenarioType i = AxisScenarioType.ObjectInArea; i < AxisScenarioType.Unknown; i++)
         {
            MenuItem m = new MenuItem()
            {
               Header = AxisUtil.GetScenarioTypeName(i),
               Tag = i
            };
            // The handler is attached as each item is created, so no second pass over the menu is
            // needed.
            m.Click += AddAxisScenarioMenuItem_Click;
            this.axisServerScenarioMenu.Items.Add(m);
         }

      }

      private void AddAxisScenarioMenuItem_Click(object? sender, RoutedEventArgs e)
      {
         if (sender is MenuItem menuItem)
         {
            // The Tag holds the boxed enum value, and the type pattern unboxes it back to
            // AxisScenarioType.
            if (menuItem.Tag is AxisScenarioType type && this.DataContext is NetworkCameraSettingsWindowViewModel context)
            {
               // As with the rule menus, the add is queued on the UI thread rather than run inside
               // the click.
               Dispatcher.UIThread.InvokeAsync(() => { context.AddAxisScenario(type); });
            }
         }
      }
   }
}
