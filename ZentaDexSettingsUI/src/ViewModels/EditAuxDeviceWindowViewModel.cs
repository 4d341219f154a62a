/*
 * Drives a dialog that adds or edits a digital I/O device, working on an editable device object
 * that the dialog reads back through Device. The device type list comes from the server
 * capabilities. Choosing a type resets the device's defaults, and name-based flags decide which
 * fields the view shows. For ONVIF devices, preset alarm-event lists are kept per camera type and
 * shown as check items; every check change is written back into the device's three parallel lists
 * InputNames, AlarmMessages and AlarmIDs. A detect command queries the camera through the server
 * to build the generic (-1) list. OK runs validation before closing.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Xml;
using Avalonia.Layout;
using ReactiveUI;
using Vigil.Avalonia.ViewModels;
using ZentaDex.Settings.Capabilities;
using ZentaDex.Settings.Configuration;
using ZentaDex.Settings.Configuration.COMPorts;
using ZentaDex.Settings.Configuration.RelaysAlarms;
using ZentaDex.Settings.Support.Onvif;
using static Vigil.Localization.VigilLocalization;
using static Vigil.Avalonia.VigilMessageBox;

namespace ZentaDex.Settings.UI.ViewModels
{
    public class EditAuxDeviceWindowViewModel : ViewModelBase
    {
        #region Constructor - Destructor

        /// <summary>
        /// A null device means add mode: it sets the "Add" title and starts from a new device.
        /// Otherwise edits go to the object returned by device.Clone().
        /// </summary>
        public EditAuxDeviceWindowViewModel(VigilDIODevice device, List<VigilCOMPort> comPorts, ZentaDexCaps serverCaps, ZentaDexService server)
        {
            Device = device?.Clone() ?? new();
            this.comPorts = comPorts;
            this.serverCaps = serverCaps;
            this.server = server;

            // The title is chosen from the device argument, not from Device, because Device is
            // never null at this point.
            title = device == null ? GetString("IDS_ADDDIODEVICE", "Add DIO Device") : GetString("IDS_EDITDIODEVICE", "Edit DIO Device");

            Initialize();
        }

        /// <summary>
        /// Fills the type list, selects a type, then builds the ONVIF lists. That selection can
        /// itself call InitializeOnvif, which is why InitializeOnvif clears its collections first.
        /// </summary>
        private void Initialize()
        {
            // Only capability entries with a non-empty DisplayName are offered. If none qualify,
            // no type is selected and every flag that reads selectedDeviceItem falls back to
            // false.
            deviceItems.AddRange(serverCaps.DIODeviceCaps.Values.Where(d => !string.IsNullOrEmpty(d.DisplayName)));
            if (deviceItems.Count > 0)
            {
                deviceItems.Sort((a, b) => a.DisplayName.CompareTo(b.DisplayName));
                // Prefers the entry matching the device's current type, so an edited device keeps
                // its defaults; the setter resets fields only when the type ID differs. A new
                // device whose type matches no entry gets the first sorted entry, and therefore
                // that entry's defaults.
                SelectedDeviceItem = deviceItems.SingleOrDefault(d => d.TypeID == Device.DeviceType) ?? deviceItems.First();
            }

            InitializeOnvif();
        }

        /// <summary>
        /// Rebuilds the camera-type choices and the preset event lists keyed by camera type ID.
        /// Clearing first makes repeated calls, such as one after a type change, start from
        /// scratch.
        /// </summary>
        private void InitializeOnvif()
        {
            onvifCameraTypeItems.Clear();
            allONVIFAlarmEventItems.Clear();

            // ID -1 is the generic entry, whose events come from the saved device or from
            // detection rather than from a preset list.
            onvifCameraTypeItems.Add(new() { ID = -1, Name = "ONVIF" });
            onvifCameraTypeItems.Add(new() { ID = 0, Name = "belbeTec VSX-IP" });
            onvifCameraTypeItems.Add(new() { ID = 1, Name = "belbeTec VSX-IP-A" });
            onvifCameraTypeItems.Add(new() { ID = 2, Name = "LG" });

            // Each preset pairs a display Name with the Message topic and optional AlarmID saved
            // to the device. Entries without an AlarmID keep the empty default.
            allONVIFAlarmEventItems[0] =
            [
                new() { Name = "Digital Input 1", Message = "DigitalInput", AlarmID = "AlarmIn_1" },
                new() { Name = "Digital Input 2", Message = "DigitalInput", AlarmID = "AlarmIn_2" },
                new() { Name = "Video Tamper", Message = "MaskAlarm" },
                new() { Name = "Motion Detection", Message = "Motion" },
                new() { Name = "Line Crossing 1", Message = "LineDetector", AlarmID = "MyLineDetector1" },
                new() { Name = "Line Crossing 2", Message = "LineDetector", AlarmID = "MyLineDetector2" },
                new() { Name = "Line Crossing 3", Message = "LineDetector", AlarmID = "MyLineDetector3" },
                new() { Name = "Line Crossing 4", Message = "LineDetector", AlarmID = "MyLineDetector4" },
                new() { Name = "Intrusion Detection 1", Message = "FieldDetector", AlarmID = "MyFieldDetector1" },
                new() { Name = "Intrusion Detection 2", Message = "FieldDetector", AlarmID = "MyFieldDetector2" },
                new() { Name = "Intrusion Detection 3", Message = "FieldDetector", AlarmID = "MyFieldDetector3" },
                new() { Name = "Intrusion Detection 4", Message = "FieldDetector", AlarmID = "MyFieldDetector4" }
            ];

            allONVIFAlarmEventItems[1] =
            [
                new() { Name = "Digital Input 1", Message = "DigitalInput", AlarmID = "DI0" },
                new() { Name = "Video Tamper", Message = "Tampering" },
                new() { Name = "Motion Detection", Message = "MotionAlarm" },
                new() { Name = "Thermal Region", Message = "VcaAlarm", AlarmID = "0" }
            ];

            allONVIFAlarmEventItems[2] =
            [
                new() { Name = "Digital Input 1", Message = "DigitalInput", AlarmID = "AlarmIn_1" }
            ];

            // For a saved generic ONVIF device, the -1 list is rebuilt from the device's parallel
            // lists. Without this the saved events would have no items to show.
            if (IsONVIFDevice && Device.CameraType == -1)
            {
                allONVIFAlarmEventItems[-1] = [];
                // Walks only as far as the shortest of the three lists. For example, 3 names, 3
                // messages and 2 IDs give 2 items.
                for (int i = 0; i < Math.Min(Math.Min(Device.AlarmIDs.Count, Device.AlarmMessages.Count), Device.InputNames.Count); i++)
                    allONVIFAlarmEventItems[-1].Add(new() { Name = Device.InputNames[i], Message = Device.AlarmMessages[i], AlarmID = Device.AlarmIDs[i] });
            }

            // When no camera type has the device's ID, this resolves to null and the setter leaves
            // the event list untouched.
            SelectedONVIFCameraTypeItem = onvifCameraTypeItems.SingleOrDefault(i => i.ID == Device.CameraType);
        }

        /// <summary>
        /// Returns false after showing a prompt on the first failed check. On success it syncs the
        /// ONVIF inputs, so the device is complete before OnOK closes the dialog.
        /// </summary>
        private async Task<bool> Validate()
        {
            IPAddress = IPAddress.Trim();
            Username = Username.Trim();

            // An IP address is required only for network types, and it is checked after trimming,
            // so a value of only spaces fails.
            if ((selectedDeviceItem?.IsNetworkDIO ?? false) && string.IsNullOrEmpty(IPAddress))
            {
                await Prompt(GetString("IDS_ENTER_IP_ADDRESS", "Please enter an IP address."));
                return false;
            }

            // Variable-channel types must keep at least one input or output. ONVIF devices are
            // exempt because their inputs come from the checked events.
            if ((selectedDeviceItem?.SupportsVariableChannels ?? false) && InputCount == 0 && OutputCount == 0 && !IsONVIFDevice)
            {
                await Prompt(GetString("IDS_DIO_NUMBER_WARNING", "The quantity of DI and DO cannot be set to 0 at the same time."));
                return false;
            }

            UpdateOnvifInputs();
            return true;
        }

        /// <summary>
        /// Rewrites the device's three parallel lists from the checked items in display order and
        /// sets NumInputs to their count. For example, two checked items give NumInputs 2. It does
        /// nothing for non-ONVIF types.
        /// </summary>
        private void UpdateOnvifInputs()
        {
            if (IsONVIFDevice)
            {
                Device.InputNames.Clear();
                Device.AlarmMessages.Clear();
                Device.AlarmIDs.Clear();
                foreach (ONVIFAlarmEvent item in onvifAlarmEventItems.Where(i => i.Enabled))
                {
                    Device.InputNames.Add(item.Name);
                    Device.AlarmMessages.Add(item.Message);
                    Device.AlarmIDs.Add(item.AlarmID);
                }
                Device.NumInputs = Device.InputNames.Count;
            }
        }

        #endregion

        #region Properties

        #region Standard

        public string Title
        {
            get { return title; }
        }

        public List<VigilDIOCaps> DeviceItems
        {
            get { return deviceItems; }
        }

        public VigilDIOCaps SelectedDeviceItem
        {
            get
            {
                return selectedDeviceItem;
            }
            set
            {
                // Defaults are applied only when a non-null type with a different TypeID is
                // chosen. Reselecting the device's own type keeps its edited values. IsONVIFDevice
                // already reflects the new selection here, so the ONVIF reset uses the new type.
                if (this.RaiseAndSetIfChanged(ref selectedDeviceItem, value) != null && value != null && Device.DeviceType != value.TypeID)
                {
                    Device.DeviceType = value.TypeID;
                    Device.NumInputs = value.InputCount;
                    Device.NumOutputs = value.OutputCount;
                    Device.Username = value.DefaultUsername;
                    Device.Password = value.DefaultPassword;
                    Device.IPPort = value.IPPort;
                    Device.COMAddress = value.COMAddress;
                    Device.InputNames.Clear();
                    Device.OutputNames.Clear();
                    if (IsONVIFDevice)
                    {
                        Device.CameraType = -1;
                        Device.AlarmMessages.Clear();
                        Device.AlarmIDs.Clear();
                        InitializeOnvif();
                    }
                    RefreshUI();
                }
            }
        }

        public bool IsNetworkDIO
        {
            get { return selectedDeviceItem?.IsNetworkDIO ?? false; }
        }

        public bool IsSerialDIO
        {
            get { return selectedDeviceItem?.IsSerialDIO ?? false; }
        }

        public bool IsUSBDIO
        {
            // The type carrying this flag whose Name is "DIODS1H03" is excluded by name.
            get { return (selectedDeviceItem?.IsLanlanexUSBDIO ?? false) && selectedDeviceItem?.Name != "DIODS1H03"; }
        }

        public bool SupportVariableChannels
        {
            get { return (selectedDeviceItem?.SupportsVariableChannels ?? false) && !IsONVIFDevice; }
        }

        /// <summary>
        /// Several flags below compare selectedDeviceItem?.Name with fixed names. With no selection
        /// the name is null, so the != checks are true and those fields stay available.
        /// </summary>
        public bool IsONVIFDevice
        {
            get { return selectedDeviceItem?.Name == "DIOONVIF"; }
        }

        public bool IsPortLocked
        {
            get { return selectedDeviceItem?.IsPortLocked ?? false; }
        }

        public bool SupportsAuth
        {
            get { return selectedDeviceItem?.SupportsAuth ?? false; }
        }

        public bool SerialPortSettingsAvailable
        {
            get { return selectedDeviceItem?.Name != "DIODC1204" && selectedDeviceItem?.Name != "DIOCProV250"; }
        }

        public bool IPAvailable
        {
            get { return selectedDeviceItem?.Name != "DIOExternalAlarm"; }
        }

        public bool TimeoutAvailable
        {
            get { return selectedDeviceItem?.Name != "DIOExternalAlarm"; }
        }

        public bool DOQuantityAvailable
        {
            get { return selectedDeviceItem?.Name != "DIOExternalAlarm"; }
        }

        public bool TestIPAvailable
        {
            get { return IsNetworkDIO && selectedDeviceItem?.Name != "DIOExternalAlarm" && selectedDeviceItem?.Name != "DIORaytec"; }
        }

        #endregion

        #region COM Port Settings

        public List<VigilCOMPort> COMPortItems
        {
            get { return comPorts; }
        }

        /// <summary>
        /// The selected port is found by matching Device.COMPort. Picking a port copies its baud,
        /// data bits, stop bits and parity into the device, and these can then be changed one by
        /// one. A null pick keeps the old values.
        /// </summary>
        public VigilCOMPort SelectedCOMPortItem
        {
            get { return comPorts.SingleOrDefault(i => i.Number == Device.COMPort); }
            set
            {
                if (value != null)
                {
                    Device.COMPort = value.Number;
                    Device.COMBaud = value.Baud;
                    Device.COMDataBits = (int)value.DataBits;
                    Device.COMStopBits = (int)value.StopBits;
                    Device.COMParity = (int)value.Parity;
                }
            }
        }

        public List<int> COMBaudItems
        {
            get { return serverCaps.COMBaudRateOptions; }
        }

        public int SelectedCOMBaudItem
        {
            get { return Device.COMBaud; }
            set { Device.COMBaud = value; }
        }

        /// <summary>
        /// Each static list maps a displayed Name to the int ID stored in the matching Device COM
        /// field. A device value with no matching ID shows no selection.
        /// </summary>
        public static List<ComboItem> COMDataBitsItems
        {
            get { return EditAuxDeviceWindowViewModel.comDataBitsItems; }
        }

        public ComboItem SelectedCOMDataBitsItem
        {
            get { return comDataBitsItems.SingleOrDefault(i => i.ID == Device.COMDataBits); }
            set
            {
                if (value != null)
                    Device.COMDataBits = value.ID;
            }
        }

        public static List<ComboItem> COMStopBitsItems
        {
            get { return EditAuxDeviceWindowViewModel.comStopBitsItems; }
        }

        public ComboItem SelectedCOMStopBitsItem
        {
            get { return comStopBitsItems.SingleOrDefault(i => i.ID == Device.COMStopBits); }
            set
            {
                if (value != null)
                    Device.COMStopBits = value.ID;
            }
        }

        public static List<ComboItem> COMParityItems
        {
            get { return EditAuxDeviceWindowViewModel.comParityItems; }
        }

        public ComboItem SelectedCOMParityItem
        {
            get { return comParityItems.SingleOrDefault(i => i.ID == Device.COMParity); }
            set
            {
                if (value != null)
                    Device.COMParity = value.ID;
            }
        }

        public int COMAddress 
        {
            get { return Device.COMAddress; }
            set { Device.COMAddress = value; }
        }

        public bool COMDuplex
        {
            get { return Device.COMDuplex; }
            set { Device.COMDuplex = value; }
        }

        #endregion

        #region Network

        /// <summary>
        /// CanDetectOnvifSettings depends on the address and port, so their setters also ask for it
        /// to be refreshed.
        /// </summary>
        public string IPAddress 
        {
            get { return Device.IP; }
            set 
            { 
                Device.IP = value; 
                RefreshUI("IPAddress");
                RefreshUI("CanDetectOnvifSettings");
            }
        }

        public int IPPort
        {
            get { return Device.IPPort; }
            set
            {
                Device.IPPort = value;
                RefreshUI("CanDetectOnvifSettings");
            }
        }

        public string Username
        {
            get { return Device.Username; }
            set { Device.Username = value; RefreshUI("Username"); }
        }

        public string Password 
        {
            get { return Device.Password; }
            set { Device.Password = value; }
        }

        #endregion

        #region DIO

        /// <summary>
        /// The device stores milliseconds and the field shows whole seconds. For example, 2500 ms
        /// displays as 2, and entering 2 stores 2000, so sub-second parts are lost on write.
        /// </summary>
        public int Timeout
        {
            get { return Device.Timeout / 1000; }
            set { Device.Timeout = value * 1000; }
        }

        public int InputCount
        {
            get { return Device.NumInputs; }
            set
            {
                Device.NumInputs = value;
            }
        }

        /// <summary>
        /// The refresh request lets the view follow changes made in code, such as detection setting
        /// the output count.
        /// </summary>
        public int OutputCount 
        {
            get { return Device.NumOutputs; }
            set 
            { 
                Device.NumOutputs = value;
                RefreshUI("OutputCount");
            }
        }

        public bool SystemBeep 
        {
            get { return Device.BeepOnEvent; }
            set { Device.BeepOnEvent = value; }
        }

        public ObservableCollection<ComboItem> ONVIFCameraTypeItems
        {
            get { return onvifCameraTypeItems; }
        }

        /// <summary>
        /// Choosing a camera type stores its ID and rebuilds the visible event items from that
        /// type's list. Any previously checked input whose name is missing from the new list is
        /// dropped from the device.
        /// </summary>
        public ComboItem SelectedONVIFCameraTypeItem
        {
            get
            {
                return selectedONVIFCameraTypeItem;
            }
            set
            {
                // RaiseAndSetIfChanged returns the new value, so the body runs for any non-null
                // value, even the same item. OnDetectOnvifSettings relies on this to rebuild the
                // list.
                if (this.RaiseAndSetIfChanged(ref selectedONVIFCameraTypeItem, value) != null)
                {
                    Device.CameraType = selectedONVIFCameraTypeItem.ID;
                    onvifAlarmEventItems.Clear();
                    // A type with no list, such as -1 before detection, leaves the visible list
                    // empty.
                    if (allONVIFAlarmEventItems.TryGetValue(selectedONVIFCameraTypeItem.ID, out List<ONVIFAlarmEvent>? values))
                    {
                        // Items are matched to saved inputs by Name only. For example, when
                        // switching to type 1, a checked "Digital Input 1" stays checked but now
                        // saves AlarmID "DI0".
                        List<string> enabled = [.. Device.InputNames]; 
                        foreach (ONVIFAlarmEvent item in values)
                        {
                            ONVIFAlarmEvent copy = item.Clone();
                            copy.Enabled = enabled.Contains(item.Name);
                            // The handler is attached after the clone's Enabled is set, so
                            // building the list does not fire syncs. Later check changes rewrite
                            // the device lists each time.
                            copy.Updated += (s, e) => UpdateOnvifInputs();
                            onvifAlarmEventItems.Add(copy);
                        }
                    }
                    // Syncs once after the rebuild so the device holds only inputs that exist for
                    // the chosen type.
                    UpdateOnvifInputs();
                }
            }
        }

        public ObservableCollection<ONVIFAlarmEvent> ONVIFAlarmEventItems
        {
            get { return onvifAlarmEventItems; }
        }

        public ONVIFAlarmEvent SelectedONVIFAlarmEventItem
        {
            get { return selectedONVIFAlarmEventItem; }
            set { this.RaiseAndSetIfChanged(ref selectedONVIFAlarmEventItem, value); }
        }

        public bool CanDetectOnvifSettings
        {
            get { return IsONVIFDevice && !string.IsNullOrWhiteSpace(IPAddress) && IPPort > 0; }
        }

        #endregion

        #endregion

        #region Methods

        #region Events

        /// <summary>
        /// Any exception from the ping or the prompt is caught and nothing is shown.
        /// </summary>
        public async void OnTestIP()
        {
            try
            {
                if (await server.PingIP(IPAddress))
                    await Prompt(GetString("IDS_IP_TEST_OK", "The specified IP address has been successfully tested."));
                else
                    await Prompt(GetString("IDS_IP_TEST_FAILED", "Failed to connect to the specified IP address."), icon: Icon.Error);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// OK is set only after validation passes. Cancel closes without setting it.
        /// </summary>
        public async void OnOK()
        {
            if (await Validate())
            {
                OK = true;
                Close();
            }
        }

        public void OnCancel()
        {
            Close();
        }

        /// <summary>
        /// Reads a camera's inputs, outputs and event topics through the server and rebuilds the
        /// generic (-1) event list. Events the user had checked are re-checked when their names
        /// still appear.
        /// </summary>
        public async void OnDetectOnvifSettings()
        {
            UpdateOnvifInputs();
            // The first sync captures the current checks into the device, so the snapshot holds
            // exactly the checked names.
            List<string> oldInputNames = [.. Device.InputNames];
            allONVIFAlarmEventItems[-1] = [];
            Device.InputNames.Clear();
            Device.AlarmMessages.Clear();
            Device.AlarmIDs.Clear();
            Device.NumInputs = 0;
            // Selecting the generic type now shows an empty list while detection runs, because the
            // -1 list was just emptied.
            SelectedONVIFCameraTypeItem = onvifCameraTypeItems.SingleOrDefault(i => i.ID == -1);
            ShowBusy(GetString("IDS_PLEASE_WAIT", "Please Wait", false, true));
            List<OnvifDigitalInput>? inputs = await server.GetOnvifDigitalInputs(IPAddress, IPPort, false, Username, Password);
            List<OnvifRelayOutput>? outputs = await server.GetOnvifRelayOutputs(IPAddress, IPPort, false, Username, Password);
            OnvifEventProperties? events = null;
            // The output count is taken from the relay outputs, and becomes 0 when the query
            // returns null.
            OutputCount = outputs?.Count ?? 0;
            if (inputs != null)
            {
                events = await server.GetOnvifEventProperties(IPAddress, IPPort, false, Username, Password);
                if (events != null)
                {
                    string aiTopic = "";
                    bool refTokens = false;
                    string motionTopic = "";
                    string tamperTopic = "";
                    // Removes namespace prefixes so plain names can be matched. For example,
                    // "<tns1:Device>" becomes "<Device>" and "wstop:topic='true'" becomes
                    // "topic='true'", which is what the XPath below matches.
                    string cleanTopicSet = Regex.Replace(events.TopicSet, "[a-zA-Z0-9_\\-\\.]*:", "");
                    /*
                     https://developer.onvif.org/ver/service_spec/ver_service_spec/event_service/onvif_event_service_spec/#ReferenceToken_xsd_element
                     
                     The ReferenceToken element shall be added to each SimpleItemDescription element, only if the corresponding property has a source element. 
                     Only for the case where the source element is a ReferenceToken or an ObjectId, it shall be represented in the Topic Set by an ItemValue element. 
                     All other types of source elements shall not be represented.
                     */
                    try 
                    {
                        // Exceptions are thrown if it fails to load an invalid XML string
                        XmlDocument doc = new();
                        doc.LoadXml(cleanTopicSet);
                        // Only elements marked as topics are scanned. For each kind, the first
                        // matching topic in document order wins.
                        XmlNodeList? nodes = doc.SelectNodes("//*[@topic='true']");
                        if (nodes != null)
                        {
                            foreach (XmlNode node in nodes)
                            {
                                string name = node.Name.ToLower();
                                // Matching is case-insensitive on the lowercased name, but the
                                // original element name is kept because it becomes the saved
                                // Message.
                                if (string.IsNullOrEmpty(aiTopic) && name.Contains("digitalinput"))
                                {
                                    aiTopic = node.Name;
                                    // When the input topic describes a ReferenceToken item below
                                    // one of its child elements, alarms are keyed by each input's
                                    // token instead of by index.
                                    refTokens = node.SelectSingleNode(
                                        "*//SimpleItemDescription[@Type='ReferenceToken']") != null;
                                }

                                if (string.IsNullOrEmpty(tamperTopic))
                                {
                                    if (name.Contains("maskalarm") || name.Contains("tampering")) // For vsx-ip and vsx-ip-a compatibility
                                        tamperTopic = node.Name;
                                }

                                if (name.Contains("motion") && string.IsNullOrEmpty(motionTopic))
                                    motionTopic = node.Name;
                            }
                        }
                    }
                    catch (Exception) { }
                    
                    if (!string.IsNullOrEmpty(aiTopic))
                    {
                        // Both Count expressions are read before Add, so names are numbered from 1
                        // and index IDs from 0. For example, topic "DigitalInput" with two inputs
                        // gives "Digital Input 1" with ID "0" and "Digital Input 2" with ID "1".
                        foreach (OnvifDigitalInput input in inputs)
                            allONVIFAlarmEventItems[-1].Add(new() { Name = $"{Regex.Replace(aiTopic, "([A-Z])", " $1").Trim()} {allONVIFAlarmEventItems[-1].Count + 1}", Message = aiTopic, AlarmID = refTokens ? input.Token : allONVIFAlarmEventItems[-1].Count.ToString() } );
                    }
                    if (!string.IsNullOrEmpty(tamperTopic))
                        allONVIFAlarmEventItems[-1].Add(new() { Name = "Video Tamper", Message = tamperTopic });
                    if (!string.IsNullOrEmpty(motionTopic))
                        allONVIFAlarmEventItems[-1].Add(new() { Name = "Motion Detection", Message = motionTopic });
                }
            }
            CloseBusy();
            // The prompt appears only when all three queries returned nothing. The device then
            // keeps the cleared lists and the empty generic list.
            if (inputs == null && outputs == null && events == null)
            {
                await Prompt(GetString("IDS_SETTINGS_NOT_DETECTED_CHECK_NETWORK", "Settings could not be detected. Please make sure network settings are correct."), null, Icon.Warning);
                return;
            }

            // Restores only the events whose detected Name was checked before. For example, a
            // checked "Motion Detection" survives a new detection only if a motion topic was found
            // again.
            if (allONVIFAlarmEventItems.ContainsKey(-1))
            {
                foreach (ONVIFAlarmEvent item in allONVIFAlarmEventItems[-1])
                {
                    if (oldInputNames.Contains(item.Name))
                    {
                        Device.InputNames.Add(item.Name);
                        Device.AlarmMessages.Add(item.Message);
                        Device.AlarmIDs.Add(item.AlarmID);
                    }
                }
                Device.NumInputs = Device.InputNames.Count;
                // Reassigning the same item reruns the setter. This rebuilds the visible list from
                // the new -1 list and checks the restored names.
                SelectedONVIFCameraTypeItem = selectedONVIFCameraTypeItem;
            }
        }

        #endregion

        #endregion

        #region Main Objects

        /// <summary>
        /// Holds every edit; callers read the result from here after OK.
        /// </summary>
        public VigilDIODevice Device { get; private set; }

        #endregion

        #region Private Fields

        private readonly List<VigilCOMPort> comPorts;
        private readonly ZentaDexCaps serverCaps;
        private readonly ZentaDexService server;
        private readonly List<VigilDIOCaps> deviceItems = [];
        private VigilDIOCaps? selectedDeviceItem;
        private readonly string title;
        private readonly ObservableCollection<ComboItem> onvifCameraTypeItems = [];
        /// <summary>
        /// Preset and detected event lists keyed by camera type ID. The list at -1 is the generic
        /// one, filled from the saved device or by detection.
        /// </summary>
        private readonly Dictionary<int, List<ONVIFAlarmEvent>> allONVIFAlarmEventItems = [];
        private readonly ObservableCollection<ONVIFAlarmEvent> onvifAlarmEventItems = [];
        private ComboItem? selectedONVIFCameraTypeItem;
        private ONVIFAlarmEvent? selectedONVIFAlarmEventItem;

        #endregion

        #region Static Fields

        private static readonly List<ComboItem> comDataBitsItems =
        [
            new() { Name = "7", ID = 0 },
            new() { Name = "8", ID = 1 }
        ];
        private static readonly List<ComboItem> comStopBitsItems =
        [
            new() { Name = "1", ID = 0 },
            new() { Name = "2", ID = 2 }
        ];
        private static readonly List<ComboItem> comParityItems =
        [
            new() { Name = "None", ID = 0 },
            new() { Name = "Even", ID = 1 },
            new() { Name = "Odd", ID = 2 }
        ];

        #endregion

        public class ComboItem
        {
            public string Name { get; set; } = "";
            public int ID { get; set; }

            public override string ToString()
            {
                return Name;
            }
        }

        /// <summary>
        /// One selectable ONVIF alarm event. Name is the display and matching key; Message and
        /// AlarmID are saved with the device.
        /// </summary>
        public class ONVIFAlarmEvent
        {
            public string Name { get; set; } = "";
            public string Message { get; set; } = "";
            public string AlarmID { get; set; } = "";
            public event EventHandler? Updated;
            private bool enabled = false;
            public bool Enabled
            {
                get { return enabled; }
                set
                {
                    enabled = value;
                    // Fires on every assignment, even when the value is unchanged.
                    Updated?.Invoke(this, new());
                }
            }

            /// <summary>
            /// The copy has no Updated subscribers. Enabled is set in the initializer, so nothing
            /// is raised to outside handlers during cloning.
            /// </summary>
            public ONVIFAlarmEvent Clone() => new() { Name = Name, Message = Message, AlarmID = AlarmID, Enabled = Enabled };
        }
    }
}
