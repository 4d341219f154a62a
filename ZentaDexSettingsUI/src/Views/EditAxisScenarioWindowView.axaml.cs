/*
 * Builds the axis-scenario editing dialog in code: InitializeComponent sets the window's fixed
 * width and placement, binds window properties to the DataContext, and stacks a scene editor
 * group, a scenario-properties group and an OK/Cancel row. Each section comes from a static
 * factory method, and almost every value, visibility flag and command is a Binding by path
 * resolved against the DataContext, so these string paths must match the view model's member names
 * exactly; a path starting with "!" binds the negated boolean. Visible text goes through SetText,
 * which localizes by resource ID with an English fallback. The factories that create named
 * controls register them in one shared NameScope, which InitializeComponent attaches and completes
 * before looking up the SceneCanvas and Video fields.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Media.Immutable;
using Avalonia.Platform;
using Vigil.Avalonia.Controls;
using Vigil.Avalonia.Views;
using ZentaDex.Settings.UI.Controls;

namespace ZentaDex.Settings.UI.Views;

public partial class EditAxisScenarioWindowView : VigilWindow {
	/// <summary>
	/// Set at the end of InitializeComponent by name lookup, so it is null until that method has
	/// finished.
	/// </summary>
	internal Canvas SceneCanvas;
	/// <summary>
	/// Looked up by the name "Video" under the same rule as SceneCanvas.
	/// </summary>
	internal LiveVideo Video;

	/// <summary>
	/// Named controls are registered while the factories run, so the scope is attached and
	/// completed only after the whole tree is built, and Find runs last; a lookup before
	/// registration or a name that differs from the registered one leaves the field null.
	/// </summary>
	private void InitializeComponent() {
		var nameScope = new NameScope();

		Width = 570;
		CanResize = false;
		SizeToContent = SizeToContent.Height;
		WindowStartupLocation = WindowStartupLocation.CenterScreen;
		ShowInTaskbar = false;
		this.Bind(ScenarioProperty, new Binding("Scenario"));
		this.Bind(SelectedFilterIndexProperty, new Binding("SelectedFilterIndex"));
		this.Bind(TitleProperty, new Binding("Title"));
		Icon = new WindowIcon(AssetLoader.Open(new Uri("avares://ZentaDex.Settings.UI/Assets/axis.ico")));

		var content = new StackPanel { Orientation = Orientation.Vertical };
		Content = content;

		var editors = new StackPanel { Orientation = Orientation.Vertical };
		content.Children.Add(editors);
		editors.Children.Add(CreateSceneConfiguration(nameScope));
		editors.Children.Add(CreateScenarioProperties());

		content.Children.Add(CreateDialogButtons(nameScope));

		NameScope.SetNameScope(this, nameScope);
		nameScope.Complete();
		SceneCanvas = nameScope.Find<Canvas>("SceneCanvas");
		Video = nameScope.Find<LiveVideo>("Video");
	}

	/// <summary>
	/// Returns the scene group: a video view with a drawing canvas laid over it, and below them a
	/// button row whose buttons swap according to whether the scenario area is a polygon or a line.
	/// </summary>
	private static Control CreateSceneConfiguration(NameScope nameScope) {
		var groupBox = new VigilGroupBox();
		SetText(groupBox, VigilGroupBox.TitleProperty, "IDS_SCENE_CONFIGURATION", "Scene Configuration");

		var panel = new StackPanel { Orientation = Orientation.Vertical };
		groupBox.Content = panel;

		// A Panel places all its children in the same cell, which is what lets the canvas sit on
		// top of the video.
		var containerPanel = new Panel { Name = "ContainerPanel" };
		nameScope.Register("ContainerPanel", containerPanel);
		// Opaque dark gray behind the video, in ARGB form.
		containerPanel.Background = new ImmutableSolidColorBrush(0xFF1E1E1E);
		panel.Children.Add(containerPanel);

		// Fixed at 500 by 375 and top-aligned so its origin matches the canvas above it.
		var video = new LiveVideo {
			Width = 500,
			Height = 375,
			Margin = new Thickness(10, 0, 10, 0),
			VerticalAlignment = VerticalAlignment.Top,
			Name = "Video"
		};
		nameScope.Register("Video", video);
		// Server, camera, on/off state and frame-rate cap all come from the DataContext.
		WithBinding(video, LiveVideo.ServerServiceProperty, "ServerService");
		WithBinding(video, LiveVideo.CameraProperty, "Camera");
		WithBinding(video, LiveVideo.VideoEnabledProperty, "VideoEnabled");
		// Assigned directly, so zoom stays off whatever the view model holds.
		video.ShowZoom = false;
		WithBinding(video, LiveVideo.MaxFPSProperty, "VideoMaxFPS");
		containerPanel.Children.Add(video);

		// Added after the video, so it is drawn above it; both are top-aligned at the same
		// margins, so the canvas covers only the top 288 of the video's 375 pixels.
		var sceneCanvas = new Canvas {
			Width = 500,
			Height = 288,
			Margin = new Thickness(10, 0, 10, 0),
			VerticalAlignment = VerticalAlignment.Top,
			Name = "SceneCanvas"
		};
		nameScope.Register("SceneCanvas", sceneCanvas);
		// Alpha is zero, so the canvas is invisible but still has a background, which makes its
		// whole area hit-testable for pointer input rather than only its children.
		sceneCanvas.Background = new ImmutableSolidColorBrush(0x00FFFFFF);
		containerPanel.Children.Add(sceneCanvas);

		// Columns 0 and 1 hold the left-hand buttons, the star column 2 stays empty and pushes
		// columns 3 and 4 to the right edge.
		var buttons = new Grid {
			RowDefinitions = new RowDefinitions("Auto"),
			ColumnDefinitions = new ColumnDefinitions("Auto,Auto,*,Auto,Auto")
		};
		panel.Children.Add(buttons);

		// Shown only for polygon scenarios, like the delete button beside it.
		var addExcludeArea = CreateButton("IDS_ADD_EXCLUDE_AREA", "Add Exclude Area", "OnAddExcludeArea");
		WithBinding(addExcludeArea, Visual.IsVisibleProperty, "IsPolygon");
		buttons.Children.Add(addExcludeArea);

		// Disabled while CanDeleteExcludeArea is false, in addition to the polygon visibility
		// rule.
		var deleteExcludeArea = CreateButton("IDS_DELETE_EXCLUDE_AREA", "Delete Exclude Area", "OnDeleteExcludeArea");
		Grid.SetColumn(deleteExcludeArea, 1);
		WithBinding(deleteExcludeArea, InputElement.IsEnabledProperty, "CanDeleteExcludeArea");
		WithBinding(deleteExcludeArea, Visual.IsVisibleProperty, "IsPolygon");
		buttons.Children.Add(deleteExcludeArea);

		var changeTriggerDirection = CreateButton("IDS_CHANGE_TRIGGER_DIRECTION", "Change Trigger Direction", "OnChangeTriggerDirection");
		Grid.SetColumn(changeTriggerDirection, 3);
		// The negated path shows this button only for line scenarios.
		WithBinding(changeTriggerDirection, Visual.IsVisibleProperty, "!IsPolygon");
		buttons.Children.Add(changeTriggerDirection);

		// Shares column 4 and the OnResetTrigger command with the include-area reset below; their
		// visibility paths are opposite, so exactly one of the two is shown for a given IsPolygon
		// value.
		var resetLine = CreateButton("IDS_RESET_LINE", "Reset Line", "OnResetTrigger");
		Grid.SetColumn(resetLine, 4);
		WithBinding(resetLine, Visual.IsVisibleProperty, "!IsPolygon");
		buttons.Children.Add(resetLine);

		// Same command as Reset Line, with a polygon-specific caption.
		var resetIncludeArea = CreateButton("IDS_RESET_INCLUDE_AREA", "Reset Include Area", "OnResetTrigger");
		Grid.SetColumn(resetIncludeArea, 4);
		WithBinding(resetIncludeArea, Visual.IsVisibleProperty, "IsPolygon");
		buttons.Children.Add(resetIncludeArea);

		return groupBox;
	}

	/// <summary>
	/// Stacks the property sections in a fixed order; each section after the name row hides itself
	/// through its own bound flag, so only the sections relevant to the current scenario appear.
	/// </summary>
	private static Control CreateScenarioProperties() {
		var groupBox = new VigilGroupBox();
		SetText(groupBox, VigilGroupBox.TitleProperty, "IDS_SCENARIO_PROPERTIES", "Scenario Properties");

		var panel = new StackPanel { Orientation = Orientation.Vertical };
		groupBox.Content = panel;

		panel.Children.Add(CreateNameAndType());
		panel.Children.Add(CreateAITriggeringObjects());
		panel.Children.Add(CreateMotionTriggeringObjects());
		panel.Children.Add(CreateOccupancyEstimator());
		panel.Children.Add(CreateCrosslineCounting());
		panel.Children.Add(CreateTailgatingTime());

		return groupBox;
	}

	/// <summary>
	/// One row: name label, editable name, type label and the type as read-only text.
	/// </summary>
	private static Control CreateNameAndType() {
		var grid = new Grid {
			RowDefinitions = new RowDefinitions("Auto"),
			ColumnDefinitions = new ColumnDefinitions("Auto,*,Auto,*")
		};

		grid.Children.Add(CreateLabel("IDS_NAME", "Name", true));

		var nameBox = new TextBox();
		Grid.SetColumn(nameBox, 1);
		WithBinding(nameBox, TextBox.TextProperty, "ScenarioName");
		// The editor stops typed input beyond 15 characters.
		nameBox.MaxLength = 15;
		grid.Children.Add(nameBox);

		var typeLabel = CreateLabel("IDS_TYPE", "Type", true);
		Grid.SetColumn(typeLabel, 2);
		grid.Children.Add(typeLabel);

		var typeText = new TextBlock();
		Grid.SetColumn(typeText, 3);
		// A TextBlock, so the type is displayed but cannot be edited here.
		WithBinding(typeText, TextBlock.TextProperty, "ScenarioType");
		grid.Children.Add(typeText);

		return grid;
	}

	/// <summary>
	/// The AI triggering-objects group, shown while AITriggeringObjectsAvailable is true; the
	/// motion group further down uses the same title but its own visibility flag.
	/// </summary>
	private static Control CreateAITriggeringObjects() {
		var groupBox = new VigilGroupBox();
		SetText(groupBox, VigilGroupBox.TitleProperty, "IDS_TRIGGERING_OBJECTS", "Triggering Objects");
		// Hides the whole group, tabs included.
		WithBinding(groupBox, Visual.IsVisibleProperty, "AITriggeringObjectsAvailable");

		var tabs = new TabControl();
		groupBox.Content = tabs;
		tabs.Items.Add(CreateHumansTab());
		tabs.Items.Add(CreateVehiclesTab());

		return groupBox;
	}

	/// <summary>
	/// Humans tab: a master Enabled box, then a time-in-area row and a keep-active box that appear
	/// only while TimeInAreaAvailable is true.
	/// </summary>
	private static TabItem CreateHumansTab() {
		var tab = new TabItem();
		SetText(tab, HeaderedContentControl.HeaderProperty, "IDS_HUMANS", "Humans");

		var panel = new StackPanel { Orientation = Orientation.Vertical };
		tab.Content = panel;

		var enabled = new CheckBox();
		SetText(enabled, ContentControl.ContentProperty, "IDS_ENABLED", "Enabled");
		// The box is disabled while CanDisableHumans is true and editable while it is false.
		WithBinding(enabled, InputElement.IsEnabledProperty, "!CanDisableHumans");
		WithBinding(enabled, ToggleButton.IsCheckedProperty, "HumansEnabled");
		panel.Children.Add(enabled);

		// Groups the time-in-area controls so a single binding controls their visibility.
		var timeInAreaPanel = new StackPanel { Orientation = Orientation.Vertical };
		WithBinding(timeInAreaPanel, Visual.IsVisibleProperty, "TimeInAreaAvailable");
		panel.Children.Add(timeInAreaPanel);

		var timeRow = CreateRow();
		// A disabled parent disables its children, so the seconds value is editable only when both
		// HumansEnabled and HumanTimeInArea are true; with HumansEnabled false it stays disabled
		// whatever HumanTimeInArea holds.
		WithBinding(timeRow, InputElement.IsEnabledProperty, "HumansEnabled");
		timeInAreaPanel.Children.Add(timeRow);

		timeRow.Children.Add(CreateCheckBox("IDS_TIME_IN_AREA", "Time in Area", "HumanTimeInArea"));

		var timeValue = new VigilNumericUpDown();
		WithBinding(timeValue, InputElement.IsEnabledProperty, "HumanTimeInArea");
		timeValue.Width = 130;
		timeValue.Minimum = 1m;
		// The control keeps the value between 1 and 604800; entries outside the range are clamped
		// to the nearer bound.
		timeValue.Maximum = 604800m;
		WithBinding(timeValue, NumericUpDown.ValueProperty, "HumanTimeInAreaValue");
		timeRow.Children.Add(timeValue);

		var secondsLabel = CreateLabel("IDS_SECONDS_LCASE", "seconds");
		WithBinding(secondsLabel, InputElement.IsEnabledProperty, "HumanTimeInArea");
		timeRow.Children.Add(secondsLabel);

		// Added to timeInAreaPanel rather than timeRow, so its enabled state follows only
		// HumanTimeInArea.
		var keepRuleActive = new CheckBox();
		SetText(keepRuleActive, ContentControl.ContentProperty, "IDS_KEEP_RULE_ACTIVE_OBJECT_TRACKED", "Keep the rule active as long as the object is tracked");
		WithBinding(keepRuleActive, InputElement.IsEnabledProperty, "HumanTimeInArea");
		WithBinding(keepRuleActive, ToggleButton.IsCheckedProperty, "HumanKeepRuleActive");
		timeInAreaPanel.Children.Add(keepRuleActive);

		return tab;
	}

	/// <summary>
	/// Vehicles tab laid out as a grid: row 0 holds Enabled and the vehicle types, row 1 time in
	/// area, and row 2 the keep-active box across both columns.
	/// </summary>
	private static TabItem CreateVehiclesTab() {
		var tab = new TabItem();
		SetText(tab, HeaderedContentControl.HeaderProperty, "IDS_VEHICLES", "Vehicles");

		var panel = new StackPanel { Orientation = Orientation.Vertical };
		tab.Content = panel;

		// Grid cells do not share a parent panel, so each time-in-area element binds
		// TimeInAreaAvailable itself.
		var grid = new Grid {
			RowDefinitions = new RowDefinitions("Auto,Auto,Auto"),
			ColumnDefinitions = new ColumnDefinitions("Auto,*")
		};
		panel.Children.Add(grid);

		var enabled = new CheckBox();
		SetText(enabled, ContentControl.ContentProperty, "IDS_ENABLED", "Enabled");
		WithBinding(enabled, InputElement.IsEnabledProperty, "!CanDisableVehicles");
		WithBinding(enabled, ToggleButton.IsCheckedProperty, "VehiclesEnabled");
		grid.Children.Add(enabled);

		// A row of five type boxes, all disabled while VehiclesEnabled is false.
		var vehicleTypes = CreateRow();
		Grid.SetColumn(vehicleTypes, 1);
		WithBinding(vehicleTypes, InputElement.IsEnabledProperty, "VehiclesEnabled");
		vehicleTypes.Children.Add(CreateVehicleTypeCheckBox("IDS_BUS", "Bus", "Bus"));
		vehicleTypes.Children.Add(CreateVehicleTypeCheckBox("IDS_CAR", "Car", "Car"));
		vehicleTypes.Children.Add(CreateVehicleTypeCheckBox("IDS_BIKE", "Bike", "Bike"));
		vehicleTypes.Children.Add(CreateVehicleTypeCheckBox("IDS_TRUCK", "Truck", "Truck"));
		vehicleTypes.Children.Add(CreateVehicleTypeCheckBox("IDS_OTHER", "Other", "Other"));
		grid.Children.Add(vehicleTypes);

		// Sits in its own cell, outside timeRow, so VehiclesEnabled does not gate it.
		var timeInArea = CreateCheckBox("IDS_TIME_IN_AREA", "Time in Area", "VehicleTimeInArea");
		Grid.SetRow(timeInArea, 1);
		WithBinding(timeInArea, Visual.IsVisibleProperty, "TimeInAreaAvailable");
		grid.Children.Add(timeInArea);

		var timeRow = CreateRow();
		Grid.SetRow(timeRow, 1);
		Grid.SetColumn(timeRow, 1);
		WithBinding(timeRow, InputElement.IsEnabledProperty, "VehiclesEnabled");
		// The value and its label appear or hide together with the checkbox to the left.
		WithBinding(timeRow, Visual.IsVisibleProperty, "TimeInAreaAvailable");
		grid.Children.Add(timeRow);

		var timeValue = new VigilNumericUpDown();
		WithBinding(timeValue, InputElement.IsEnabledProperty, "VehicleTimeInArea");
		timeValue.Width = 130;
		timeValue.Minimum = 1m;
		timeValue.Maximum = 604800m;
		WithBinding(timeValue, NumericUpDown.ValueProperty, "VehicleTimeInAreaValue");
		timeRow.Children.Add(timeValue);

		var secondsLabel = CreateLabel("IDS_SECONDS_LCASE", "seconds");
		WithBinding(secondsLabel, InputElement.IsEnabledProperty, "VehicleTimeInArea");
		timeRow.Children.Add(secondsLabel);

		// Spans both columns and follows the same visibility and enablement flags as the time
		// controls.
		var keepRuleActive = new CheckBox();
		Grid.SetRow(keepRuleActive, 2);
		Grid.SetColumnSpan(keepRuleActive, 2);
		SetText(keepRuleActive, ContentControl.ContentProperty, "IDS_KEEP_RULE_ACTIVE_OBJECT_TRACKED", "Keep the rule active as long as the object is tracked");
		WithBinding(keepRuleActive, InputElement.IsEnabledProperty, "VehicleTimeInArea");
		WithBinding(keepRuleActive, ToggleButton.IsCheckedProperty, "VehicleKeepRuleActive");
		WithBinding(keepRuleActive, Visual.IsVisibleProperty, "TimeInAreaAvailable");
		grid.Children.Add(keepRuleActive);

		return tab;
	}

	/// <summary>
	/// Builds both paths from the type name: "Bus" binds IsChecked to BusEnabled and IsEnabled to
	/// !CanDisableBus; a member missing from the view model is not caught at compile time.
	/// </summary>
	private static CheckBox CreateVehicleTypeCheckBox(string id, string defaultText, string vehicleType) {
		var checkBox = CreateCheckBox(id, defaultText, vehicleType + "Enabled");
		WithBinding(checkBox, InputElement.IsEnabledProperty, "!CanDisable" + vehicleType);
		return checkBox;
	}

	/// <summary>
	/// Motion triggering-objects group: three rows of checkbox plus settings for short-lived,
	/// swaying and small objects, shown while MotionTriggeringObjectsAvailable is true.
	/// </summary>
	private static Control CreateMotionTriggeringObjects() {
		var groupBox = new VigilGroupBox();
		SetText(groupBox, VigilGroupBox.TitleProperty, "IDS_TRIGGERING_OBJECTS", "Triggering Objects");
		WithBinding(groupBox, Visual.IsVisibleProperty, "MotionTriggeringObjectsAvailable");

		var grid = new Grid {
			RowDefinitions = new RowDefinitions("Auto,Auto,Auto"),
			ColumnDefinitions = new ColumnDefinitions("Auto,*")
		};
		groupBox.Content = grid;

		grid.Children.Add(CreateCheckBox("IDS_SHORTLIVED_OBJECTS", "Short-Lived Objects", "ShortLivedObjectsEnabled"));

		// Every control in the row is disabled while its checkbox is clear.
		var shortLivedRow = CreateRow();
		Grid.SetColumn(shortLivedRow, 1);
		WithBinding(shortLivedRow, InputElement.IsEnabledProperty, "ShortLivedObjectsEnabled");
		// Duration from 1 to 180 seconds, 100 pixels wide.
		shortLivedRow.Children.Add(CreateNumericUpDown(100, 1m, 180m, "ShortLivedObjectsSeconds"));
		var secondsLabel = CreateLabel("IDS_SECONDS_LCASE", "seconds");
		Grid.SetColumn(secondsLabel, 2);
		shortLivedRow.Children.Add(secondsLabel);
		grid.Children.Add(shortLivedRow);

		// The swaying checkbox and its row both hide when SwayingObjectsAvailable is false.
		var swaying = CreateCheckBox("IDS_SWAYING_OBJECTS", "Swaying Objects", "SwayingObjectsEnabled");
		Grid.SetRow(swaying, 1);
		WithBinding(swaying, Visual.IsVisibleProperty, "SwayingObjectsAvailable");
		grid.Children.Add(swaying);

		var swayingRow = CreateRow();
		Grid.SetRow(swayingRow, 1);
		Grid.SetColumn(swayingRow, 1);
		WithBinding(swayingRow, InputElement.IsEnabledProperty, "SwayingObjectsEnabled");
		WithBinding(swayingRow, Visual.IsVisibleProperty, "SwayingObjectsAvailable");
		// Distance from 3 to 20, shown as a percentage.
		swayingRow.Children.Add(CreateNumericUpDown(100, 3m, 20m, "SwayingObjectsDistance"));
		swayingRow.Children.Add(new TextBlock { Text = "%" });
		grid.Children.Add(swayingRow);

		// Width and height each range from 3 to 20 percent and are enabled together by
		// SmallObjectsEnabled.
		var small = CreateCheckBox("IDS_SMALL_OBJECTS", "Small Objects", "SmallObjectsEnabled");
		Grid.SetRow(small, 2);
		grid.Children.Add(small);

		var smallRow = CreateRow();
		Grid.SetRow(smallRow, 2);
		Grid.SetColumn(smallRow, 1);
		Grid.SetColumnSpan(smallRow, 2);
		WithBinding(smallRow, InputElement.IsEnabledProperty, "SmallObjectsEnabled");
		smallRow.Children.Add(CreateLabel("IDS_WIDTH", "Width", true));
		smallRow.Children.Add(CreateNumericUpDown(100, 3m, 20m, "SmallObjectsWidth"));
		smallRow.Children.Add(new TextBlock { Text = "%" });
		smallRow.Children.Add(CreateLabel("IDS_HEIGHT", "Height", true));
		smallRow.Children.Add(CreateNumericUpDown(100, 3m, 20m, "SmallObjectsHeight"));
		smallRow.Children.Add(new TextBlock { Text = "%" });
		grid.Children.Add(smallRow);

		return groupBox;
	}

	/// <summary>
	/// Occupancy group, shown for occupancy rules: a threshold checkbox, a level chooser with its
	/// number, a trigger delay, and an event-interval checkbox.
	/// </summary>
	private static Control CreateOccupancyEstimator() {
		var groupBox = new VigilGroupBox();
		SetText(groupBox, VigilGroupBox.TitleProperty, "IDS_OCCUPANCY_ESTIMATOR", "Occupancy Estimator");
		WithBinding(groupBox, Visual.IsVisibleProperty, "IsOccupancyRule");

		// Three auto columns hold a label, a chooser or value, and a value or unit.
		var grid = new Grid {
			RowDefinitions = new RowDefinitions("Auto,Auto,Auto,Auto"),
			ColumnDefinitions = new ColumnDefinitions("Auto,Auto,Auto")
		};
		groupBox.Content = grid;

		var threshold = CreateCheckBox("IDS_OCCUPANCY_THRESHOLD", "Occupancy Threshold", "OccupancyThresholdEnabled");
		Grid.SetColumnSpan(threshold, 3);
		grid.Children.Add(threshold);

		var numberLabel = CreateLabel("IDS_NUMBER_OF_OBJECTS", "Number of Objects", true);
		Grid.SetRow(numberLabel, 1);
		WithBinding(numberLabel, InputElement.IsEnabledProperty, "OccupancyThresholdEnabled");
		grid.Children.Add(numberLabel);

		// Items and selection both come from the view model, and it stretches to the width of its
		// column.
		var level = new ComboBox();
		Grid.SetRow(level, 1);
		Grid.SetColumn(level, 1);
		level.HorizontalAlignment = HorizontalAlignment.Stretch;
		WithBinding(level, ItemsControl.ItemsSourceProperty, "OccupancyThresholdLevelItems");
		WithBinding(level, SelectingItemsControl.SelectedItemProperty, "SelectedOccupancyThresholdLevelItem");
		WithBinding(level, InputElement.IsEnabledProperty, "OccupancyThresholdEnabled");
		grid.Children.Add(level);

		// Level number from 0 to 100.
		var levelValue = CreateNumericUpDown(130, 0m, 100m, "OccupancyThresholdLevelValue");
		Grid.SetRow(levelValue, 1);
		Grid.SetColumn(levelValue, 2);
		WithBinding(levelValue, InputElement.IsEnabledProperty, "OccupancyThresholdEnabled");
		grid.Children.Add(levelValue);

		var delayLabel = CreateLabel("IDS_TRIGGER_ACTION_AFTER_SET_TIME", "Trigger Action After Set Time", true);
		Grid.SetRow(delayLabel, 2);
		WithBinding(delayLabel, InputElement.IsEnabledProperty, "OccupancyThresholdEnabled");
		grid.Children.Add(delayLabel);

		// Delay from 0 to 7200, with seconds as the unit.
		var delay = CreateNumericUpDown(130, 0m, 7200m, "OccupancyTriggerDelay");
		Grid.SetRow(delay, 2);
		Grid.SetColumn(delay, 1);
		WithBinding(delay, InputElement.IsEnabledProperty, "OccupancyThresholdEnabled");
		grid.Children.Add(delay);

		var secondsLabel = CreateLabel("IDS_SECONDS_LCASE", "seconds");
		Grid.SetRow(secondsLabel, 2);
		Grid.SetColumn(secondsLabel, 2);
		WithBinding(secondsLabel, InputElement.IsEnabledProperty, "OccupancyThresholdEnabled");
		grid.Children.Add(secondsLabel);

		// Binds the same EventIntervalEnabled path as the crossline-counting group, so both
		// checkboxes edit one view-model value.
		var eventInterval = CreateCheckBox("IDS_EVENT_INTERVAL", "Event Interval", "EventIntervalEnabled");
		Grid.SetRow(eventInterval, 3);
		Grid.SetColumnSpan(eventInterval, 3);
		grid.Children.Add(eventInterval);

		return groupBox;
	}

	/// <summary>
	/// Crossline-counting group: event interval, midnight reset with a manual reset button, and a
	/// passthrough threshold with its own reset.
	/// </summary>
	private static Control CreateCrosslineCounting() {
		var groupBox = new VigilGroupBox();
		SetText(groupBox, VigilGroupBox.TitleProperty, "IDS_CROSSLINE_COUNTING", "Crossline Counting");
		WithBinding(groupBox, Visual.IsVisibleProperty, "IsCrosslineCounting");

		var panel = new StackPanel { Orientation = Orientation.Vertical };
		groupBox.Content = panel;

		// Same path as the occupancy group's Event Interval box.
		panel.Children.Add(CreateCheckBox("IDS_EVENT_INTERVAL", "Event Interval", "EventIntervalEnabled"));

		var resetRow = CreateRow();
		resetRow.Children.Add(CreateCheckBox("IDS_RESET_COUNTS_AT_MIDNIGHT", "Reset Counts at Midnight", "ResetCountsAtMidnightEnabled"));
		// Runs OnResetAccumulatedCounts and is shown only while ResetAccumulatedCountsAvailable is
		// true.
		var resetCounts = CreateButton("IDS_RESET_COUNTS", "Reset Counts", "OnResetAccumulatedCounts");
		WithBinding(resetCounts, Visual.IsVisibleProperty, "ResetAccumulatedCountsAvailable");
		resetRow.Children.Add(resetCounts);
		panel.Children.Add(resetRow);

		panel.Children.Add(CreateCheckBox("IDS_PASSTHROUGH_THRESHOLD", "Passthrough Threshold", "PassthroughThresholdEnabled"));

		// Label, count from 0 to 10000 and reset button, all disabled while
		// PassthroughThresholdEnabled is false.
		var passthroughRow = CreateRow();
		WithBinding(passthroughRow, InputElement.IsEnabledProperty, "PassthroughThresholdEnabled");
		passthroughRow.Children.Add(CreateLabel("IDS_NUMBER_OF_COUNTS_BETWEEN_EVENTS", "Number of Counts Between Events", true));
		passthroughRow.Children.Add(CreateNumericUpDown(130, 0m, 10000m, "PassthroughThresholdPeriod"));
		var resetPassthrough = CreateButton("IDS_RESET_PASSTHROUGH_COUNTS", "Reset Passthrough Counts", "OnResetPassthrough");
		WithBinding(resetPassthrough, Visual.IsVisibleProperty, "ResetPassthroughCountsAvailable");
		passthroughRow.Children.Add(resetPassthrough);
		panel.Children.Add(passthroughRow);

		return groupBox;
	}

	/// <summary>
	/// Tailgating group with minimum and maximum times side by side, shown while IsTailgating is
	/// true.
	/// </summary>
	private static Control CreateTailgatingTime() {
		var groupBox = new VigilGroupBox();
		SetText(groupBox, VigilGroupBox.TitleProperty, "IDS_TAILGATING_TIME", "Tailgating Time");
		WithBinding(groupBox, Visual.IsVisibleProperty, "IsTailgating");

		var grid = new Grid {
			RowDefinitions = new RowDefinitions("Auto"),
			ColumnDefinitions = new ColumnDefinitions("Auto,*")
		};
		groupBox.Content = grid;

		var minRow = CreateRow();
		minRow.Children.Add(CreateLabel("IDS_MIN_TIME", "Min. Time", true));
		// Minimum runs from 0 to 19 seconds.
		minRow.Children.Add(CreateNumericUpDown(65, 0m, 19m, "TailgatingMinTime"));
		minRow.Children.Add(CreateLabel("IDS_SECONDS_LCASE", "seconds"));
		grid.Children.Add(minRow);

		var maxRow = CreateRow();
		Grid.SetColumn(maxRow, 1);
		maxRow.Margin = new Thickness(10, 0, 10, 0);
		maxRow.Children.Add(CreateLabel("IDS_MAX_TIME", "Max. Time", true));
		// Maximum runs from 1 to 20 seconds, one above the minimum's range at each end.
		maxRow.Children.Add(CreateNumericUpDown(65, 1m, 20m, "TailgatingMaxTime"));
		maxRow.Children.Add(CreateLabel("IDS_SECONDS_LCASE", "seconds"));
		grid.Children.Add(maxRow);

		return groupBox;
	}

	/// <summary>
	/// Right-aligned row of OK and Cancel; both are registered by name in the shared scope and run
	/// commands taken from the DataContext.
	/// </summary>
	private static Control CreateDialogButtons(NameScope nameScope) {
		var panel = CreateRow();
		panel.HorizontalAlignment = HorizontalAlignment.Right;

		var okButton = new Button();
		SetText(okButton, ContentControl.ContentProperty, "IDS_OK", "OK");
		okButton.Name = "ButtonOK";
		nameScope.Register("ButtonOK", okButton);
		// Enter is a window-wide hot key for the OK command, and Escape below does the same for
		// Cancel.
		okButton.HotKey = KeyGesture.Parse("Enter");
		WithBinding(okButton, Button.CommandProperty, "OnOK");
		panel.Children.Add(okButton);

		var cancelButton = new Button();
		SetText(cancelButton, ContentControl.ContentProperty, "IDS_CANCEL", "Cancel");
		cancelButton.Name = "ButtonCancel";
		nameScope.Register("ButtonCancel", cancelButton);
		cancelButton.HotKey = KeyGesture.Parse("Escape");
		WithBinding(cancelButton, Button.CommandProperty, "OnCancel");
		panel.Children.Add(cancelButton);

		return panel;
	}

	/// <summary>
	/// Horizontal stack used for each row of inline controls.
	/// </summary>
	private static StackPanel CreateRow() {
		return new StackPanel { Orientation = Orientation.Horizontal };
	}

	/// <summary>
	/// Passes withColon on to SetText so the localized label can end with a colon.
	/// </summary>
	private static TextBlock CreateLabel(string id, string defaultText, bool withColon = false) {
		var label = new TextBlock();
		SetText(label, TextBlock.TextProperty, id, defaultText, withColon);
		return label;
	}

	/// <summary>
	/// Localized content plus a binding of IsChecked to the given path.
	/// </summary>
	private static CheckBox CreateCheckBox(string id, string defaultText, string isCheckedPath) {
		var checkBox = new CheckBox();
		SetText(checkBox, ContentControl.ContentProperty, id, defaultText);
		WithBinding(checkBox, ToggleButton.IsCheckedProperty, isCheckedPath);
		return checkBox;
	}

	/// <summary>
	/// Localized content plus a binding of Command to the given path, so the DataContext member
	/// must be a command.
	/// </summary>
	private static Button CreateButton(string id, string defaultText, string commandPath) {
		var button = new Button();
		SetText(button, ContentControl.ContentProperty, id, defaultText);
		WithBinding(button, Button.CommandProperty, commandPath);
		return button;
	}

	/// <summary>
	/// Sets the width and value range, then binds Value to the path.
	/// </summary>
	private static VigilNumericUpDown CreateNumericUpDown(double width, decimal minimum, decimal maximum, string valuePath) {
		var numericUpDown = new VigilNumericUpDown {
			Width = width,
			Minimum = minimum,
			Maximum = maximum
		};
		WithBinding(numericUpDown, NumericUpDown.ValueProperty, valuePath);
		return numericUpDown;
	}

	/// <summary>
	/// Creates a GetString with the ID and English fallback, gets its value, and binds the property
	/// when that value is a binding, or else assigns it once as a fixed value.
	/// </summary>
	private static void SetText(AvaloniaObject target, AvaloniaProperty property, string id, string defaultText, bool withColon = false) {
		var localized = new GetString { ID = id, Default = defaultText };
		if (withColon)
			localized.WithColon = true;
		// Called with no service provider.
		object value = localized.ProvideValue(null);
		if (value is IBinding binding)
			target.Bind(property, binding);
		else
			target.SetValue(property, value);
	}

	/// <summary>
	/// Binds the property to a path relative to the DataContext and returns the target; the binding
	/// mode is each property's default.
	/// </summary>
	private static T WithBinding<T>(T target, AvaloniaProperty property, string path) where T : AvaloniaObject {
		target.Bind(property, new Binding(path));
		return target;
	}
}
