/*
 * Edits a server's TCP/IP port settings on a working copy and treats the object passed in as the
 * unchanged baseline. The constructor clones the settings and calls Initialize, which fills the
 * preset and throughput lists and then selects the preset and throughput entries that match the
 * copy. Choosing a preset rewrites ten ports from that preset's base number, while the other
 * properties pass values straight through to the copy. OnOK runs Validate, which rejects duplicate
 * ports and asks for confirmation when something changed, then sets OK and closes. OnDefault swaps
 * in a fresh default object and runs Initialize again.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ReactiveUI;
using Vigil.Avalonia;
using Vigil.Avalonia.ViewModels;
using Vigil.Localization;
using ZentaDex.Settings.Configuration.ServerSettings;

namespace ZentaDex.Settings.UI.ViewModels
{
    public class TCPIPPortsWindowViewModel : ViewModelBase
    {
        /// <summary>
        /// Only read here: its JSON is the baseline for IsDirty, while every edit goes to the
        /// object returned by Clone.
        /// </summary>
        private readonly VigilIPPortSettings originalSettings;
        public VigilIPPortSettings Settings { get; private set; } = new VigilIPPortSettings();
        public TCPIPPortsWindowViewModel(VigilIPPortSettings settings, bool chatSupported)
        {
            originalSettings = settings;
            // Settings has to be in place before Initialize, because the preset matching and the
            // throughput lookup both read from it.
            Settings = settings.Clone();
            ChatPortAvailable = chatSupported;
            Initialize();
        }

        private bool IsDirty
        {
            get
            {
                // Compares serialized JSON strings, so a difference in any property that ToJson
                // writes counts as a change. After OnDefault, this is false only if the original
                // already matched the defaults.
                return originalSettings.ToJson() != Settings.ToJson();
            }
        }

        private void Initialize()
        {
            // The list guards stop a second call from OnDefault from appending duplicate entries.
            if (presetItems.Count == 0)
            {
                for (int i = 1; i <= 16; i++)
                {
                    // Server i gets base 22800 + (i - 1) * 50, so Server 1 is 22800, Server 2 is
                    // 22850 and Server 16 is 23550. The ports themselves are offsets from the
                    // base, so Server 2 has a data port of 22851 and an HTTP port of 22860.
                    presetItems.Add(new ComboItem { Name = $"{VigilLocalization.GetString("IDS_SERVER", "Server")} {i}", ID = 22800 + (i - 1) * 50 });
                }
                // Custom keeps the default ID of 0 and sits last. UpdatePresetItem falls back to
                // it, and UpdatePresetPorts ignores it because its ID is not above 0.
                presetItems.Add(new ComboItem { Name = $"<..{VigilLocalization.GetString("IDS_CUSTOM", "Custom")}..>" });
            }
            if (httpMaxThroughputItems.Count == 0)
            {
                // Each ID is the throughput in MB/s and is stored as-is in HTTPMaxThroughput, with
                // 0 meaning no limit.
                httpMaxThroughputItems.Add(new ComboItem { Name = VigilLocalization.GetString("IDS_UNRESTRICTED", "Unrestricted"), ID = 0 });
                httpMaxThroughputItems.Add(new ComboItem { Name = "1 MB/s", ID = 1 });
                httpMaxThroughputItems.Add(new ComboItem { Name = "2 MB/s", ID = 2 });
                httpMaxThroughputItems.Add(new ComboItem { Name = "5 MB/s", ID = 5 });
                httpMaxThroughputItems.Add(new ComboItem { Name = "10 MB/s", ID = 10 });
                httpMaxThroughputItems.Add(new ComboItem { Name = "20 MB/s", ID = 20 });
                httpMaxThroughputItems.Add(new ComboItem { Name = "50 MB/s", ID = 50 });
                httpMaxThroughputItems.Add(new ComboItem { Name = "100 MB/s", ID = 100 });
            }

            UpdatePresetItem();
            // Writes the backing field, so the setter does not write the value back to Settings. A
            // stored value that is not in the list leaves the selection null.
            selectedHTTPMaxThroughputItem = httpMaxThroughputItems.SingleOrDefault(i => i.ID == Settings.HTTPMaxThroughput);
        }

        private async Task<bool> Validate()
        {
            // The dictionary works as a set: equal port numbers collapse into one key. For
            // example, if DataPort and LivePort are both 22801, ten entries give nine keys and
            // validation fails. Ports are counted whether or not they are enabled.
            var ports = new Dictionary<int, bool>();
            ports[Settings.DataPort] = true;
            ports[Settings.LivePort] = true;
            ports[Settings.PlaybackPort] = true;
            ports[Settings.RemoteUpdatePort] = true;
            ports[Settings.CameraControlPort] = true;
            ports[Settings.RemoteRegisterPort] = true;
            ports[Settings.SmartSearchPort] = true;
            if (ChatPortAvailable)
            {
                ports[Settings.ChatPort] = true;
            }
            ports[Settings.HTTPPort] = true;
            ports[Settings.RemoteWebBrowserPort] = true;
            // The expected count matches the number of assignments above. When chat is
            // unavailable, ChatPort is left out, so it may equal another port.
            int count = (ChatPortAvailable) ? 10 : 9;
            if (ports.Keys.Count < count)
            {
                await Prompt(VigilLocalization.GetString("IDS_PORTNOTUNIQUEORINVALID", "Please ensure that all IP port entries are unique."),
                             icon: VigilMessageBox.Icon.Error);
                return false;
            }

            // The prompt appears only when the copy differs from the original. Answering No
            // returns false, and OnOK then leaves the window open.
            if (IsDirty)
            {
                string msg = VigilLocalization.GetString("IDS_EXTPORTREBOOT", "Note: Changing the TCP/IP ports that the Server listens on requires a system reboot for the new settings to take effect. Also, any clients that require remote connectivity to this Server will require their settings to be modified. Please refer to the") + " " +
                             VigilLocalization.GetString("IDS_EXTPORTREBOOT2", "appropriate documentation if you have any questions. Do you wish to continue making the changes?");
                var result = await Prompt(msg, buttons: VigilMessageBox.Buttons.YesNo);
                return result == VigilMessageBox.Result.Yes;
            }

            return true;
        }

        /// <summary>
        /// Looks for a preset whose base fits all ten ports at fixed offsets, skipping offsets 8
        /// and 11. For example, 22851 to 22857, chat 22859, HTTP 22860 and web 22862 select Server
        /// 2. The field is set directly so the setter's UpdatePresetPorts does not run, and
        /// ChatPort is compared even when chat is unavailable.
        /// </summary>
        private void UpdatePresetItem()
        {
            foreach (var item in presetItems)
            {
                var id = item.ID;
                if (DataPort == id + 1 &&
                    LivePort == id + 2 &&
                    PlaybackPort == id + 3 &&
                    RemoteUpdatePort == id + 4 &&
                    CameraControlPort == id + 5 &&
                    RemoteRegisterPort == id + 6 &&
                    SmartSearchPort == id + 7 &&
                    ChatPort == id + 9 &&
                    HTTPPort == id + 10 &&
                    RemoteWebBrowserPort == id + 12)
                {
                    selectedPresetItem = item;
                    RefreshUI();
                    return;
                }
            }
            // If no preset matches, Custom is shown.
            selectedPresetItem = presetItems.Last();
            RefreshUI();
        }

        private void UpdatePresetPorts()
        {
            // Custom (ID 0) or a null selection both fail this test, so the current ports stay as
            // they are.
            if (selectedPresetItem?.ID > 0)
            {
                var id = selectedPresetItem.ID;
                Settings.DataPort = id + 1;
                Settings.LivePort = id + 2;
                Settings.PlaybackPort = id + 3;
                Settings.RemoteUpdatePort = id + 4;
                Settings.CameraControlPort = id + 5;
                Settings.RemoteRegisterPort = id + 6;
                Settings.SmartSearchPort = id + 7;
                Settings.ChatPort = id + 9;
                Settings.HTTPPort = id + 10;
                Settings.RemoteWebBrowserPort = id + 12;
                RefreshUI();
            }
        }

        private readonly List<ComboItem> presetItems = new List<ComboItem>();
        public List<ComboItem> PresetItems { get { return presetItems; } }
        private ComboItem selectedPresetItem;
        public ComboItem SelectedPresetItem
        {
            get { return selectedPresetItem; }
            set
            {
                // The selection is stored first, then every preset port is overwritten from the
                // new base.
                this.RaiseAndSetIfChanged(ref selectedPresetItem, value);
                UpdatePresetPorts();
            }
        }
        private readonly List<ComboItem> httpMaxThroughputItems = new List<ComboItem>();
        public List<ComboItem> HTTPMaxThroughputItems { get { return httpMaxThroughputItems; } }
        private ComboItem selectedHTTPMaxThroughputItem;
        public ComboItem SelectedHTTPMaxThroughputItem
        {
            get { return selectedHTTPMaxThroughputItem; }
            set
            {
                this.RaiseAndSetIfChanged(ref selectedHTTPMaxThroughputItem, value);
                // A null selection is saved as 0, the Unrestricted value.
                Settings.HTTPMaxThroughput = value?.ID ?? 0;
            }
        }

        public bool DataPortEnabled
        {
            get { return Settings.DataPortEnabled; }
            set 
            {
                Settings.DataPortEnabled = value;
                // Enable setters refresh by property name. The port setters below raise nothing.
                RefreshUI("DataPortEnabled");
            }
        }
        public int DataPort
        {
            get { return Settings.DataPort; }
            // Typing a port does not reselect the preset entry; the preset is matched again only
            // in Initialize.
            set { Settings.DataPort = value; }
        }

        public bool LivePortEnabled
        {
            get { return Settings.LivePortEnabled; }
            set
            {
                Settings.LivePortEnabled = value;
                RefreshUI("LivePortEnabled");
            }
        }
        public int LivePort
        {
            get { return Settings.LivePort; }
            set { Settings.LivePort = value; }
        }

        public bool PlaybackPortEnabled
        {
            get { return Settings.PlaybackPortEnabled; }
            set
            {
                Settings.PlaybackPortEnabled = value;
                RefreshUI("PlaybackPortEnabled");
            }
        }
        public int PlaybackPort
        {
            get { return Settings.PlaybackPort; }
            set { Settings.PlaybackPort = value; }
        }

        public bool RemoteUpdatePortEnabled
        {
            get { return Settings.RemoteUpdatePortEnabled; }
            set
            {
                Settings.RemoteUpdatePortEnabled = value;
                RefreshUI("RemoteUpdatePortEnabled");
            }
        }
        public int RemoteUpdatePort
        {
            get { return Settings.RemoteUpdatePort; }
            set { Settings.RemoteUpdatePort = value; }
        }

        public bool CameraControlPortEnabled
        {
            get { return Settings.CameraControlPortEnabled; }
            set
            {
                Settings.CameraControlPortEnabled = value;
                RefreshUI("CameraControlPortEnabled");
            }
        }
        public int CameraControlPort
        {
            get { return Settings.CameraControlPort; }
            set { Settings.CameraControlPort = value; }
        }

        public bool RemoteRegisterPortEnabled
        {
            get { return Settings.RemoteRegisterPortEnabled; }
            set
            {
                Settings.RemoteRegisterPortEnabled = value;
                RefreshUI("RemoteRegisterPortEnabled");
            }
        }
        public int RemoteRegisterPort
        {
            get { return Settings.RemoteRegisterPort; }
            set { Settings.RemoteRegisterPort = value; }
        }

        public bool SmartSearchPortEnabled
        {
            get { return Settings.SmartSearchPortEnabled; }
            set
            {
                Settings.SmartSearchPortEnabled = value;
                RefreshUI("SmartSearchPortEnabled");
            }
        }
        public int SmartSearchPort
        {
            get { return Settings.SmartSearchPort; }
            set { Settings.SmartSearchPort = value; }
        }

        /// <summary>
        /// Fixed at construction. It decides whether ChatPort takes part in the uniqueness check.
        /// </summary>
        public bool ChatPortAvailable { get; private set; }
        public bool ChatPortEnabled
        {
            get { return Settings.ChatPortEnabled; }
            set
            {
                Settings.ChatPortEnabled = value;
                RefreshUI("ChatPortEnabled");
            }
        }
        public int ChatPort
        {
            get { return Settings.ChatPort; }
            set { Settings.ChatPort = value; }
        }

        public bool HTTPPortEnabled
        {
            get { return Settings.HTTPPortEnabled; }
            set
            {
                Settings.HTTPPortEnabled = value;
                RefreshUI("HTTPPortEnabled");
            }
        }
        public int HTTPPort
        {
            get { return Settings.HTTPPort; }
            set { Settings.HTTPPort = value; }
        }

        public bool RemoteWebBrowserPortEnabled
        {
            get { return Settings.RemoteWebBrowserPortEnabled; }
            set
            {
                Settings.RemoteWebBrowserPortEnabled = value;
                RefreshUI("RemoteWebBrowserPortEnabled");
            }
        }
        public int RemoteWebBrowserPort
        {
            get { return Settings.RemoteWebBrowserPort; }
            set { Settings.RemoteWebBrowserPort = value; }
        }

        public int HTTPMaxThroughput
        {
            get { return Settings.HTTPMaxThroughput; }
            // Writes Settings directly without moving SelectedHTTPMaxThroughputItem to the
            // matching entry.
            set { Settings.HTTPMaxThroughput = value; }
        }

        public bool HTTPSOnlyEnabled
        {
            get { return Settings.HTTPSOnly; }
            set { Settings.HTTPSOnly = value; }
        }

        public void OnDefault()
        {
            // originalSettings is left alone, so IsDirty afterwards compares the defaults against
            // the original. Initialize skips rebuilding the lists and only reselects the preset
            // and throughput entries from the new object.
            Settings = new VigilIPPortSettings();
            Initialize();
            RefreshUI();
        }

        /// <summary>
        /// async void so the prompts can be awaited. OK reports whether anything changed, so
        /// confirming an unchanged form still returns OK as false. If validation fails, Close is
        /// not called.
        /// </summary>
        public async void OnOK()
        {
            if (await Validate())
            {
                OK = IsDirty;
                Close();
            }
        }
        public void OnCancel()
        {
            // Closes without setting OK, so OK keeps whatever value it already had.
            Close();
        }

        /// <summary>
        /// Combo entry whose ToString returns Name for display. ID holds either a preset base port
        /// or a throughput in MB/s.
        /// </summary>
        public class ComboItem
        {
            public string Name { get; set; } = "";
            public int ID { get; set; }
            public override string ToString()
            {
                return Name;
            }
        }
    }
}
