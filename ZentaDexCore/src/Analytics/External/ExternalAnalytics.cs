/*
 * Loads external analytics device definitions and their rule mappings from the local machine
 * registry, keeps one event-listening client per enabled device, and writes edited definitions
 * back. StartAllDevices first tears down any running clients and reloads the device table. It then
 * starts a client for each enabled device whose linked IP camera is enabled, and runs
 * CheckEventListeners, which restarts stopped clients and publishes which cameras report an
 * onboard licence. The listener table is only touched under eventListenersLock, while the device
 * table is replaced whole by StartAllDevices and SaveDevices. Static helpers map device types to
 * capability descriptions, fetch rule names from a device, and reconcile a device's rules with the
 * video analytics rule set, while RuleMap holds one mapping and converts it to and from request
 * and parser fields.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using ATLEXTERNALANALYTICSLib;
using ATLVIGILLib;
using Serilog;
using ZentaDex.Core.Utils;
using ATLREQUESTLib;
using ATLPARSERLib;
using Vigil.PInvoke;
using ATLIPCAMERALib;
using Vigil.Utils;

namespace ZentaDex.Core.Analytics.External
{
    class ExternalAnalytics
    {
        readonly ZentaDexContext serverContext;

        /// <summary>
        /// Set by StartAllDevices and cleared by StopAllDevices; StopAllDevices does nothing while
        /// it is false, so calling it twice or before any start has no effect.
        /// </summary>
        bool started;

        /// <summary>
        /// Device definitions keyed by each device's Key value; not guarded by the lock, and
        /// replaced whole by StartAllDevices (from the registry) and SaveDevices (from the caller).
        /// </summary>
        Dictionary<string, AnalyticsDevice> devices = new Dictionary<string, AnalyticsDevice>();
        /// <summary>
        /// Running clients keyed by device Key; a device has an entry only if StartEventListener
        /// created one, so disabled devices never appear here.
        /// </summary>
        readonly Dictionary<string, ExternalAnalyticsClient> eventListeners = new Dictionary<string, ExternalAnalyticsClient>();
        readonly object eventListenersLock = new object();

        public ExternalAnalytics(ZentaDexContext serverContext)
        {
            this.serverContext = serverContext;
        }

        public void StartAllDevices()
        {
            // Stopping first means a repeated call replaces every client instead of leaving the
            // earlier ones listening alongside new ones.
            StopAllDevices();

            devices = GetDevices();

            foreach (AnalyticsDevice device in devices.Values)
            {
                // Camera numbers are 1-based while the IP camera settings are indexed from 0, so
                // camera 5 reads settings slot 4; both the device and its camera must be enabled
                // for a client to start.
                if (device.Enabled && serverContext.Settings.get_IPCameraSettings(device.VigilCameraNumber - 1).bEnable != 0)
                    StartEventListener(device.Key);
            }

            started = true;

            Log.Information("External Analytics started.");

            // Runs one check immediately, which also refreshes the onboard licence flags for every
            // camera slot.
            CheckEventListeners(true);
        }

        public void StopAllDevices()
        {
            if (started)
            {
                lock (eventListenersLock)
                {
                    // Each client is told to stop before the table is emptied, so no client leaves
                    // the table while still running.
                    foreach (ExternalAnalyticsClient client in eventListeners.Values)
                        client.StopEventListener();

                    eventListeners.Clear();
                }

                started = false;
                Log.Information("External Analytics stopped.");
            }
        }

        /// <summary>
        /// Each subkey under the Cameras key is one device, with a Rules subkey holding one subkey
        /// per rule; missing values fall back to the defaults given inline, for example ports 80
        /// and 443 and Enabled true.
        /// </summary>
        public static Dictionary<string, AnalyticsDevice> GetDevices()
        {
            var devices = new Dictionary<string, AnalyticsDevice>();

            foreach (string deviceKey in RegistryUtil.GetSubKeyNames(RegistryHive.LocalMachine, @"SOFTWARE\ZENLELIX Tech\ExternalAnalytics\Cameras")!)
            {
                string deviceRegKey = @"SOFTWARE\ZENLELIX Tech\ExternalAnalytics\Cameras\" + deviceKey;

                var device = new AnalyticsDevice()
                {
                    Key = RegistryUtil.ReadStringValue(RegistryHive.LocalMachine, deviceRegKey, "Key", "")!,
                    DeviceType = (eAnalyticsDeviceType)RegistryUtil.ReadIntValue(RegistryHive.LocalMachine, deviceRegKey, "CameraType", 0)!,
                    VigilCameraNumber = RegistryUtil.ReadIntValue(RegistryHive.LocalMachine, deviceRegKey, "VigilCameraNumber", 0)!,
                    HTTPPort = RegistryUtil.ReadIntValue(RegistryHive.LocalMachine, deviceRegKey, "HTTPPort", 80)!,
                    HTTPSPort = RegistryUtil.ReadIntValue(RegistryHive.LocalMachine, deviceRegKey, "HTTPSPort", 443)!,
                    UseHTTPS = RegistryUtil.ReadBoolValue(RegistryHive.LocalMachine, deviceRegKey, "UseHTTPS", false)!,
                    Username = RegistryUtil.ReadStringValue(RegistryHive.LocalMachine, deviceRegKey, "Username", "")!,
                    Password = RegistryUtil.ReadEncryptedStringValue(RegistryHive.LocalMachine, deviceRegKey, "Password", "")!,
                    Enabled = RegistryUtil.ReadBoolValue(RegistryHive.LocalMachine, deviceRegKey, "Enabled", true)!,
                    VigilFrameDelay = RegistryUtil.ReadIntValue(RegistryHive.LocalMachine, deviceRegKey, "VigilFrameDelay", 1)!,
                    CollectCounters = RegistryUtil.ReadBoolValue(RegistryHive.LocalMachine, deviceRegKey, "CollectCounters", false)!,
                    DisplayCountersInVigil = RegistryUtil.ReadBoolValue(RegistryHive.LocalMachine, deviceRegKey, "DisplayCountersInVigil", false)!,
                    AlarmEventSendDelay = RegistryUtil.ReadIntValue(RegistryHive.LocalMachine, deviceRegKey, "AlarmEventSendDelay", 0)!,
                    CollectStatistics = RegistryUtil.ReadBoolValue(RegistryHive.LocalMachine, deviceRegKey, "CollectStatistics", false)!,
                    CollectedDataIsPrivate = RegistryUtil.ReadBoolValue(RegistryHive.LocalMachine, deviceRegKey, "CollectedDataIsPrivate", false)!,
                    DataURL = RegistryUtil.ReadStringValue(RegistryHive.LocalMachine, deviceRegKey, "DataURL", "")!
                };

                foreach (string ruleKey in RegistryUtil.GetSubKeyNames(RegistryHive.LocalMachine, deviceRegKey + @"\Rules")!)
                {
                    string ruleRegKey = deviceRegKey + @"\Rules\" + ruleKey;

                    // Unlike the RuleMap constructor, a stored rule with no Enabled or Silent
                    // value is read as false.
                    RuleMap rule = new RuleMap()
                    {
                        Name = RegistryUtil.ReadStringValue(RegistryHive.LocalMachine, ruleRegKey, "Name", "")!,
                        VigilRuleID = RegistryUtil.ReadIntValue(RegistryHive.LocalMachine, ruleRegKey, "VigilRuleID", 0)!,
                        Enabled = RegistryUtil.ReadBoolValue(RegistryHive.LocalMachine, ruleRegKey, "Enabled", false)!,
                        Silent = RegistryUtil.ReadBoolValue(RegistryHive.LocalMachine, ruleRegKey, "Silent", false)!,
                        IsPrivate = RegistryUtil.ReadBoolValue(RegistryHive.LocalMachine, ruleRegKey, "IsPrivate", false)!
                    };

                    // Read separately so that a missing value falls back to the RuleMap
                    // constructor's DisplayOption of 1 rather than a fixed literal.
                    rule.DisplayOption = RegistryUtil.ReadIntValue(RegistryHive.LocalMachine, ruleRegKey, "DisplayOption", rule.DisplayOption)!;

                    device.AddRule(rule);
                }

                // The dictionary is keyed by the stored Key value, not the subkey name, so two
                // subkeys holding the same Key leave only the one read last.
                devices[device.Key] = device;
            }

            return devices;
        }

        /// <summary>
        /// Describes what a device type supports; flags not set in a case keep the DeviceProperties
        /// defaults, and a type with no case here, such as INVALID, returns an object with only
        /// defaults.
        /// </summary>
        public static DeviceProperties GetDeviceProperties(eAnalyticsDeviceType deviceType)
        {
            var props = new DeviceProperties();

            switch (deviceType)
            {
                case eAnalyticsDeviceType.VIDEOIQ_CES:
                    props.DeviceType = deviceType;
                    props.DeviceName = "VideoIQ";
                    props.DeviceNameShort = "VideoIQ";
                    props.VigilIPCameraType = EnumIPCameraType.IP_VIDEOIQ;
                    props.SupportsDelayFrame = true;
                    props.SupportsHTTP = true;
                    props.SupportsHTTPS = true;
                    props.SupportsPassword = true;
                    props.SupportsUsername = true;
                    props.SupportsVideo = true;
                    props.SupportsManualRules = true;
                    break;

                // The paired types share capabilities and the IP camera type, and differ only in
                // their display names.
                case eAnalyticsDeviceType.VISIXIPA_UDP:
                case eAnalyticsDeviceType.VISIXIPA_LOGIC:
                    props.DeviceType = deviceType;
                    props.DeviceName = (deviceType == eAnalyticsDeviceType.VISIXIPA_LOGIC) ? "belbeTec VISIX-IP-A" : "UDP Technology";
                    props.DeviceNameShort = (deviceType == eAnalyticsDeviceType.VISIXIPA_LOGIC) ? "belbeTec VISIX-IP-A" : "UDP";
                    props.VigilIPCameraType = EnumIPCameraType.IP_VISIXIP_A;
                    props.SupportsCounters = true;
                    props.SupportsHTTP = true;
                    props.SupportsPassword = true;
                    props.SupportsStatistics = true;
                    props.SupportsUsername = true;
                    props.SupportsVideo = true;
                    break;

                case eAnalyticsDeviceType.CROSSPOINT_SENTECH:
                    props.DeviceType = deviceType;
                    props.DeviceName = "SenTech Cross Point";
                    props.DeviceNameShort = "CrossPoint";
                    // Gets -1 cast to the camera enum instead of a named camera type, and unlike
                    // the other cases sets no HTTP, credential or video support.
                    props.VigilIPCameraType = (EnumIPCameraType)(-1);
                    props.SupportsCounters = true;
                    props.SupportsDataURL = true;
                    break;

                case eAnalyticsDeviceType.VISIXIP_LOGIC:
                case eAnalyticsDeviceType.VISIXIP_HIK:
                    props.DeviceType = deviceType;
                    props.DeviceName = (deviceType == eAnalyticsDeviceType.VISIXIP_LOGIC) ? "belbeTec VISIX-IP" : "Hikvision";
                    props.DeviceNameShort = (deviceType == eAnalyticsDeviceType.VISIXIP_LOGIC) ? "belbeTec VISIX-IP" : "Hik";
                    props.VigilIPCameraType = EnumIPCameraType.IP_VISIXIP;
                    props.SupportsCounters = true;
                    props.SupportsHTTP = true;
                    props.SupportsPassword = true;
                    props.SupportsStatistics = true;
                    props.SupportsUsername = true;
                    props.SupportsVideo = true;
                    break;

                case eAnalyticsDeviceType.VISIXIPB_CPRO:
                case eAnalyticsDeviceType.VISIXIPB_LOGIC:
                    props.DeviceType = deviceType;
                    props.DeviceName = (deviceType == eAnalyticsDeviceType.VISIXIPB_LOGIC) ? "belbeTec VISIX-IP-B" : "Cpro Technology";
                    props.DeviceNameShort = (deviceType == eAnalyticsDeviceType.VISIXIPB_LOGIC) ? "belbeTec VISIX-IP-B" : "Cpro";
                    props.VigilIPCameraType = EnumIPCameraType.IP_VISIXIPB;
                    props.SupportsCounters = true;
                    props.SupportsHTTP = true;
                    props.SupportsPassword = true;
                    props.SupportsStatistics = true;
                    props.SupportsUsername = true;
                    props.SupportsVideo = true;
                    break;
            }

            return props;
        }

        /// <summary>
        /// Does nothing when no clients exist, and stops all local clients instead when the bridge
        /// process is running. Otherwise every enabled device that has a client is visited: a
        /// stopped client is restarted, and a running one is counted as licensed when
        /// updateLicenses is true and it reports an onboard licence.
        /// </summary>
        public void CheckEventListeners(bool updateLicenses)
        {
            ExternalAnalyticsClient? client;

            lock (eventListenersLock)
            {
                // An empty table means no client was started, so there is nothing to check or
                // license.
                if (eventListeners.Count == 0)
                    return;
            }

            if (IsVigilAnalyticsBridgeRunning())
            {
                Log.Information("External Analytics: VIGIL Analytics Bridge detected. Local handling will stop.");

                //Stop any local external analytics devices that may have been detected
                StopAllDevices();

                return;
            }

            // Stays null when updateLicenses is false, which skips both the collection and the
            // final licence update, leaving the recorder's flags as they were.
            List<int>? licensedCams = null;

            if (updateLicenses)
                licensedCams = new List<int>();

            foreach (AnalyticsDevice device in devices.Values)
            {
                if (device.Enabled)
                {
                    lock (eventListenersLock)
                    {
                        // Enabled devices without a client, for example ones whose IP camera is
                        // disabled, are skipped rather than started here.
                        if (eventListeners.TryGetValue(device.Key, out client))
                        {
                            // A client that has to be restarted is not counted in this pass, so
                            // its camera's licence flag is cleared until a later check finds it
                            // running.
                            if (client.IsEventListenerRunning())
                            {
                                if (licensedCams != null && client.IsOnboardLicenced())
                                    licensedCams.Add(client.VigilCameraNumber);
                            }
                            else client.StartEventListener(0, 0);
                        }
                    }
                }
            }

            if (licensedCams != null)
                UpdateOnboardLicensedCameras(licensedCams);
        }

        /// <summary>
        /// Builds a client from the stored device definition; an unknown key does nothing. Only
        /// enabled rules are mapped, and the client is started before it is added to the table, so
        /// it is already listening by the time other methods can find it.
        /// </summary>
        void StartEventListener(string deviceKey)
        {
            AnalyticsDevice device;

            if (devices.TryGetValue(deviceKey, out device))
            {
                var client = new ExternalAnalyticsClient();

                client.Initialize(device.DeviceType);
                client.VigilCameraNumber = device.VigilCameraNumber;
                client.HTTPPort = device.HTTPPort;
                client.HTTPSPort = device.HTTPSPort;
                client.UseHTTPS = device.UseHTTPS;
                client.Username = device.Username;
                client.Password = device.Password;
                client.CollectCounters = device.CollectCounters;
                client.DisplayCountersInVigil = device.DisplayCountersInVigil;
                client.AlarmEventSendDelay = device.AlarmEventSendDelay;
                client.CollectStatistics = device.CollectStatistics;
                client.CollectedDataIsPrivate = device.CollectedDataIsPrivate;
                client.DataURL = device.DataURL;

                foreach (RuleMap rule in device.Rules.Values)
                {
                    if (rule.Enabled)
                        client.AddRuleMapping(rule.VigilRuleID, rule.Name, rule.Silent);
                }

                client.StartEventListener(0, 0);

                lock (eventListenersLock)
                    eventListeners[device.Key] = client;
            }
        }

        /// <summary>
        /// Rewrites all 256 licence flags, one per camera number: for licensedCams {3, 7}, slots 2
        /// and 6 become true and every other slot false. Camera numbers outside 1 to 256 in the
        /// list have no effect.
        /// </summary>
        void UpdateOnboardLicensedCameras(List<int> licensedCams)
        {
            for (int i = 1; i <= 256; i++)
                serverContext.Recorder.OnboardAnalyticsLicensed[i - 1] = licensedCams.Contains(i);
        }

        /// <summary>
        /// Maps an IP camera type back to a device type; where two device types share one camera
        /// type, a fixed one is chosen, for example IP_VISIXIP gives VISIXIP_HIK and never
        /// VISIXIP_LOGIC. Any other camera type returns INVALID.
        /// </summary>
        public static eAnalyticsDeviceType GetDeviceTypeByIPCameraType(EnumIPCameraType cameraType)
        {
            switch (cameraType)
            {
                case EnumIPCameraType.IP_VISIXIP_A:
                    return eAnalyticsDeviceType.VISIXIPA_UDP;

                case EnumIPCameraType.IP_VIDEOIQ:
                    return eAnalyticsDeviceType.VIDEOIQ_CES;

                case EnumIPCameraType.IP_VISIXIP:
                    return eAnalyticsDeviceType.VISIXIP_HIK;

                case EnumIPCameraType.IP_VISIXIP_A_LOGIC:
                    return eAnalyticsDeviceType.VISIXIPA_LOGIC;

                case EnumIPCameraType.IP_VISIXIPB:
                    return eAnalyticsDeviceType.VISIXIPB_CPRO;

                default:
                    return eAnalyticsDeviceType.INVALID;
            }
        }

        /// <summary>
        /// Replaces the in-memory table with the caller's dictionary, then deletes the whole
        /// Cameras key and rewrites it, so devices absent from the argument are removed from the
        /// registry. Running clients are not touched; StartAllDevices must run for them to follow
        /// the new settings. A null argument leaves both table and registry unchanged.
        /// </summary>
        public void SaveDevices(Dictionary<string, AnalyticsDevice> devices)
        {
            if (devices == null)
                return;

            this.devices = devices;

            RegistryUtil.DeleteKey(RegistryHive.LocalMachine, @"SOFTWARE\ZENLELIX Tech\ExternalAnalytics\Cameras");

            // Subkeys are renamed Camera1, Camera2 and so on in enumeration order; GetDevices keys
            // devices by the stored Key value, so these names do not affect lookup on reload.
            int deviceIndex = 1;

            foreach (AnalyticsDevice device in devices.Values)
            {
                string deviceRegKey = @"SOFTWARE\ZENLELIX Tech\ExternalAnalytics\Cameras\Camera" + deviceIndex;

                RegistryUtil.WriteStringValue(RegistryHive.LocalMachine, deviceRegKey, "Key", device.Key);
                RegistryUtil.WriteIntValue(RegistryHive.LocalMachine, deviceRegKey, "CameraType", (int)device.DeviceType);
                RegistryUtil.WriteStringValue(RegistryHive.LocalMachine, deviceRegKey, "VigilCameraNumber", device.VigilCameraNumber.ToString());
                RegistryUtil.WriteIntValue(RegistryHive.LocalMachine, deviceRegKey, "HTTPPort", device.HTTPPort);
                RegistryUtil.WriteIntValue(RegistryHive.LocalMachine, deviceRegKey, "HTTPSPort", device.HTTPSPort);
                RegistryUtil.WriteBoolValue(RegistryHive.LocalMachine, deviceRegKey, "UseHTTPS", device.UseHTTPS);
                RegistryUtil.WriteStringValue(RegistryHive.LocalMachine, deviceRegKey, "Username", device.Username);
                RegistryUtil.WriteEncryptedStringValue(RegistryHive.LocalMachine, deviceRegKey, "Password", device.Password);
                RegistryUtil.WriteIntValue(RegistryHive.LocalMachine, deviceRegKey, "Enabled", device.Enabled ? 1 : 0);
                RegistryUtil.WriteIntValue(RegistryHive.LocalMachine, deviceRegKey, "VigilFrameDelay", device.VigilFrameDelay);
                RegistryUtil.WriteBoolValue(RegistryHive.LocalMachine, deviceRegKey, "CollectCounters", device.CollectCounters);
                RegistryUtil.WriteBoolValue(RegistryHive.LocalMachine, deviceRegKey, "DisplayCountersInVigil", device.DisplayCountersInVigil);
                RegistryUtil.WriteIntValue(RegistryHive.LocalMachine, deviceRegKey, "AlarmEventSendDelay", device.AlarmEventSendDelay);
                RegistryUtil.WriteBoolValue(RegistryHive.LocalMachine, deviceRegKey, "CollectStatistics", device.CollectStatistics);
                RegistryUtil.WriteBoolValue(RegistryHive.LocalMachine, deviceRegKey, "CollectedDataIsPrivate", device.CollectedDataIsPrivate);
                RegistryUtil.WriteStringValue(RegistryHive.LocalMachine, deviceRegKey, "DataURL", device.DataURL);

                // Rule numbering restarts at 1 for each device, giving Rule1, Rule2 under that
                // device's own Rules subkey.
                int ruleIndex = 1;

                foreach (RuleMap rule in device.Rules.Values)
                {
                    string ruleRegKey = deviceRegKey + @"\Rules\Rule" + ruleIndex;

                    RegistryUtil.WriteStringValue(RegistryHive.LocalMachine, ruleRegKey, "Name", rule.Name);
                    RegistryUtil.WriteIntValue(RegistryHive.LocalMachine, ruleRegKey, "VigilRuleID", rule.VigilRuleID);
                    RegistryUtil.WriteBoolValue(RegistryHive.LocalMachine, ruleRegKey, "Enabled", rule.Enabled);
                    RegistryUtil.WriteBoolValue(RegistryHive.LocalMachine, ruleRegKey, "Silent", rule.Silent);
                    RegistryUtil.WriteIntValue(RegistryHive.LocalMachine, ruleRegKey, "DisplayOption", rule.DisplayOption);
                    RegistryUtil.WriteBoolValue(RegistryHive.LocalMachine, ruleRegKey, "IsPrivate", rule.IsPrivate);

                    ruleIndex++;
                }

                deviceIndex++;
            }
        }

        /// <summary>
        /// True when at least one process with this name exists on the local machine;
        /// CheckEventListeners uses it to stop all local clients.
        /// </summary>
        public static bool IsVigilAnalyticsBridgeRunning()
        {
            Process[] processes = Process.GetProcessesByName("VigilAnalyticsBridge");

            return (processes.Length > 0);
        }

        /// <summary>
        /// Connects a temporary client with the device's connection settings and asks it for rule
        /// names. On success the device's rules are replaced by the returned list in its order:
        /// names already on the device keep their existing mapping, new names get RuleMap defaults,
        /// and names the device no longer reports are dropped. On failure the device is left
        /// unchanged and false is returned.
        /// </summary>
        public static bool GetRulesFromDevice(AnalyticsDevice oDevice, bool useUserSettings)
        {
            ExternalAnalyticsClient client = new ExternalAnalyticsClient();

            client.Initialize(oDevice.DeviceType!);
            client.UseUserSettings = useUserSettings;
            client.VigilCameraNumber = oDevice.VigilCameraNumber;
            client.HTTPPort = oDevice.HTTPPort;
            client.HTTPSPort = oDevice.HTTPSPort;
            client.UseHTTPS = oDevice.UseHTTPS;
            client.Username = oDevice.Username;
            client.Password = oDevice.Password;
            client.DataURL = oDevice.DataURL;

            if (client.GetRules(out var rulesList))
            {
                var rulesMapped = new List<RuleMap>();

                // Names are separated by CRLF and empty entries are kept, so an empty list or a
                // trailing CRLF produces a rule with an empty name.
                string[] rulesArray = rulesList.Split(new string[] { "\r\n" }, StringSplitOptions.None);

                foreach (string rule in rulesArray)
                {
                    RuleMap ruleMap;

                    if (oDevice.RuleExists(rule))
                    {
                        ruleMap = oDevice.Rules[rule];
                    }
                    else
                    {
                        ruleMap = new RuleMap()
                        {
                            Name = rule
                        };
                    }

                    rulesMapped.Add(ruleMap);
                }

                // Clearing waits until the whole list is built, because existing mappings are
                // looked up on the device while building it.
                oDevice.ClearRules();

                foreach (RuleMap rule in rulesMapped)
                {
                    oDevice.AddRule(rule);
                }

                return true;
            }

            return false;
        }
        /// <summary>
        /// Brings the analytics rule set in line with the device's rule mappings: unknown rules are
        /// created, known ones take the device's Enabled and DisplayOption, and external rules no
        /// longer mapped are removed. It changes vaSettings and also writes new IDs back into the
        /// device's RuleMap objects.
        /// </summary>
        public static void SyncAnalyticsDeviceVARules(AnalyticsDevice device, VASettings vaSettings)
        {
            device ??= new AnalyticsDevice();

            DeviceProperties props = GetDeviceProperties(device.DeviceType!);

            foreach (RuleMap rule in device.Rules.Values)
            {
                // Rules are looked up by "K" plus the ID, so ID 12 is key K12; a mapping still at
                // the constructor's -1 gives K-1 and, unless that key exists, gets a new rule.
                string key = "K" + rule.VigilRuleID;

                if (!vaSettings.Rules.ContainsKey(key))
                {
                    //We need a new rule
                    var vaRule = new VARule
                    {
                        Enabled = true,
                        IsExternalRule = true,
                        Name = rule.Name,
                        DisplayName = props.DeviceNameShort
                    };

                    Thread.Sleep(100);

                    //Enable the alarm and alert;
                    var alert = vaRule.AlarmAlertSettings;
                    alert.bEnabled = 1;
                    // The alert settings are read out, changed and assigned back as a whole
                    // instead of being edited in place.
                    vaRule.AlarmAlertSettings = alert;
                    vaRule.AlarmDwell = 0;
                    vaRule.Display = rule.DisplayOption;
                    vaRule.IsPrivateRule = rule.IsPrivate;
                    
                    //delibarately set an empty ruleRegion
                    var region = vaRule.RuleRegions.Region(0);
                    // Only an empty first region is filled, with three default points.
                    if (region.Points.Count == 0)
                    {
                        region.Points.Add(new Point2D());
                        region.Points.Add(new Point2D());
                        region.Points.Add(new Point2D());
                    }

                    // Stored under the new rule's own Key and its ID written back to the mapping;
                    // this write-back has to happen before the deletion pass below, which keeps
                    // only external rules whose ID matches a mapping.
                    vaSettings.Rules[vaRule.Key] = vaRule;

                    rule.VigilRuleID = vaRule.ID;
                }
                else
                {
                    // Existing rules only receive Enabled and DisplayOption; name, silent and
                    // privacy settings are not synced again.
                    VARule vaRule = vaSettings.Rules[key];
                    vaRule.Enabled = rule.Enabled;
                    vaRule.Display = rule.DisplayOption;
                }
            }

            var deleteRules = new List<string>();

            // Deletions are collected first and removed afterwards because removing dictionary
            // entries while enumerating it throws. Rules not marked external are never removed.
            foreach (VARule vaRule in vaSettings.Rules.Values)
            {
                if (vaRule.IsExternalRule)
                {
                    bool exists = false;

                    foreach (RuleMap rule in device.Rules.Values)
                    {
                        if (vaRule.ID == rule.VigilRuleID)
                        {
                            exists = true;
                            break;
                        }
                    }

                    //Hasn't been found in the ruleset
                    if (!exists)
                        deleteRules.Add(vaRule.Key);
                }
            }

            foreach (string deleteKey in deleteRules)
            {
                vaSettings.Rules.Remove(deleteKey);
            }
        }

        /// <summary>
        /// Returns false with an empty status when the key has no client. Otherwise status reports,
        /// in order of precedence, a stopped client, counter-data recovery, then whether events are
        /// arriving; isListening is true only in the receiving case.
        /// </summary>
        public bool GetListenerState(string deviceKey, out bool isListening, out string status)
        {
            isListening = false;
            status = "";

            lock (eventListenersLock)
            {
                if (eventListeners.TryGetValue(deviceKey, out var client))
                {
                    if (client.IsEventListenerRunning())
                    {
                        if (client.IsRecoveringCounterData())
                        {
                            status = "Recovering counter data...";
                        }
                        else if (client.IsReceivingEvents())
                        {
                            status = "Receiving events";
                            isListening = true;
                        }
                        else
                        {
                            status = "Waiting to receive events...";
                        }
                    }
                    else
                    {
                        status = "Restarting event listener...";
                    }
                    return true;
                }
            }

            return false;
        }
    }

    /// <summary>
    /// Maps one device rule name to an analytics rule ID together with its enable, silent, display
    /// and privacy options.
    /// </summary>
    class RuleMap
    {
        public string Name { get; set; }
        public int VigilRuleID { get; set; }
        public bool Enabled { get; set; }

        public bool Silent { get; set; }
        public int DisplayOption { get; set; }
        public bool IsPrivate { get; set; }
        public bool MatchNewSettings { get; set; }

        /// <summary>
        /// Defaults for a newly reported rule: enabled, silent, display option 1, and an ID of -1,
        /// which SyncAnalyticsDeviceVARules gives a new rule unless a K-1 rule exists.
        /// </summary>
        public RuleMap()
        {
            Enabled = true;
            DisplayOption = 1;
            IsPrivate = false;
            Silent = true;
            VigilRuleID = -1;
            MatchNewSettings = true;
        }

        /// <summary>
        /// Writes every field as a string parameter; booleans go through bool.ToString, so they
        /// appear as True or False.
        /// </summary>
        public void ToRequest(Request req)
        {
            req.AddParam("Name", Name);
            req.AddParam("VigilRuleID", VigilRuleID.ToString());
            req.AddParam("Enabled", Enabled.ToString());
            req.AddParam("Silent", Silent.ToString());
            req.AddParam("DisplayOption", DisplayOption.ToString());
            req.AddParam("IsPrivate", IsPrivate.ToString());
            req.AddParam("MatchNewSettings", MatchNewSettings.ToString());
        }

        /// <summary>
        /// Reverse of ToRequest; missing fields are read as an empty string and converted with
        /// fallback values of 0 or false rather than the constructor defaults, so a rule parsed
        /// without an Enabled field comes out disabled and without DisplayOption gets 0.
        /// </summary>
        public void FromParser(Parser pars)
        {
            Name = pars.Field("Name", "");
            VigilRuleID = NoneExceptionConvert.ToInt32WithDefault(pars.Field("VigilRuleID", ""), 0);
            Enabled = NoneExceptionConvert.ToBooleanVerboseWithDefault(pars.Field("Enabled", ""), false);
            Silent = NoneExceptionConvert.ToBooleanVerboseWithDefault(pars.Field("Silent", ""), false);
            DisplayOption = NoneExceptionConvert.ToInt32WithDefault(pars.Field("DisplayOption", ""), 0);
            IsPrivate = NoneExceptionConvert.ToBooleanVerboseWithDefault(pars.Field("IsPrivate", ""), false);
            MatchNewSettings = NoneExceptionConvert.ToBooleanVerboseWithDefault(pars.Field("MatchNewSettings", ""), false);
        }
    }
}
