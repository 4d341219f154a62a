/*
 * Backs a window that configures analog multiplexer output for each monitor: which screen layout
 * is active, which camera fills each panel, and which output type is used. The constructor builds
 * the monitor list, the output types and the per-layout availability from the server's hardware
 * capabilities, then applies the monitor's stored layout. Every later change, whether a layout
 * toggle, a monitor or output type pick, or a camera choice, goes through SetLayoutActive.
 * SetLayoutActive writes the layout into the settings object, rebuilds the panel labels and active
 * camera names, refreshes the UI and pushes the result to the server.
 */
using ReactiveUI;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using Vigil.Avalonia;
using Vigil.Avalonia.ViewModels;
using Vigil.Localization;
using ZentaDex.Settings;
using ZentaDex.Settings.Capabilities;
using ZentaDex.Settings.Configuration;
using ZentaDex.Settings.Configuration.CameraSetup;
using ZentaDex.Settings.Support;

namespace ZentaDex.Settings.UI.ViewModels
{
    public class AnalogMultiplexerWindowViewModel : ViewModelBase
    {
        private readonly VigilAnalogMultiplexerSettings settings;
        private readonly VigilCameraSetupRoot camSettings;
        private readonly ZentaDexCaps serverCaps;

        /// <summary>
        /// Number of selectable layouts; layoutActive and layoutAvailable each hold one entry per
        /// layout index 0..7.
        /// </summary>
        private const int NUM_LAYOUTS = 8;

        /// <summary>
        /// After SetLayoutActive runs with an index 0..7, exactly one entry is true; CurrentLayout
        /// is derived from its position.
        /// </summary>
        private readonly List<bool>  layoutActive    = new();
        private readonly List<bool>  layoutAvailable = new();
        /// <summary>
        /// One label per panel, up to 16, which is the largest panel count in PanelsPerLayout; each
        /// label is a 1-based screen number or "X" for an empty panel.
        /// </summary>
        private readonly ObservableCollection<String> panelCameras = new();
        private bool outputAvailable = true;
        private readonly ObservableCollection<ComboItem> monitorItems      = new();
        private readonly ObservableCollection<ComboItem> outputTypeItems   = new();

        private ComboItem? selectedMonitorItem;
        private ComboItem? selectedOutputTypeItem;

        public List<String> ActiveCameraNames { get; private set; } = new();

        public AnalogMultiplexerWindowViewModel(VigilAnalogMultiplexerSettings settings, VigilCameraSetupRoot camSettings, ZentaDexCaps serverCaps, ZentaDexService serverService)
        {
            this.settings = settings;
            this.camSettings = camSettings;
            this.serverCaps = serverCaps;
            this.serverService = serverService;
            Initialize(serverCaps);
        }

        readonly ZentaDexService serverService;

        private void Initialize(ZentaDexCaps serverCaps)
        {
            for (int i = 0; i < NUM_LAYOUTS; ++i)
                layoutActive.Add(i == 0);
            for (int i = 0; i < NUM_LAYOUTS; ++i)
                layoutAvailable.Add(true);

            // Availability is trimmed per board family. Layouts left true stay selectable, and
            // outputAvailable controls whether the output type can be chosen.
            if (Hardware.IsHikCard(serverCaps.BoardTypeID))
            {
                outputAvailable = false;
                layoutAvailable[4] = false;
                layoutAvailable[5] = false;
            }
            else if (Hardware.IsCProHD4000Card(serverCaps.HardwareID))
            {
                // A failed parse leaves the value at 0, which fails the revision check below and
                // so disables the output and layouts 1 and 2.
                int.TryParse(serverCaps.FPGARevisionID, out int fpgaRev);
                int.TryParse(serverCaps.BoardRevisionID, out int boardRev);
                if ((fpgaRev & 0xff) != 0xd3 || (boardRev & 0xffff) < 0x0102)
                {
                    outputAvailable = false;
                    layoutAvailable[1] = false;
                    layoutAvailable[2] = false;
                }
                layoutAvailable[4] = false;
                layoutAvailable[5] = false;
                layoutAvailable[6] = false;
                layoutAvailable[7] = false;
            }
            else if (Hardware.IsCProHV4000Card(serverCaps.HardwareID))
            {
                outputAvailable = false;
                layoutAvailable[1] = false;
                layoutAvailable[2] = false;
                layoutAvailable[3] = false;
                layoutAvailable[4] = false;
                layoutAvailable[5] = false;
                layoutAvailable[6] = false;
                layoutAvailable[7] = false;
            }

            for (int i = 1; i <= serverCaps.MaxMonitors; ++i)
            {
                // On this board family the first monitor is not offered and the rest are
                // renumbered from 1; with MaxMonitors = 3 the items are IDs 1 and 2.
                if (Hardware.IsHikCard(serverCaps.BoardTypeID))
                {
                    if (i != 1)
                        monitorItems.Add(new ComboItem { ID = i - 1, Name = $"{VigilLocalization.GetString("IDS_MONITOR", "Monitor", false, false, false, false)} {i - 1}" });
                }
                else
                {
                    monitorItems.Add(new ComboItem { ID = i, Name = $"{VigilLocalization.GetString("IDS_MONITOR", "Monitor", false, false, false, false)} {i}" });
                }
            }
            // Must be set before the Monitors lookup below, because CurrentMonitor reads it; with
            // no monitors CurrentMonitor is 0.
            selectedMonitorItem = monitorItems.FirstOrDefault();

            outputTypeItems.Add(new ComboItem { Name = "CVBS", ID = 1 });
            outputTypeItems.Add(new ComboItem { Name = "HDMI", ID = 2 });

            // Creates a default entry so the OutputType and Layout reads below cannot miss.
            if (!settings.Monitors.ContainsKey(CurrentMonitor))
                settings.Monitors[CurrentMonitor] = new VigilAnalogMultiplexerMonitor();

            // If no item matches the stored type, this stays null and CurrentOutputType falls back
            // to HDMI.
            selectedOutputTypeItem = outputTypeItems.FirstOrDefault(i => i.ID == (int)settings.Monitors[CurrentMonitor].OutputType);

            // Filled before SetLayoutActive, which overwrites these entries by index and never
            // adds any.
            for (int i = 0; i < 16; ++i)
                panelCameras.Add("X");

            SetLayoutActive(settings.Monitors[CurrentMonitor].Layout);
        }

        /// <summary>
        /// Rebuilds the camera names offered for panel selection. Its count also decides whether
        /// UpdateServerMultiplexer sends panel cameras.
        /// </summary>
        private void UpdateActiveCameras()
        {
            ActiveCameraNames.Clear();

            if (Hardware.IsHikCard(serverCaps.BoardTypeID))
            {
                // On this board family every camera whose network setting is enabled is listed,
                // whatever the layout.
                for (int i = 0; i < camSettings.CameraSettings.Count; ++i)
                    if (camSettings.CameraSettings[i].NetworkCameraSettings.Enable)
                        ActiveCameraNames.Add(camSettings.CameraSettings[i].Name);
            }
            else
            {
                // Otherwise only the single layout lists cameras, and only non-network ones; other
                // layouts leave the list empty.
                if (CurrentLayout == 0)
                {
                    // Each monitor covers a block of 16 channels clipped to the analog channel
                    // count and the camera list. For example, monitor 2 with 20 analog channels
                    // scans indices 16..19.
                    int first = Math.Max(0, (CurrentMonitor - 1) * 16);
                    for (int i = first; i < Math.Min(first + 16, Math.Min(serverCaps.AnalogChannelCount, camSettings.CameraSettings.Count)); ++i)
                        if (!camSettings.CameraSettings[i].NetworkCameraSettings.Enable)
                            ActiveCameraNames.Add(camSettings.CameraSettings[i].Name);
                }
            }
        }

        private bool GetLayoutActive(int layout)
        {
            return layoutActive[layout];
        }

        /// <summary>
        /// Central update path. It marks the layout active, stores it in settings, relabels the
        /// panels, refreshes the camera list and UI, and then sends everything to the server.
        /// CurrentLayout is read after the loop, so it already reflects the new layout.
        /// </summary>
        private void SetLayoutActive(int layout)
        {
            for (int i = 0; i < layoutActive.Count; ++i)
                layoutActive[i] = (i == layout);

            settings.SetLayout(CurrentMonitor, layout);
            Dictionary<int, int>? screens = settings.GetScreens(CurrentMonitor, layout, 0);
            // For this card family any multi-panel layout shows fixed sequential labels 1..16
            // instead of the stored screen assignments.
            if (Hardware.IsCProCard(serverCaps.BoardTypeID) && CurrentLayout > 0)
            {
                for (int i = 0; i < panelCameras.Count; ++i)
                    panelCameras[i] = (i + 1).ToString();
            }
            else
            {
                for (int i = 0; i < panelCameras.Count; ++i)
                    panelCameras[i] = (screens?.TryGetValue(i, out int screen) == true && screen >= 0) ? (screen + 1).ToString() : "X";
            }

            UpdateActiveCameras();

            RefreshUI();

            // Because this method is async void, SetLayoutActive returns before the server calls
            // finish.
            UpdateServerMultiplexer();
        }
        
        /// <summary>
        /// Panel count for each layout index; any index other than 1..7 is treated as a single
        /// panel.
        /// </summary>
        private static int PanelsPerLayout(int layout) => layout switch {
                1 => 4,
                2 => 9,
                3 => 16,
                4 => 6,
                5 => 8,
                6 => 10,
                7 => 13,
                _ => 1
            };

        private static EnumAnalogMultiplexerLayout GetLayoutEnum(int layout) => layout switch {
                1 => EnumAnalogMultiplexerLayout.Quad,
                2 => EnumAnalogMultiplexerLayout.Multi_9,
                3 => EnumAnalogMultiplexerLayout.Multi_16,
                4 => EnumAnalogMultiplexerLayout.Multi_6,
                5 => EnumAnalogMultiplexerLayout.Multi_8,
                6 => EnumAnalogMultiplexerLayout.Multi_10,
                7 => EnumAnalogMultiplexerLayout.Multi_13,
                _ => EnumAnalogMultiplexerLayout.Single
            };

        /// <summary>
        /// A null or empty camera name stores channel -1, which clears the panel. Otherwise the
        /// channel is looked up by name, and First throws InvalidOperationException if no camera
        /// has that name. SetLayoutActive is then re-run to relabel the panels and push the change.
        /// </summary>
        public void SelectCamera(int panel, string? camera)
        {
            int channel = -1;
            if (!string.IsNullOrEmpty(camera))
                channel = camSettings.CameraSettings.First(c => c.Name == camera).Channel;

            settings.SetCamera(CurrentMonitor, CurrentLayout, 0, panel, channel);
            SetLayoutActive(CurrentLayout);
        }

        async private void UpdateServerMultiplexer()
        {
            Dictionary<int, int>? sCams = settings.GetScreens(CurrentMonitor, CurrentLayout, 0);

            // Builds a dense map covering every panel of the layout, with -1 for empty ones. For
            // example, a Quad with stored {0:3, 2:5} sends {0:3, 1:-1, 2:5, 3:-1}.
            Dictionary<int, int>? screenCameras = new Dictionary<int, int>();
            for (int i = 0; i < PanelsPerLayout(CurrentLayout); i++)
                screenCameras[i] = (sCams?.TryGetValue(i, out int cam) == true && cam >= 0) ? cam : -1;

            // The server calls run in a fixed order: shape and output type first, then panel
            // cameras only when cameras are listed, then the full settings object.
            await serverService.ChangeAnalogOutMultiplexerShape(CurrentMonitor, GetLayoutEnum(CurrentLayout), CurrentOutputType);
            if (ActiveCameraNames.Count > 0)
                await serverService.SetAnalogOutMultiplexerCamera(CurrentMonitor, screenCameras);
            await serverService.SetAnalogMultiplexerSettings(settings);
        }

        /// <summary>
        /// Falls back to 0 when no entry is true, because IndexOf returns -1.
        /// </summary>
        private int CurrentLayout => Math.Max(0, layoutActive.IndexOf(true));
        private int CurrentMonitor => selectedMonitorItem?.ID ?? 0;
        private EnumAnalogMultiplexerOutputType CurrentOutputType => (EnumAnalogMultiplexerOutputType)(selectedOutputTypeItem?.ID ?? (int)EnumAnalogMultiplexerOutputType.HDMI);

        /// <summary>
        /// Entry for the monitor and output-type combo boxes; ToString returns Name so the box
        /// shows it.
        /// </summary>
        public class ComboItem
        {
            public string Name { get; set; } = "";
            public int ID { get; set; }
            public override string ToString() => Name;
        }

        // ------------------------------- Properties ------------------------------------

        public ObservableCollection<ComboItem> MonitorItems => monitorItems;

        public ComboItem? SelectedMonitorItem {
            get => selectedMonitorItem;
            set {
                this.RaiseAndSetIfChanged(ref selectedMonitorItem, value);
                if (value != null)
                {
                    // Ensures the newly selected monitor has an entry before SetLayoutActive and
                    // the OutputType read below access it.
                    if (!settings.Monitors.ContainsKey(CurrentMonitor))
                        settings.Monitors[CurrentMonitor] = new VigilAnalogMultiplexerMonitor();
                    SetLayoutActive(settings.Monitors[CurrentMonitor].Layout);

                    // Assigns the field rather than the property, so the setter neither writes
                    // OutputType back nor runs SetLayoutActive again. The change notification is
                    // raised manually instead.
                    selectedOutputTypeItem = outputTypeItems.FirstOrDefault(i => i.ID == (int)settings.Monitors[CurrentMonitor].OutputType);
                    RefreshUI(nameof(SelectedOutputTypeItem));
                }
            }
        }

        public ObservableCollection<ComboItem> OutputTypeItems => outputTypeItems;

        public ComboItem? SelectedOutputTypeItem {
            get => selectedOutputTypeItem;
            set { 
                this.RaiseAndSetIfChanged(ref selectedOutputTypeItem, value);
                if (value != null)
                {
                    // Relies on the current monitor's entry already existing; it is created in
                    // Initialize or when a monitor is selected.
                    settings.Monitors[CurrentMonitor].OutputType = (EnumAnalogMultiplexerOutputType)value.ID;
                    SetLayoutActive(settings.Monitors[CurrentMonitor].Layout);
                }
            }
        }

        public bool OutputAvailable => outputAvailable;
        public List<bool> LayoutAvailable => layoutAvailable;
        public bool Captions { get; set; }

        /// <summary>
        /// Each LayoutN setter selects layout N whatever value is assigned, so the radio-style
        /// flags always leave one layout active.
        /// </summary>
        public bool Layout0 {
            get => GetLayoutActive(0);
            set => SetLayoutActive(0);
        }
        public bool Layout1 {
            get => GetLayoutActive(1);
            set => SetLayoutActive(1);
        }

        public bool Layout2 {
            get => GetLayoutActive(2);
            set => SetLayoutActive(2);
        }

        public bool Layout3 {
            get => GetLayoutActive(3);
            set => SetLayoutActive(3);
        }

        public bool Layout4 {
            get => GetLayoutActive(4);
            set => SetLayoutActive(4);
        }

        public bool Layout5 {
            get => GetLayoutActive(5);
            set => SetLayoutActive(5);
        }

        public bool Layout6 {
            get => GetLayoutActive(6);
            set => SetLayoutActive(6);
        }

        public bool Layout7 {
            get => GetLayoutActive(7);
            set => SetLayoutActive(7);
        }

        public ObservableCollection<String> PanelCameras => panelCameras;

        public void OnClose()
        {
            Close();
        }
    }
}
