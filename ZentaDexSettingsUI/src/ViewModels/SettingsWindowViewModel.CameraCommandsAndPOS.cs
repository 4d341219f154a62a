/*
 * Handles the camera command buttons, the Linux data-drive setup prompts and the POS
 * (point-of-sale) connection page of the settings window view model. The dialog handlers all
 * follow one pattern: build a child view model from the current settings, await ShowDialog, and
 * copy its result back and call SetDirty only when it returns OK. Every POS property reads and
 * writes through CurrentPOSConnectionSettings, which looks up the 1-based currentPOSConnection key
 * and falls back to a new, unstored object when the key is absent. InitializeData must run before
 * the POS properties are bound, because it fills and sorts the per-transport parser lists that
 * LoadParserTypes copies into the visible list.
 */
using System;
using ReactiveUI;
using Vigil.Avalonia.ViewModels;
using Vigil.Localization;
using System.Collections.ObjectModel;
using System.Reactive;
using System.Collections.Generic;
using ZentaDex.Settings.Configuration;
using ZentaDex.Net;
using System.Linq;
using System.Collections.Concurrent;
using System.Security.Cryptography;
using Vigil.Avalonia;
using ZentaDex.Settings.Configuration.CameraSetup;
using System.Runtime.InteropServices;
using ZentaDex.Settings.Configuration.EmailOverview;
using ZentaDex.Settings.Configuration.RelaysAlarms;
using ZentaDex.Settings.Configuration.COMPorts;
using ZentaDex.Settings.Support;
using ZentaDex.Settings.Capabilities;
using ZentaDex.Settings.Configuration.Users;
using ZentaDex.Settings.Configuration.OS;
using System.Net;
using ZentaDex.Settings.Configuration.Data;
using DynamicData;
using System.Text.Json;
using System.Net.Http;
using Avalonia.Threading;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Platform.Storage;
using System.IO;
using Google.Apis.Auth.OAuth2;
using Google.Apis.Services;
using Avalonia.Media;
using Avalonia.Input;
using Avalonia;
using Avalonia.Controls;

namespace ZentaDex.Settings.UI.ViewModels
{
    public partial class SettingsWindowViewModel : ViewModelBase
    {
        /// <summary>
        /// Shuffles the display order of the cameras without changing their channel order, then
        /// marks the settings dirty. It does nothing unless CanRandoChannelOrder is true.
        /// </summary>
        public void OnRandoChannelOrder()
        {
            if (CanRandoChannelOrder == true)
            {
                // The current selection is kept so the same camera is selected again once the
                // display list has been rebuilt.
                CameraItem origItem = selectedCameraItem;

                cameraItemsByDisplayOrder.Clear();

                // Items are drawn from a copy so that the removals below leave the channel-order
                // list untouched.
                List<CameraItem> curItems = new List<CameraItem>(cameraItemsByChannelOrder);

                while (curItems.Count > 0)
                {
                    Random rand = new Random();
                    // Each pass takes one random remaining item, so every camera is appended
                    // exactly once. With 3 items, Next(3) returns 0 to 2. After that item is
                    // removed, Next(2) picks from the two left, and the loop ends after 3 passes.
                    int randPos = rand.Next(curItems.Count);

                    cameraItemsByDisplayOrder.Add(curItems[randPos]);
                    curItems.RemoveAt(randPos);
                }

                UpdateChannelDisplayOrder();

                SetDirty();

                SelectedCameraItem = origItem;
            }
        }

        public void OnPushStillShotSettings()
        {
            ShowPushStillShotSettings();
        }

        /// <summary>
        /// When the camera is not yet a network camera, this switches it to one unless it is an
        /// analog channel that is currently recording, in which case the click does nothing. When
        /// it is already a network camera, it opens the network camera settings dialog instead.
        /// </summary>
        public void OnNetworkCameraSettings()
        {
            if (IsNetworkCamera == false)
            {
                if (IsAnalogChannel(currentCamera) != true || 
                    CurrentCameraSettings.IsRecording != true)
                {
                    IsNetworkCamera = true;
                    return;
                }
            }
            else
            {
                ShowNetworkCameraSettings(false, null);
            }
        }

        public void OnShowMotionSettings()
        {
            ShowMotionSettings();
        }

        public void OnDefaultMotionSettings()
        {
            // Both values come from freshly constructed settings objects, so they take the class
            // defaults rather than values stored elsewhere. Only PostMotionRecordSeconds is named
            // for the UI refresh.
            CurrentCameraSettings.RecordingModeSettings.MotionSettings = new VigilMotionSettings();
            CurrentCameraSettings.RecordingModeSettings.PostMotionRecordSeconds = new VigilRecordingModeSettings().PostMotionRecordSeconds;            
            RefreshUI("PostMotionRecordSeconds");
        }

        public void OnShowMotionAlarmMotionSettings()
        {
            ShowMotionAlarmMotionSettings();
        }
        
        public void OnShowMotionAlarmSettings()
        {
            ShowMotionAlarmSettings();
        }

        public void OnVideoLossEmailSettings()
        {
            ShowVideoLossEmailSettings(false);
        }

        public void OnRecordingSchedule()
        {
            EditRecordingSchedule();
        }

        public async void OnCameraControlAdvancedSettings()
        {
            ShowBusy(VigilLocalization.GetString("IDS_PLEASE_WAIT", "Please Wait", false, true, false, false), null);

            // The busy indicator covers only the capabilities request. It is closed before any
            // prompt or dialog appears.
            VigilCameraControlCapsEx caps = await server.GetCameraControlCapsEx(CurrentCameraSettings.CameraControlSettings.Type, CurrentCamera);

            CloseBusy();

            // A null result means no capabilities were returned. The advanced dialog needs them,
            // so the handler stops after reporting the error.
            if (caps == null)
            {                
                await Prompt(VigilLocalization.GetString("IDS_FAIL_LOAD_CAM_CONTROL_CAPS", "Failed to load camera control capabilities."), null, VigilMessageBox.Icon.Error, VigilMessageBox.Buttons.OK);
                return;
            }

            AdvancedCameraControlSettingsWindowViewModel context = new AdvancedCameraControlSettingsWindowViewModel(CurrentCameraSettings.CameraControlSettings, caps, IsCameraControlDigitalPTZ, settings);

            await ShowDialog(context);

            if (context.OK)
            {
                CurrentCameraSettings.CameraControlSettings = context.Settings;

                SetDirty();
            }
        }

        public async void OnDigitalPresets()
        {
            // Live video is paused while the presets dialog is open and resumed afterwards,
            // whether or not the dialog was confirmed.
            VideoPaused = true;

            DigitalPresetsWindowViewModel context = new DigitalPresetsWindowViewModel(CurrentCameraName, 
                                                                                      CurrentCameraSettings.DigitalPresets, 
                                                                                      CurrentCamera,
                                                                                      server,
                                                                                      VideoMaxFPS);

            await ShowDialog(context);

            if (context.OK)
            {
                CurrentCameraSettings.DigitalPresets = context.Presets;

                SetDirty();
            }

            VideoPaused = false;
        }

        public void OnEditRule()
        {
            EditSelectedAnalyticRule();
        }

        #region Drive Setup UI

        void InitializeConfigNewDevices()
        {
            NewDriverCandidates = caps.NewDriverCandidates;
        }

        /// <summary>
        /// Runs only for Linux servers. If a candidate entry contains a warning, the user is first
        /// offered a drive-registration clean-up. Declining it, or any exception during it, stops
        /// the whole drive setup. After a clean-up the candidate list is fetched again. Each
        /// candidate then gets two confirmation prompts before it is initialized, and a successful
        /// initialization is followed by a settings save and a reload of settings and caps.
        /// </summary>
        public async void InitializeDrives()
        {
            if (!caps.IsLinux) return;

            //When misconfiguration is detected it will show a warning
            int index;
            // index is the position of the first candidate entry that contains a warning, or -1
            // when there is none.
            bool hasWarning = ContainsWarning(out index);
            bool acceptedCleanUp = true;

            if (hasWarning)
            {
                try
                {
                    // The message shows the entry after the warning line, clamped to the last
                    // entry. With 3 entries and the warning at index 0, it shows entry 1. With the
                    // warning at index 2, Math.Min(3, 2) shows entry 2, the warning line itself.
                    string message = VigilLocalization.GetString("IDS_DRIVE_CLEAN_UP", "Detected misconfiguration drive registration.\n\n[XXX]\n\nDo you want to do a clean up?")
                        .Replace("[XXX]", NewDriverCandidates[Math.Min(index + 1, NewDriverCandidates.Count - 1)]);

                    VigilMessageBox.Result msgResult = await Prompt(message, null, VigilMessageBox.Icon.Warning, VigilMessageBox.Buttons.YesNo);

                    if (msgResult == VigilMessageBox.Result.Yes)
                    {
                        ShowBusy(VigilLocalization.GetString("IDS_PLEASE_WAIT", "Please Wait"), null);

                        // A null up-since time skips the clean-up without any message. The busy
                        // indicator is still closed below.
                        DateTime? upSince = await server.GetUpSince();

                        if (upSince != null)
                        {
                            //Server will clean up misconfigured drive and reboot automatically
                            if (await server.CleanUpDrives()) // this method will reboot server
                            {
                                message = VigilLocalization.GetString("IDS_DRIVE_CLEAN_UP_SUCCESS", "Drive registration clean up successfully.");
                                await Prompt(message, null, VigilMessageBox.Icon.Info, VigilMessageBox.Buttons.OK);
                            }
                            else
                            {
                                message = VigilLocalization.GetString("IDS_DRIVE_CLEAN_UP_FAIL", "Could not clean up drive registration.");
                                await Prompt(message, null, VigilMessageBox.Icon.Error, VigilMessageBox.Buttons.OK);
                            }
                        }

                        CloseBusy();
                    }
                    else
                    {
                        // Answering No counts as refusing the rest of the drive configuration, so
                        // the method returns before the candidates are listed.
                        acceptedCleanUp = false;
                    }
                }
                catch (Exception ex)
                {
                    // The busy indicator may still be open when the exception is thrown, so it is
                    // closed before the error prompt. The exception text is appended to the
                    // prompt.
                    CloseBusy();
                    await Prompt(VigilLocalization.GetString("IDS_DRIVE_CLEAN_UP_FAIL", "Could not clean up drive registration.") + "\n\n" + ex.Message, null, VigilMessageBox.Icon.Error, VigilMessageBox.Buttons.OK);
                    acceptedCleanUp = false;
                }
            }

            //if user doesn't want to clean up, it means he/she doesnt wan to proceed with the configuration
            if (acceptedCleanUp == false) return;

            //refresh the drives configured list, because server auto reboot
            if (hasWarning)
            {
                NewDriverCandidates.Clear();
                await server.GetNewDriveCandidates(NewDriverCandidates);
            }            

            // Each candidate is offered separately. A No at either prompt skips only that
            // candidate and moves on to the next one.
            foreach(string driver in NewDriverCandidates)
            {
                string message = VigilLocalization.GetString("IDS_INIT_NEW_DRIVER", "A new data drive was detected.\n\n[XXX]\n\nDo you want to initialize it?");

                VigilMessageBox.Result msgresult = await Prompt(message.Replace("[XXX]", driver), null, VigilMessageBox.Icon.Warning, VigilMessageBox.Buttons.YesNo);

                if (msgresult == VigilMessageBox.Result.Yes)
                {
                    message = VigilLocalization.GetString("IDS_ERASE_ALL_PARTITIONS", "All data will be erased for all partitions and server will be rebooted.\nDo you want to proceed?");

                    msgresult = await Prompt(message.Replace("[XXX]", driver), null, VigilMessageBox.Icon.Warning, VigilMessageBox.Buttons.YesNo);

                    if (msgresult == VigilMessageBox.Result.Yes)
                    {
                        ShowBusy(VigilLocalization.GetString("IDS_PLEASE_WAIT", "Please Wait"), null);                        

                        DateTime? upSince = await server.GetUpSince();

                        if (upSince != null)
                        {
                            if (await server.InitNewDriver(driver)) // this method will reboot server
                            {
                                CloseBusy();
                                //if succeeded
                                message = VigilLocalization.GetString("IDS_DRIVE_CONFIG_SUCCESS", "Drive successfully configured. Server will now reboot");
                                await Prompt(message, null, VigilMessageBox.Icon.Info, VigilMessageBox.Buttons.OK);

                                SetDirty();

                                // The paused state is saved so it can be restored after the save
                                // and reload. Pausing first keeps the video from refreshing while
                                // the server reboots.
                                bool saveVideoPaused = VideoPaused;
                                VideoPaused = true;

                                bool saved = await SaveSettings(); // causes server to reboot

                                if (saved == true)
                                {
                                    // The save succeeded, so the general and per-area dirty flags
                                    // are cleared to match the server state.
                                    IsDirty = false;

                                    VigilConnectSettingsDirty = false;
                                    AudioRecordingDevicesDirty = false;

                                    // Setting VideoEnabled to false and back to its old value
                                    // forces a change of that property, even though the final
                                    // value is the same.
                                    bool videoEnabled = VideoEnabled;
                                    VideoEnabled = false;
                                    VideoEnabled = videoEnabled;

                                    ZentaDexService.GetSettingsResult settingsResult = await server.GetSettings();

                                    // The server's settings and caps are reloaded after the
                                    // reboot. Empty objects replace missing parts of the result,
                                    // so later reads of settings and caps do not meet null.
                                    settings = settingsResult.Settings == null ? new VigilConfigurationRoot() : settingsResult.Settings;
                                    caps = settingsResult.Caps == null ? new ZentaDexCaps() : settingsResult.Caps;
                                }

                                VideoPaused = saveVideoPaused; // this will refresh video                          
                            }
                            else
                            {
                                //if failed
                                message = VigilLocalization.GetString("IDS_DRIVE_CONFIG_FAIL", "Could not configure drive.");

                                await Prompt(message, null, VigilMessageBox.Icon.Error, VigilMessageBox.Buttons.OK);
                            }
                        }
                    }

                    // This close runs on every path after the first Yes: after a No at the second
                    // prompt, a null up-since time, or a failed initialization. On the success
                    // path it follows the earlier close.
                    CloseBusy();
                }
            }
        }

        /// <summary>
        /// Matching is case-insensitive through ToUpper, and only the first matching entry is
        /// reported.
        /// </summary>
        bool ContainsWarning(out int index)
        {
            for (int i = 0; i < NewDriverCandidates.Count; i++)
                if (NewDriverCandidates[i].ToUpper().Contains("WARNING")) { index = i; return true; }
            index = -1; return false;
        }

        #endregion Drive Setup UI

        #region POS Setup

        /// <summary>
        /// When the current connection has no entry, or its entry is null, every read returns a new
        /// default object that is not stored. Writes made to it are therefore lost until
        /// POSConnectionEnabled creates a real entry. For example, a disabled connection 5 always
        /// shows default values.
        /// </summary>
        VigilPOSConnectionSettings CurrentPOSConnectionSettings => settings.Data.POSConnectionSettings.TryGetValue(currentPOSConnection, out var connectionSettings) && connectionSettings != null ? connectionSettings : new VigilPOSConnectionSettings();

        /// <summary>
        /// Builds the fixed lists behind the POS page. The order matters: the parser lists must be
        /// filled and sorted before LoadParserTypes copies one of them, and the COM port and
        /// interface lists must exist before RefreshPOSConnectionUI selects from them.
        /// </summary>
        private void InitializeData()
        {
            POSConnections.Clear();

            // The 256 names "Connection 1" to "Connection 256" line up with POSConnectionIndex 0
            // to 255, which maps to currentPOSConnection keys 1 to 256.
            for (int i = 1; i <= 256; i++)
            {
                POSConnections.Add($"{VigilLocalization.GetString("IDS_TERMINAL", "Connection")} {i}");
            }

            POSConnectionTypes.Clear();

            // A position in this list is read as the connection type's enum value minus one, in
            // POSConnectionType and GetDefaultPOSLoggingPath. This order must therefore follow the
            // enum's numbering: Serial, then TCP server, then UDP listener.
            POSConnectionTypes.Add(VigilLocalization.GetString("IDS_SERIAL", "Serial"));
            POSConnectionTypes.Add(VigilLocalization.GetString("IDS_IP_SERVER", "IP Server"));
            POSConnectionTypes.Add(VigilLocalization.GetString("IDS_UDP_LISTENER", "UDP Listener"));

            posSerialParserTypes.Clear();
            foreach (int id in caps.POSParserTypesSerial.Keys)
            {
                posSerialParserTypes.Add(new POSTypeItem { ID = id, Name = caps.POSParserTypesSerial[id] });
            }

            posTCPParserTypes.Clear();
            foreach (int id in caps.POSParserTypesTCPServer.Keys)
            {
                posTCPParserTypes.Add(new POSTypeItem { ID = id, Name = caps.POSParserTypesTCPServer[id] });
            }

            posUDPParserTypes.Clear();
            foreach (int id in caps.POSParserTypesUDPListener.Keys)
            {
                posUDPParserTypes.Add(new POSTypeItem { ID = id, Name = caps.POSParserTypesUDPListener[id] });
            }

            // Each list is sorted by display name with string.CompareTo, which compares
            // culture-sensitively, so the dropdown order does not depend on the parser IDs.
            posSerialParserTypes.Sort((POSTypeItem a, POSTypeItem b) => { return a.Name.CompareTo(b.Name); });
            posTCPParserTypes.Sort((POSTypeItem a, POSTypeItem b) => { return a.Name.CompareTo(b.Name); });
            posUDPParserTypes.Sort((POSTypeItem a, POSTypeItem b) => { return a.Name.CompareTo(b.Name); });

            posLocalInterfaceItems.Clear();
            // The Default entry has no address, so it is the fallback selection for any stored
            // interface address that matches no listed IP.
            posLocalInterfaceItems.Add(new POSLocalInterfaceItem { Name = VigilLocalization.GetString("IDS_DEFAULT", "Default") });

            foreach(string ip in GetServerIPAddresses())
            {
                posLocalInterfaceItems.Add(new POSLocalInterfaceItem { Name = ip, Address = ip });
            }

            posCOMPortItems.Clear();
            foreach(VigilCOMPort comPort in settings.COMPorts.COMPorts)
            {
                posCOMPortItems.Add(new POSCOMPortItem { COMPort = comPort });
            }

            LoadParserTypes(CurrentPOSConnectionSettings.ConnectionType);

            InitializePOSIgnoreFieldItems();
            InitializePOSCurrencySymbolItems();
            InitializePOSAlarmRelayItems();

            RefreshPOSConnectionUI();
        }

        private void InitializePOSIgnoreFieldItems()
        {
            posIgnoreFieldItems.Clear();

            foreach (VigilPOSIgnoreText ignore in settings.Data.POSIgnoreFields)
            {
                posIgnoreFieldItems.Add(new POSIgnoreFieldItem { POSIgnoreText = ignore });
            }

            RefreshUI(nameof(POSIgnoreFieldItems));
        }

        private void InitializePOSCurrencySymbolItems()
        {
            posCurrencySymbolItems.Clear();

            string systemCurrencyName = VigilLocalization.GetString("IDS_SYSTEM", "System") + " (" + caps.SystemCurrencySymbol + ")";

            posCurrencySymbolItems.Add(new POSCurrencySymbolItem { Name = systemCurrencyName });

            posCurrencySymbolItems.Add(new POSCurrencySymbolItem { Name = "$", Symbol ="$" });
            posCurrencySymbolItems.Add(new POSCurrencySymbolItem { Name = "€", Symbol = "€" });
            posCurrencySymbolItems.Add(new POSCurrencySymbolItem { Name = "£", Symbol = "£" });
            posCurrencySymbolItems.Add(new POSCurrencySymbolItem { Name = "kr", Symbol = "kr" });

            RefreshUI(nameof(POSCurrencySymbolItems));
            RefreshUI(nameof(SelectedPOSCurrencySymbolItem));
        }

        private void InitializePOSAlarmRelayItems()
        {
            posAlarmRelayItems.Clear();

            // Relay indexes are numbered continuously across all DIO devices. For example, devices
            // with 2 and 3 outputs give indexes 1, 2 and then 3, 4, 5.
            posAlarmRelayItems.Add(new POSAlarmRelayItem { Name = VigilLocalization.GetString("IDS_NONE", "None") }); // index 0 is none

            int i = 1; // index 0 is none. so start at index 1
            foreach(VigilDIODevice dio in settings.RelaysAlarms.DIODevices)
            {
                foreach(string name in dio.OutputNames)
                {
                    posAlarmRelayItems.Add(new POSAlarmRelayItem { Name = name, Index = i});

                    i++;
                }
            }

            // Selects the relay whose index equals the connection's AlarmOutputRelay, or the None
            // entry when no relay matches.
            SelectedPOSAlarmRelayItem = posAlarmRelayItems.FirstOrDefault(i => i.Index == CurrentPOSConnectionSettings.AlarmOutputRelay) ?? posAlarmRelayItems.First();            
        }

        /// <summary>
        /// Fills the visible parser list from the list for the given transport. TCPServer and
        /// UDPListener have their own lists, and any other value, SerialPort included, uses the
        /// serial list.
        /// </summary>
        private void LoadParserTypes(EnumPOSConnectionType connectionType)
        {
            posParserTypeItems.Clear();

            IList<POSTypeItem> destItems = posParserTypeItems;

            IList<POSTypeItem> sourceItems;

            switch (connectionType)
            {
                case EnumPOSConnectionType.TCPServer: sourceItems = posTCPParserTypes; break;
                case EnumPOSConnectionType.UDPListener: sourceItems = posUDPParserTypes; break;
                default: sourceItems = posSerialParserTypes; break;
            }

            destItems.AddRange(sourceItems);
        }

        private string GetDefaultPOSLoggingPath()
        {
            // Builds a log file name from the connection number, the transport name and the parser
            // name. For example, connection 3 over TCP with parser "A/B" gives "Connection 3_IP
            // Server_AorB.log". An unknown parser ID leaves the parser segment empty.
            string connectionTypeName = POSConnectionTypes[(int)CurrentPOSConnectionSettings.ConnectionType - 1];

            string parserName = "";

            switch (CurrentPOSConnectionSettings.ConnectionType)
            {
                case EnumPOSConnectionType.SerialPort:
                    caps.POSParserTypesSerial.TryGetValue(CurrentPOSConnectionSettings.POSType, out parserName);
                    break;
                case EnumPOSConnectionType.TCPServer:
                    caps.POSParserTypesTCPServer.TryGetValue(CurrentPOSConnectionSettings.POSType, out parserName);
                    break;
                case EnumPOSConnectionType.UDPListener:
                    caps.POSParserTypesUDPListener.TryGetValue(CurrentPOSConnectionSettings.POSType, out parserName);
                    break;
            }

            string name = $"Connection {currentPOSConnection}_{connectionTypeName}_{parserName}.log";

            // A "/" in a parser name would act as a path separator, so it is replaced with the
            // word "or".
            name = name.Replace("/", "or");

            // The file is placed in the Logs folder under the caps install path, using the
            // separator that matches the server's operating system.
            return Path.Combine(caps.VigilFolderPathX86, server.IsLinux ? "Logs/" + name : "Logs\\" + name);
        }

        /// <summary>
        /// Edits the POS email settings together with the recipients whose notification type is POS
        /// transaction setup. When disableOnCancel is true and the dialog is cancelled, POS email
        /// is switched off.
        /// </summary>
        private async void ShowPOSEmailSettings(bool disableOnCancel)
        {
            List<VigilEmailRecipient> recipients = settings.EmailOverview.EmailRecipients.Where(m => m.NotificationType == EnumEmailNotificationType.POSTransactionSetup).ToList();

            EmailSettingsWindowViewModel context = new EmailSettingsWindowViewModel(
                                                                                       settings.Data.POSEmailSettings,
                                                                                       recipients,
                                                                                       EnumEmailNotificationType.POSTransactionSetup,
                                                                                       -1, -1,
                                                                                       settings.EmailOverview.DefaultEmailFriendlyName,
                                                                                       settings.EmailOverview.DefaultEmailAddress,
                                                                                       false);

            await ShowDialog(context);

            if (context.OK == true)
            {
                settings.Data.POSEmailSettings = context.Settings;

                // All POS recipients are replaced by the dialog's list. Each address not yet in
                // the master list is added to it once.
                settings.EmailOverview.EmailRecipients.RemoveAll(m => m.NotificationType == EnumEmailNotificationType.POSTransactionSetup);
                
                foreach(VigilEmailRecipient recipient in context.EmailRecipients)
                {
                    if (settings.EmailOverview.EmailMasterList.Contains(recipient.Address) == false)                        
                        settings.EmailOverview.EmailMasterList.Add(recipient.Address);

                    settings.EmailOverview.EmailRecipients.Add(recipient);
                }

                SetDirty();
            }
            else if (disableOnCancel == true)
            {
                POSEmailEnabled = false;
            }
        }

        public void EditSelectedPOSIgnoreFieldItem()
        {
            if (selectedPOSIgnoreFieldItem != null)
                EditPOSIgnoreField(selectedPOSIgnoreFieldItem);
        }

        /// <summary>
        /// A null ignoreItem means a new entry is being added. An edited entry keeps its position
        /// in the list, and a new entry goes at the end.
        /// </summary>
        private async void EditPOSIgnoreField(POSIgnoreFieldItem? ignoreItem)
        {
            POSIgnoreFieldWindowViewModel context = new POSIgnoreFieldWindowViewModel(ignoreItem?.POSIgnoreText);

            await ShowDialog(context);

            if (context.OK == true)
            {
                // The duplicate check compares Field and Text. It excludes the entry being edited
                // by reference, so saving an entry without changes does not count as a duplicate.
                if (settings.Data.POSIgnoreFields.Any(i => i.Field == context.Settings.Field &&
                                                           i.Text == context.Settings.Text &&
                                                           i != ignoreItem?.POSIgnoreText))
                {
                    await Prompt(VigilLocalization.GetString("IDS_ERRSERVEREXISTS", "An entry for the supplied description already exists. Please provide a unique description"), null, VigilMessageBox.Icon.Info, VigilMessageBox.Buttons.OK);
                    return;
                }

                int index;

                if (ignoreItem != null)
                {
                    settings.Data.POSIgnoreFields.Remove(ignoreItem.POSIgnoreText);
                    // The index is taken before removal so that the replacement is inserted at the
                    // same position.
                    index = posIgnoreFieldItems.IndexOf(ignoreItem);
                    posIgnoreFieldItems.RemoveAt(index);
                }
                else
                {
                    index = posIgnoreFieldItems.Count;
                }

                settings.Data.POSIgnoreFields.Add(context.Settings);
                posIgnoreFieldItems.Insert(index, new POSIgnoreFieldItem { POSIgnoreText = context.Settings });
                SetDirty();
            }
        }

        private List<string> GetServerIPAddresses()
        {
            List<string> ips = new List<string>();

            foreach(NetworkInterface net in settings.OSSettings.NetworkInterfaceSettings)
            {
                ips.Add(net.IPAddress);
            }

            return ips;
        }

        /// <summary>
        /// Re-reads the current connection into the UI and raises change notifications for every
        /// POS property, with RefreshingUI held true while that happens.
        /// </summary>
        private void RefreshPOSConnectionUI()
        {
            RefreshingUI = true;

            // The backing field is assigned directly because the SelectedPOSCOMPortItem setter
            // calls SetDirty. The value is null when the stored port is not in the list.
            selectedCOMPortItem = posCOMPortItems.FirstOrDefault(c => c.COMPort.Number == CurrentPOSConnectionSettings.COMPort);

            InitializePOSAlarmRelayItems();

            RefreshUI(new HashSet<string>()
            {
                nameof(POSConnectionEnabled),
                nameof(POSConnectionType),
                nameof(POSParserTypes),
                nameof(POSParserType),
                nameof(POSSerialSettingsAvailable),
                nameof(POSTCPSettingsAvailable),
                nameof(POSUDPSettingsAvailable),
                nameof(POSCOMPortItems),
                nameof(SelectedPOSCOMPortItem),
                nameof(POSIPPort),
                nameof(POSMulticastAddress),
                nameof(SelectedPOSLocalInterfaceItem),
                nameof(POSLoggingEnabled),
                nameof(POSLoggingPath),
                nameof(POSAlarmEnabled),
                nameof(POSAlarmDwellTime),
                nameof(POSOutputRelayAvailable),
                nameof(POSAlarmTriggerEnabled),
                nameof(POSAlarmTriggerIndex)                
            });

            RefreshingUI = false;
        }

        /// <summary>
        /// Converts between the 0-based dropdown index and the 1-based connection key, so index 0
        /// is connection 1. The parser list is reloaded for the new connection's type before the UI
        /// refresh reads from it.
        /// </summary>
        public int POSConnectionIndex { get => currentPOSConnection - 1; set { currentPOSConnection = value + 1; LoadParserTypes(CurrentPOSConnectionSettings.ConnectionType); RefreshPOSConnectionUI(); } }

        /// <summary>
        /// Enabling a connection with no entry stores a new entry first, so the later writes land
        /// in the dictionary, and then fills in the first parser, the first COM port and the
        /// default log path. Disabling removes the entry, so the connection's earlier values are
        /// gone. Re-enabling it always starts again from these defaults.
        /// </summary>
        public bool POSConnectionEnabled
        {
            get => CurrentPOSConnectionSettings.Enabled;
            set
            {
                if (value)
                {
                    if (settings.Data.POSConnectionSettings.ContainsKey(currentPOSConnection) == false)
                    {
                        settings.Data.POSConnectionSettings[currentPOSConnection] = new VigilPOSConnectionSettings();

                        if (CurrentPOSConnectionSettings.POSType == 0 && POSParserTypes.Count > 0)
                            CurrentPOSConnectionSettings.POSType = POSParserTypes[0].ID;

                        if (CurrentPOSConnectionSettings.COMPort == 0 && COMPorts.Count > 0)
                            CurrentPOSConnectionSettings.COMPort = COMPorts[0].Number;

                        CurrentPOSConnectionSettings.LoggingPath = GetDefaultPOSLoggingPath();
                    }
                }
                else
                    settings.Data.POSConnectionSettings.Remove(currentPOSConnection);

                CurrentPOSConnectionSettings.Enabled = value;
                                    
                SetDirty();
                RefreshPOSConnectionUI();
            }
        }

        public ObservableCollection<POSTypeItem> POSParserTypes => posParserTypeItems;

        /// <summary>
        /// The dropdown index is the enum value minus one. Setting the same type again does
        /// nothing. On a real change, the type is stored before the first parser is chosen, so the
        /// log path computed through the POSParserType setter already uses the new transport.
        /// </summary>
        public int POSConnectionType
        { 
            get => (int)CurrentPOSConnectionSettings.ConnectionType - 1; 
        
            set
            {
                EnumPOSConnectionType type = (EnumPOSConnectionType)(value + 1);
                if (type != CurrentPOSConnectionSettings.ConnectionType)
                {
                    LoadParserTypes((EnumPOSConnectionType)(value + 1));

                    CurrentPOSConnectionSettings.ConnectionType = (EnumPOSConnectionType)(value + 1);
                    // When the new transport has no parsers, the POSParserType setter receives a
                    // new, empty item and stores its ID.
                    POSParserType = posParserTypeItems.Count > 0 ? posParserTypeItems[0] : new POSTypeItem();

                    CurrentPOSConnectionSettings.LoggingPath = GetDefaultPOSLoggingPath();

                    SetDirty();
                    RefreshPOSConnectionUI();
                }
            }
        }

        /// <summary>
        /// A stored ID that is not in the current list is shown as the first parser without being
        /// written back. The value is null when the list is empty.
        /// </summary>
        public POSTypeItem POSParserType
        {
            get 
            {
                POSTypeItem parser = POSParserTypes.FirstOrDefault(p => p.ID == CurrentPOSConnectionSettings.POSType);

                if (parser == null && POSParserTypes.Count > 0)
                    parser = POSParserTypes[0];

                return parser; 
            }
        
            set 
            { 
                if (value != null)
                {
                    CurrentPOSConnectionSettings.POSType = value.ID;

                    CurrentPOSConnectionSettings.LoggingPath = GetDefaultPOSLoggingPath();

                    SetDirty();

                    RefreshUI(nameof(POSLoggingPath));
                }
            }
        }

        public bool POSSerialSettingsAvailable => CurrentPOSConnectionSettings.ConnectionType == EnumPOSConnectionType.SerialPort;

        public bool POSTCPSettingsAvailable => CurrentPOSConnectionSettings.ConnectionType == EnumPOSConnectionType.TCPServer || CurrentPOSConnectionSettings.ConnectionType == EnumPOSConnectionType.UDPListener;

        public bool POSUDPSettingsAvailable => CurrentPOSConnectionSettings.ConnectionType == EnumPOSConnectionType.UDPListener;

        public ObservableCollection<POSCOMPortItem> POSCOMPortItems => posCOMPortItems;

        public POSCOMPortItem SelectedPOSCOMPortItem 
        { 
            get => selectedCOMPortItem;
        
            set 
            {
                // A null selection is kept in the field but leaves the stored COM port unchanged.
                selectedCOMPortItem = value; 

                if (value != null)
                {
                    CurrentPOSConnectionSettings.COMPort = value.COMPort.Number;
                    SetDirty();
                }
            }
        }

        /// <summary>
        /// One field serves two ports: a TCP server connection uses IPPort, and every other type
        /// uses UDPPort.
        /// </summary>
        public int POSIPPort
        {
            get => CurrentPOSConnectionSettings.ConnectionType == EnumPOSConnectionType.TCPServer ? CurrentPOSConnectionSettings.IPPort : CurrentPOSConnectionSettings.UDPPort;
        
            set
            {
                if (CurrentPOSConnectionSettings.ConnectionType == EnumPOSConnectionType.TCPServer)
                    CurrentPOSConnectionSettings.IPPort = value;
                else
                    CurrentPOSConnectionSettings.UDPPort = value;

                SetDirty();
            }
        }

        public string POSMulticastAddress
        {
            get => CurrentPOSConnectionSettings.MulticastAddress;
            
            set 
            { 
                CurrentPOSConnectionSettings.MulticastAddress = value;
                SetDirty();
            }
        }

        public ObservableCollection<POSLocalInterfaceItem> POSLocalInterfaceItems => posLocalInterfaceItems;

        /// <summary>
        /// Returns the interface whose address matches the stored one, or the first entry (Default)
        /// when none matches. It returns null only when the list is empty. Choosing Default stores
        /// an empty address.
        /// </summary>
        public POSLocalInterfaceItem SelectedPOSLocalInterfaceItem
        {
            get 
            {
                if (posLocalInterfaceItems.Count > 0)
                {
                    return posLocalInterfaceItems.FirstOrDefault(i => i.Address == CurrentPOSConnectionSettings.InterfaceAddress) ?? posLocalInterfaceItems.First();
                }

                return null;
            }
        
            set 
            {
                CurrentPOSConnectionSettings.InterfaceAddress = value?.Address ?? "";
                SetDirty();
            }
        }

        public bool POSLoggingEnabled
        {
            get => CurrentPOSConnectionSettings.LoggingEnabled; 

            set { CurrentPOSConnectionSettings.LoggingEnabled = value; SetDirty(); RefreshUI(nameof(POSLoggingEnabled)); }
        }

        /// <summary>
        /// For a server that is not Linux, reading the path converts every "/" to "\" and writes
        /// the result back into the settings without SetDirty. For example, "Logs/x.log" is stored
        /// and shown as "Logs\x.log".
        /// </summary>
        public string POSLoggingPath
        {
            get
            {
                if (server.IsLinux == false)
                {
                    if (CurrentPOSConnectionSettings.LoggingPath.Contains('/'))
                    {
                        CurrentPOSConnectionSettings.LoggingPath = CurrentPOSConnectionSettings.LoggingPath.Replace("/", "\\");
                    }
                    return CurrentPOSConnectionSettings.LoggingPath;
                }

                return CurrentPOSConnectionSettings.LoggingPath;
            }
            set { CurrentPOSConnectionSettings.LoggingPath = value; SetDirty(); RefreshUI(nameof(POSLoggingPath)); }
        }

        #endregion POS Setup

    }
}
