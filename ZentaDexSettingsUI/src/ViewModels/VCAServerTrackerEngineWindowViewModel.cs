/*
 * Edits the tracker-engine, scene-change, motion-sensitivity, tamper and related settings of one
 * VCA channel, working on a clone of the channel passed in so that the caller's object is left as
 * it was. Setup builds the three pick lists from the channel's licences and current values, then
 * finds the matching entry in each. Most properties read or write fields of the clone directly,
 * converting milliseconds to seconds where needed. The Is* and *Available properties have no
 * setters and are computed from the selected engine, so the view sees their new values only when
 * the engine setter calls RefreshUI. OnOK sets OK before closing, and the edited copy is read back
 * through VCAChannel.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using Vigil.Avalonia.ViewModels;
using Vigil.Localization;
using ZentaDex.Settings.Support;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System;

namespace ZentaDex.Settings.UI.ViewModels;

public class VCAServerTrackerEngineWindowViewModel : ViewModelBase
{
	/// <summary>
	/// Holds the clone made in the constructor; every setter below writes into this copy.
	/// </summary>
	readonly VCAChannel vcaChannel;

	public VCAChannel VCAChannel => vcaChannel;

	/// <summary>
	/// One tracker engine choice: Name is shown in the list and ID is the value stored in
	/// tracking_engine.
	/// </summary>
	public class TrackerEngineItem
	{
		public string Name { get; set; } = "";
		public string ID { get; set; } = "";
		/// <summary>
		/// Returning Name lets a list or combo box show the item without a separate display
		/// binding.
		/// </summary>
		public override string ToString()
		{
			return Name;
		}
	}
	/// <summary>
	/// Left empty when neither licence is held, which makes Activation false.
	/// </summary>
	readonly ObservableCollection<TrackerEngineItem> trackerEngineItems = new();
	TrackerEngineItem? selectedTrackerEngineItem;

	readonly ObservableCollection<ComboItem> sceneChangeItems = new();
	ComboItem? selectedSceneChangeItem;

	readonly ObservableCollection<ComboItem> motionSensitivityItems = new();
	ComboItem? selectedMotionSensitivityItem;

	/// <summary>
	/// The clone is taken before Setup runs, so the selections Setup finds reflect the channel's
	/// state when the window opened.
	/// </summary>
	public VCAServerTrackerEngineWindowViewModel(VCAChannel vcaChannel)
	{
		this.vcaChannel = vcaChannel.Clone();
		Setup();
	}

	void Setup()
	{
		// Licence 6535 unlocks the DL engines, and licence 14596 unlocks hand-object interactions;
		// Object Tracker and DL Skeleton Tracker need only one of the two.
		bool licensed1 = vcaChannel.licenses.Contains(6535);
		bool licensed2 = vcaChannel.licenses.Contains(14596);
		// With neither licence, Setup returns before the scene-change and sensitivity lists are
		// filled, so those lists stay empty too.
		if (!licensed1 && !licensed2)
			return;
		// The list order follows the Add calls. With only 14596 held the list is Object Tracker,
		// DL Skeleton Tracker and Hand Object Interactions, with only 6535 it holds six engines,
		// and with both it holds all seven.
		trackerEngineItems.Add(new TrackerEngineItem() { Name = "Object Tracker", ID = "object_tracker" });
		if (licensed1)
			trackerEngineItems.Add(new TrackerEngineItem() { Name = "DL People Tracker", ID = "dl_people_tracker" });
		if (licensed1)
			trackerEngineItems.Add(new TrackerEngineItem() { Name = "DL Object Tracker", ID = "dl_object_tracker" });
		trackerEngineItems.Add(new TrackerEngineItem() { Name = "DL Skeleton Tracker", ID = "dl_skeleton_tracker" });
		if (licensed1)
			trackerEngineItems.Add(new TrackerEngineItem() { Name = "DL Fisheye Tracker", ID = "dl_fisheye_tracker" });
		if (licensed2)
			trackerEngineItems.Add(new TrackerEngineItem() { Name = "Hand Object Interactions", ID = "hand_object" });
		if (licensed1)
			trackerEngineItems.Add(new TrackerEngineItem() { Name = "DL Thermal Tracker", ID = "dl_thermal_tracker" });
		// If the channel's tracking_engine matches no listed ID, the selection is null and every
		// Is* property is false.
		selectedTrackerEngineItem = trackerEngineItems.FirstOrDefault(x => x.ID == vcaChannel.tracking_engine);

		sceneChangeItems.Add(new ComboItem() { Name = VigilLocalization.GetString("IDS_DISABLED", "Disabled"), ID = 0 });
		sceneChangeItems.Add(new ComboItem() { Name = VigilLocalization.GetString("IDS_AUTOMATIC", "Automatic"), ID = 1 });
		sceneChangeItems.Add(new ComboItem() { Name = VigilLocalization.GetString("IDS_MANUAL_MODE", "Manual"), ID = 2 });
		// The IDs 0, 1 and 2 are stored directly in scene_change.mode; SceneChangeManualMode
		// checks for 2.
		selectedSceneChangeItem = sceneChangeItems.FirstOrDefault(x => x.ID == vcaChannel.scene_change.mode);

		// The sensitivity IDs run from 2 (very high) to 8 (very low) and are stored as-is in
		// sensitivity_threshold; a threshold outside 2 to 8 leaves nothing selected.
		motionSensitivityItems.Add(new ComboItem() { Name = VigilLocalization.GetString("IDS_VERYHIGH", "Very High"), ID = 2 });
		motionSensitivityItems.Add(new ComboItem() { Name = VigilLocalization.GetString("IDS_HIGH", "High"), ID = 3 });
		motionSensitivityItems.Add(new ComboItem() { Name = VigilLocalization.GetString("IDS_MEDIUM_HIGH", "Medium High"), ID = 4 });
		motionSensitivityItems.Add(new ComboItem() { Name = VigilLocalization.GetString("IDS_MEDIUM", "Medium"), ID = 5 });
		motionSensitivityItems.Add(new ComboItem() { Name = VigilLocalization.GetString("IDS_MEDIUM_LOW", "Medium Low"), ID = 6 });
		motionSensitivityItems.Add(new ComboItem() { Name = VigilLocalization.GetString("IDS_LOW", "Low"), ID = 7 });
		motionSensitivityItems.Add(new ComboItem() { Name = VigilLocalization.GetString("IDS_VERYLOW", "Very Low"), ID = 8 });
		selectedMotionSensitivityItem = motionSensitivityItems.FirstOrDefault(x => x.ID == vcaChannel.tracker.sensitivity_threshold);
	}

	public ObservableCollection<TrackerEngineItem> TrackerEngineItems => trackerEngineItems;

	/// <summary>The settings can be edited only on a channel holding a tracker licence (Setup fills the engines then).</summary>
	public bool Activation => trackerEngineItems.Count > 0;

	public TrackerEngineItem? SelectedTrackerEngineItem
	{
		get => selectedTrackerEngineItem;
		// The field is always assigned, but the channel is written only for a non-null value, so
		// clearing the selection keeps the last engine in tracking_engine.
		set
		{
			selectedTrackerEngineItem = value;
			if (value != null)
			{
				vcaChannel.tracking_engine = value.ID;
				// Changing the engine affects every Is* and *Available value, and
				// SceneChangeManualMode as well, so one refresh call covers them rather than a
				// single name.
				RefreshUI((IEnumerable<string>?)null);
			}
		}
	}

	public bool IsObjectTracker
	{
		get => selectedTrackerEngineItem?.ID == "object_tracker";
	}

	public bool IsDLPeopleTracker
	{
		get => selectedTrackerEngineItem?.ID == "dl_people_tracker";
	}

	public bool IsDLObjectTracker
	{
		get => selectedTrackerEngineItem?.ID == "dl_object_tracker";
	}

	public bool IsDLSkeletonTracker
	{
		get => selectedTrackerEngineItem?.ID == "dl_skeleton_tracker";
	}

	public bool IsDLFisheyeTracker
	{
		get => selectedTrackerEngineItem?.ID == "dl_fisheye_tracker";
	}

	public bool IsDLThermalTracker
	{
		get => selectedTrackerEngineItem?.ID == "dl_thermal_tracker";
	}

	public bool IsHandObjectTracker
	{
		get => selectedTrackerEngineItem?.ID == "hand_object";
	}

	public bool StationaryObjectFilteringAvailable
	{
		get => IsObjectTracker || IsDLObjectTracker || IsDLFisheyeTracker || IsDLThermalTracker;
	}

	/// <summary>
	/// Object Tracker offers stationary filtering but not initial movement; the three DL engines
	/// offer both.
	/// </summary>
	public bool InitialMovementAvailable
	{
		get => StationaryObjectFilteringAvailable && !IsObjectTracker;
	}

	public bool MotionSensitivityAvailable
	{
		get => IsObjectTracker || IsDLObjectTracker || IsDLThermalTracker;
	}

	public bool DetectionPointAvailble
	{
		get => IsObjectTracker || IsDLObjectTracker || IsDLFisheyeTracker || IsDLThermalTracker || IsHandObjectTracker;
	}

	public bool DLColourClassifierAvailable
	{
		get => IsDLPeopleTracker || IsDLObjectTracker || IsDLSkeletonTracker;
	}

	public bool DeepLearningClassiferEnabled
	{
		get => vcaChannel.dl_classifier.enabled;
		set => vcaChannel.dl_classifier.enabled = value;
	}

	public int StationaryObjectFilteringTime
	{
		// Stored in milliseconds and shown in whole seconds. Integer division truncates, so 2500
		// ms reads as 2 and writing 2 back stores 2000.
		get => vcaChannel.tracker.stationary_hold_on_time / 1000;
		set => vcaChannel.tracker.stationary_hold_on_time = value * 1000;
	}

	public bool RequireInitialMovement
	{
		get => vcaChannel.tracker.require_initial_movement;
		set => vcaChannel.tracker.require_initial_movement = value;
	}

	public int AbandonedObjectThreshold
	{
		get => vcaChannel.tracker.stationary_time / 1000;
		set => vcaChannel.tracker.stationary_time = value * 1000;
	}

	public int MinimumObjectSize
	{
		get => vcaChannel.tracker.minimum_object_size;
		set => vcaChannel.tracker.minimum_object_size = value;
	}

	public int MaximumObjectSize
	{
		get => vcaChannel.tracker.maximum_object_size;
		set => vcaChannel.tracker.maximum_object_size = value;
	}

	public class ComboItem
	{
		public string Name { get; set; } = "";
		public int ID { get; set; }
		public override string ToString()
		{
			return Name;
		}
	}

	public ObservableCollection<ComboItem> SceneChangeItems => sceneChangeItems;

	/// <summary>
	/// Writes the mode to the channel and refreshes SceneChangeManualMode, whose value depends on
	/// this selection.
	/// </summary>
	public ComboItem? SelectedSceneChangeItem
	{
		get => selectedSceneChangeItem;
		set
		{
			selectedSceneChangeItem = value;
			if (value != null)
			{
				vcaChannel.scene_change.mode = value.ID;
				RefreshUI(nameof(SceneChangeManualMode));
			}
		}
	}

	public bool SceneChangeManualMode
	{
		// True only when manual mode (ID 2) is chosen and the Object Tracker engine is selected.
		get => IsObjectTracker && selectedSceneChangeItem?.ID == 2;
	}

	public int SceneChangeTimeThreshold
	{
		get => vcaChannel.scene_change.alarm_timeout / 1000;
		set => vcaChannel.scene_change.alarm_timeout = value * 1000;
	}

	public int SceneChangeAreaThreshold
	{
		get => vcaChannel.scene_change.area_threshold;
		set => vcaChannel.scene_change.area_threshold = value;
	}

	public ObservableCollection<ComboItem> MotionSensitivityItems => motionSensitivityItems;

	/// <summary>
	/// Unlike the other two selection setters, this one calls no RefreshUI, since no other property
	/// depends on sensitivity.
	/// </summary>
	public ComboItem? SelectedMotionSensitivityItem
	{
		get => selectedMotionSensitivityItem;
		set
		{
			selectedMotionSensitivityItem = value;
			if (value != null)
				vcaChannel.tracker.sensitivity_threshold = value.ID;
		}
	}

	public bool Centroid
	{
		// Detection point 1 reads as centroid, and every other value reads as false; setting false
		// always writes 2.
		get => vcaChannel.tracker.detection_point == 1;
		set { vcaChannel.tracker.detection_point = value ? 1 : 2; RefreshUI(nameof(Centroid)); }
	}

	public bool TamperDetectionEnabled
	{
		get => vcaChannel.tamper.enabled;
		set { vcaChannel.tamper.enabled = value; RefreshUI(nameof(TamperDetectionEnabled)); }
	}

	public int TamperDetectionDuration
	{
		get => vcaChannel.tamper.alarm_timeout / 1000;
		set => vcaChannel.tamper.alarm_timeout = value * 1000;
	}

	public int TamperDetectionAreaThreshold
	{
		get => vcaChannel.tamper.area_threshold;
		set => vcaChannel.tamper.area_threshold = value;
	}

	public bool TamperDetectionSuppressLights
	{
		get => vcaChannel.tamper.low_light;
		set => vcaChannel.tamper.low_light = value;
	}

	public bool CalibrationFiltering
	{
		get => vcaChannel.calibration_filter.enabled;
		set => vcaChannel.calibration_filter.enabled = value;
	}

	public bool DLColourClassifier
	{
		get => vcaChannel.dl_colour_classifier.enabled;
		set => vcaChannel.dl_colour_classifier.enabled = value;
	}

	public bool OpticalFlowEnabled
	{
		get => vcaChannel.optical_flow.enabled;
		set => vcaChannel.optical_flow.enabled = value;
	}

	/// <summary>
	/// OK is set only here, so closing through OnCancel leaves it unset and the caller can ignore
	/// the edited clone.
	/// </summary>
	public void OnOK()
	{
		OK = true;
		Close();
	}

	public void OnCancel()
	{
		Close();
	}
}
