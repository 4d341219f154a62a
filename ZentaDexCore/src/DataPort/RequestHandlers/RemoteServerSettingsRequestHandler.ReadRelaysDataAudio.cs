/*
 * Builds the relay and alarm, point-of-sale data and audio parts of a remote settings reply by
 * reading several local stores: a DIO device list loaded from a registry path, SQL queries against
 * the DVR and POS databases, direct registry reads, and the in-memory values on ServerContext.
 * Each method fills the root object its caller passes in and returns nothing, so the caller must
 * create those roots with their lists and dictionaries ready. AddRelaysAlarmsSettings loads one
 * schedule map first and then reuses it for every digital input. Only that schedule query is
 * wrapped in a try/catch. Any other database failure in this code reaches the caller.
 */
using ATLIPCAMERALib;
using ATLVIGILLib;
using Newtonsoft.Json;
using Serilog;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Vigil.PInvoke;
using ZentaDex.Core.DIO;
using ZentaDex.Core.Utils;
using ZentaDex.Settings;
using ZentaDex.Settings.Configuration;
using ZentaDex.Settings.Support;
using ZentaDex.Settings.Configuration.RelaysAlarms;
using ZentaDex.Settings.Configuration.Audio;
using ZentaDex.Settings.Configuration.Data;


namespace ZentaDex.Core.DataPort.RequestHandlers
{
    partial class RemoteServerSettingsRequestHandler : RequestHandler
    {
        /// <summary>
        /// Fills the relay and alarm root in two stages. First it copies the DIO hardware devices
        /// from the registry-backed loader. Then it copies the settings, alarm cameras, audio
        /// channels and mail settings for each digital input from the DVR database.
        /// settings.NumDigitalInputs must already be set before this runs, because it bounds the
        /// per-input loop.
        /// </summary>
        private void AddRelaysAlarmsSettings(VigilRelaysAlarmsRoot settings)
        {
            // LoadSettings must run before GetDeviceList, which only returns what was loaded from
            // this registry path.
            DIOSettings dioConfig = new DIOSettings();
            dioConfig.LoadSettings("Software\\ZENLELIX Tech\\Vigil DVR\\DIO");

            // Each loaded device becomes one VigilDIODevice, added in the order the loader returns
            // them.
            foreach (DIOInfo deviceInfo in dioConfig.GetDeviceList())
            {
                // Enum-typed fields such as DeviceType and MasterDevice are sent as their integer
                // values.
                VigilDIODevice device = new VigilDIODevice
                {
                    StartInputNum = deviceInfo.StartInputNum,
                    StartOutputNum = deviceInfo.StartOutputNum,
                    DeviceType = (int)deviceInfo.DeviceType,
                    NumInputs = deviceInfo.NumInputs,
                    NumOutputs = deviceInfo.NumOutputs,
                    IP = deviceInfo.IP,
                    Username = deviceInfo.Username,
                    Password = deviceInfo.Password,
                    IPPort = deviceInfo.IPPort,
                    Timeout = deviceInfo.Timeout,
                    COMPort = deviceInfo.COMPort,
                    COMAddress = deviceInfo.COMAddress,
                    COMDuplex = deviceInfo.COMDuplex,
                    COMBaud = deviceInfo.COMBaud,
                    COMDataBits = deviceInfo.COMDataBits,
                    COMStopBits = deviceInfo.COMStopBits,
                    COMParity = deviceInfo.COMParity,
                    MasterDevice = (int)deviceInfo.MasterDevice,
                    BeepOnEvent = deviceInfo.BeepOnEvent,
                    DeviceNumber = deviceInfo.DeviceNumber,
                    CameraType = deviceInfo.CameraType
                };

                // Inputs are numbered from 1 to NumInputs inclusive, so InputNames gets exactly
                // NumInputs entries. AlarmMessages and AlarmIDs are filled only for DIO_DVR
                // devices; for other device types they stay empty and do not line up with
                // InputNames.
                for (int i = 1; i <= deviceInfo.NumInputs; ++i)
                {
                    device.InputNames.Add(deviceInfo.GetInputName(i));
                    if (deviceInfo.DeviceType == EnumDIODeviceType.DIO_DVR)
                    {
                        device.AlarmMessages.Add(deviceInfo.GetAlarmMessage(i));
                        device.AlarmIDs.Add(deviceInfo.GetAlarmID(i));
                    }
                }

                // The five output lists are parallel: each output adds one entry to each of them.
                // So index k in every list refers to output k+1.
                for (int i = 1; i <= deviceInfo.NumOutputs; ++i)
                {
                    device.OutputNames.Add(deviceInfo.GetOutputName(i));
                    // Pulsed is true only for the momentary mode; every other output mode maps to
                    // false.
                    device.OutputPulsed.Add(deviceInfo.GetOutputMode(i) == DIOInfo.EnumDOMode.eDOMomentary);
                    device.OutputDwell.Add(deviceInfo.GetOutputDwell(i));
                    device.OutputNormalOpen.Add(deviceInfo.GetOutputNormalOpen(i));

                    // The output's camera string is read by character position, where position 0
                    // is camera 1, and only an uppercase 'T' links that camera. For example,
                    // "FTFT" gives [2, 4]. An empty string gives an empty list.
                    List<int> cameras = new List<int>();
                    {
                        int camera = 1;
                        string outputCameras = deviceInfo.GetOutputCameras(i);
                        for (int j = 0; j < outputCameras.Length; ++j)
                        {
                            if (outputCameras[j] == 'T')
                            {
                                cameras.Add(camera);
                            }
                            camera += 1;
                        }
                    }
                    device.OutputCameras.Add(cameras);
                }

                settings.DIODevices.Add(device);
            }

            // Maps camera_number to its schedule spans, taken from rows with schedule_type 2, and
            // is later looked up by digital input number. If the query fails, the error is logged
            // and the map keeps whatever rows were read before the failure. Inputs without an
            // entry then get an empty schedule instead of aborting the whole method.
            Dictionary<int, List<VigilScheduleSpan>> cameraSchedules = new Dictionary<int, List<VigilScheduleSpan>>();
            try
            {
                // ExecuteReader needs an open connection, so this helper must hand back one that
                // is already opened.
                using (SqlConnection connection = DatabaseUtil.GetVigilDvrDB())
                {
                    using (SqlCommand command = new SqlCommand("select * from schedule where schedule_type = 2", connection))
                    {
                        using (SqlDataReader reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                // A NULL or non-int value in any of these columns makes the cast
                                // throw. The catch below then logs the error, and no further rows
                                // are read.
                                int cameraNumber = (int)reader["camera_number"];

                                if (!cameraSchedules.ContainsKey(cameraNumber))
                                {
                                    cameraSchedules[cameraNumber] = new List<VigilScheduleSpan>();
                                }

                                // Rows for the same camera are appended in reader order, so each
                                // list keeps the query's row order.
                                cameraSchedules[cameraNumber].Add(new VigilScheduleSpan
                                {
                                    Day = (int)reader["dayofweek"],
                                    StartMinute = (int)reader["start_time"],
                                    EndMinute = (int)reader["stop_time"],
                                    Mode = (int)reader["record_mode"]
                                });
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Log.Error(e.ToString());
            }

            // Inputs are numbered from 1 and each one gets its own connection. Nothing in this
            // loop is caught, so a failing procedure call or a bad cast stops the method partway,
            // with earlier inputs already added.
            for (int dioNum = 1; dioNum <= settings.NumDigitalInputs; ++dioNum)
            {
                using (SqlConnection connection = DatabaseUtil.GetVigilDvrDB())
                {
                    VigilDIOSettings dioSettings = null;
                    using (SqlCommand command = new SqlCommand($"exec sp_get_dio_settings {dioNum}", connection))
                    {
                        using (SqlDataReader reader = command.ExecuteReader())
                        {
                            // If the procedure returns several rows, the last one wins. If it
                            // returns none, dioSettings stays null and the input is left out of
                            // DIOSettings.
                            while (reader.Read())
                            {
                                // Schedule holds the same list object that is stored in
                                // cameraSchedules, not a copy, so an input and the map share it.
                                dioSettings = new VigilDIOSettings
                                {
                                    DwellSeconds = (int)reader["dwell_timer"],
                                    NormalOpen = (bool)reader["normal_open"],
                                    DioEnabled = (bool)reader["dio_enabled"],
                                    MonitorOut = (int)reader["monitor_out"],
                                    AudioNotifyType = (EnumAlarmAudioNotifyType)(int)reader["audio_notify_type"],
                                    AlarmAudioFile = (string)reader["alarm_audio_file"],
                                    AutoAckTimeout = (int)reader["auto_ack_timeout"],
                                    ScheduledEnabled = (bool)reader["schedule_enabled"],
                                    Schedule = (cameraSchedules.ContainsKey(dioNum) ? cameraSchedules[dioNum] : new List<VigilScheduleSpan>()),
                                    ServerPushEnabled = (bool)reader["server_push_enabled"],
                                    DONumber = (int)reader["do_number"],
                                    DOPulsed = (bool)reader["do_pulse"],
                                    PredicateInput = (int)reader["predicate_input"],
                                    LocalAlarm = (bool)reader["is_local_alarm"],
                                    EmailSleepEnabled = (bool)reader["email_sleep_enabled"],
                                    EmailSleepTimeout = (int)reader["email_sleep_timeout"],
                                    AlarmPriority = (int)reader["alarm_priority"],
                                    PushStillSettings = new VigilPushStillShotSettings
                                    {
                                        Path = (string)reader["server_push_path"],
                                        FTPTimeout = (int)reader["server_push_ftp_timeout"],
                                        OverlayText = (bool)reader["server_push_overlay_text"],
                                        Password = (string)reader["server_push_ftp_password"],
                                        Username = (string)reader["server_push_ftp_user_name"]
                                    }
                                };
                            }
                        }
                    }

                    // Alarm cameras and audio channels are fetched only when a settings row
                    // existed, because they are attached to that object.
                    if (dioSettings != null)
                    {
                        using (SqlCommand command = new SqlCommand($"exec sp_get_dio_alarm_cameras {dioNum}", connection))
                        {
                            using (SqlDataReader reader = command.ExecuteReader())
                            {
                                while (reader.Read())
                                {
                                    // Each stored channel is shifted up by one, so a stored 0
                                    // becomes camera 1, matching the 1-based numbering used for
                                    // inputs and cameras elsewhere here.
                                    dioSettings.AlarmCameras.Add((int)reader["dio_channel"] + 1);
                                }
                            }
                        }

                        using (SqlCommand command = new SqlCommand($"exec sp_get_dio_alarm_audiochannels {dioNum}", connection))
                        {
                            using (SqlDataReader reader = command.ExecuteReader())
                            {
                                while (reader.Read())
                                {
                                    // Same plus-one shift as the alarm cameras, applied to audio
                                    // channel numbers.
                                    dioSettings.AlarmAudioChannels.Add((int)reader["dio_channel"] + 1);
                                }
                            }
                        }

                        // Entries are added in input order but only for inputs that had a row, so
                        // a list position is not always the input number minus one.
                        settings.DIOSettings.Add(dioSettings);
                    }

                    // Mail settings are read even when the input had no settings row. Only the
                    // first returned row is used.
                    using (SqlCommand command = new SqlCommand($"exec sp_get_dio_mailsettings {dioNum}", connection))
                    {
                        using (SqlDataReader reader = command.ExecuteReader())
                        {
                            if (reader.Read())
                            {
                                // The dictionary key is the 1-based input number, and the indexer
                                // replaces any existing entry for it. The two attach flags are
                                // stored as integers, and any nonzero value counts as true.
                                settings.DIOMailSettings[dioNum] = new VigilEmailSettings
                                {
                                    FromAddress = (string)reader["dio_mail_sender"],
                                    FromName = (string)reader["dio_mail_sendername"],
                                    Subject = (string)reader["dio_mail_subject"],
                                    Body = (string)reader["dio_mail_body"],
                                    AttachStillShot = (int)reader["dio_mail_stillshot"] != 0,
                                    AttachPreAlarmVideo = (int)reader["dio_mail_video"] != 0,
                                    PreAlarmTime = (int)reader["dio_mail_prealarm_time"]
                                };
                            }
                        }
                    }

                    // Because these four assignments sit inside the loop, they happen only when
                    // NumDigitalInputs is at least 1. Each pass writes the same values.
                    settings.AlarmConnectionRetry = ServerContext.Settings.AlarmConnectionRetry;
                    settings.AlarmConnectionDelay = ServerContext.Settings.AlarmConnectionDelay;
                    settings.LatchRelayOutputEnabled = ServerContext.Settings.LatchRelayOutputEnabled;
                    settings.LatchRelayOutputNum = ServerContext.Settings.LatchRelayOutputNum;
                }
            }
        }
        /// <summary>
        /// Fills the POS data root from the ServerContext per-connection arrays, the POSEmail
        /// registry key, the priority camera map string and the POS database ignore-text table, in
        /// that order.
        /// </summary>
        private void AddDataSettings(VigilDataRoot settings)
        {
            // These arrays are read in parallel by connection number. Each of them must be at
            // least as long as posEnabled, or indexing below throws.
            bool[] posEnabled = ServerContext.Settings.POSEnabled;
            int[] posTypes = ServerContext.Settings.POSTypes;
            int[] posConnectionTypes = ServerContext.Settings.POSConnectionTypes;
            int[] posCOMPorts = ServerContext.Settings.POSCOMPorts;
            int[] posIPPorts = ServerContext.Settings.POSIPPorts;
            int[] posUDPPorts = ServerContext.Settings.POSUDPPorts;
            string[] posInterfaceAddresses = ServerContext.Settings.POSInterfaceAddresses;
            string[] posMulticastAddresses = ServerContext.Settings.POSMulticastAddresses;

            // Connection numbers start at 1, so element 0 of every array is never read. A disabled
            // connection leaves no entry in POSConnectionSettings.
            for (int i = 1; i < posEnabled.Length; ++i)
            {
                if (posEnabled[i])
                {
                    var loggingSettings = ServerContext.Settings.get_PosLoggingSettings(i);
                    var alarmSettings = ServerContext.Settings.get_PosAlarmSettings(i);

                    // A failed parse leaves the value at 0. For example, an empty string gives 0,
                    // while "12.5" gives 12.5 under the current culture's number format.
                    double.TryParse(alarmSettings.sPosValue, out double value);
                    double.TryParse(alarmSettings.sPosValueMax, out double maxValue);
                    VigilPOSConnectionSettings posConnectionSettings = new VigilPOSConnectionSettings
                    {
                        ConnectionNumber = i,
                        Enabled = true,
                        ConnectionType = (EnumPOSConnectionType)posConnectionTypes[i],
                        POSType = posTypes[i],
                        COMPort = posCOMPorts[i],
                        IPPort = posIPPorts[i],
                        UDPPort = posUDPPorts[i],
                        InterfaceAddress = posInterfaceAddresses[i],
                        MulticastAddress = posMulticastAddresses[i],
                        LoggingEnabled = loggingSettings.bEnabled != 0,
                        LoggingPath = loggingSettings.sPath,
                        AlarmEnabled = alarmSettings.bEnabled != 0,
                        AlarmDwellTime = alarmSettings.nPostBuffer,
                        AlarmOutputRelay = alarmSettings.nRelay,
                        AlarmPulsed = alarmSettings.bRelayPulsed != 0
                    };

                    // The flag fields in the native alarm settings are integers, and any nonzero
                    // value counts as true.
                    posConnectionSettings.AlarmFilter.NoSale = alarmSettings.bPosNoSale != 0;
                    posConnectionSettings.AlarmFilter.Void = alarmSettings.bPosVoid != 0;
                    posConnectionSettings.AlarmFilter.CompareType = (EnumPOSFilterCompareType)alarmSettings.nPosCompare;
                    posConnectionSettings.AlarmFilter.Value = value;
                    posConnectionSettings.AlarmFilter.MaxValue = maxValue;
                    // Splitting an empty string gives a list with one empty string, not an empty
                    // list. "a;b" gives ["a", "b"].
                    posConnectionSettings.AlarmFilter.Items = alarmSettings.sPosItems.Split(';').ToList();
                    posConnectionSettings.AlarmFilter.Codes = alarmSettings.sPosCodes.Split(';').ToList();
                    // A filter method of 0 sets And to true; any other value sets it to false.
                    posConnectionSettings.AlarmFilter.And = alarmSettings.eFilterMethod == 0;


                    settings.POSConnectionSettings[i] = posConnectionSettings;
                }
            }

            settings.POSMaxLiveScroll = ServerContext.Settings.POSMaxLiveScroll;
            settings.POSPurgeMethod = (EnumPOSPurgeMethodType)ServerContext.Settings.POSPurgeMethod;
            settings.POSRecordsOfStorage = ServerContext.Settings.POSRecordsOfDataStorage;
            settings.POSDaysOfStorage = ServerContext.Settings.POSDaysOfDataStorage;
            settings.POSSearchHistoryItems = ServerContext.Settings.POSSearchItemNumber;

            // All email settings come from the POSEmail registry key. A missing value falls back
            // to the default given in each call; the sender address and name fall back to the
            // server-wide email defaults.
            settings.POSEmailSettings.Enabled = RegistryUtil.ReadBoolValue(RegistryHive.LocalMachine, "Software\\ZENLELIX Tech\\Vigil DVR\\POSEmail", "Enabled", false);
            settings.POSEmailSettings.FromAddress = RegistryUtil.ReadStringValue(RegistryHive.LocalMachine, "Software\\ZENLELIX Tech\\Vigil DVR\\POSEmail", "FromAddress", ServerContext.Settings.DefaultEmailAddress);
            settings.POSEmailSettings.FromName = RegistryUtil.ReadStringValue(RegistryHive.LocalMachine, "Software\\ZENLELIX Tech\\Vigil DVR\\POSEmail", "FromName", ServerContext.Settings.DefaultEmailFriendlyName);
            settings.POSEmailSettings.Subject = RegistryUtil.ReadStringValue(RegistryHive.LocalMachine, "Software\\ZENLELIX Tech\\Vigil DVR\\POSEmail", "Subject", "");
            settings.POSEmailSettings.Body = RegistryUtil.ReadStringValue(RegistryHive.LocalMachine, "Software\\ZENLELIX Tech\\Vigil DVR\\POSEmail", "Body", "");

            settings.POSEmailFilter.NoSale = RegistryUtil.ReadBoolValue(RegistryHive.LocalMachine, "Software\\ZENLELIX Tech\\Vigil DVR\\POSEmail", "POSNoSale", false);
            settings.POSEmailFilter.Void = RegistryUtil.ReadBoolValue(RegistryHive.LocalMachine, "Software\\ZENLELIX Tech\\Vigil DVR\\POSEmail", "POSVoid", false);
            settings.POSEmailFilter.CompareType = (EnumPOSFilterCompareType)RegistryUtil.ReadIntValue(RegistryHive.LocalMachine, "Software\\ZENLELIX Tech\\Vigil DVR\\POSEmail", "POSCompare", 0);
            // Uses the same parse rule as the connection filter: unparsable or missing text
            // becomes 0.
            double.TryParse(RegistryUtil.ReadStringValue(RegistryHive.LocalMachine, "Software\\ZENLELIX Tech\\Vigil DVR\\POSEmail", "POSValue", ""), out double emailValue);
            settings.POSEmailFilter.Value = emailValue;
            double.TryParse(RegistryUtil.ReadStringValue(RegistryHive.LocalMachine, "Software\\ZENLELIX Tech\\Vigil DVR\\POSEmail", "POSValueMax", ""), out double emailMaxValue);
            settings.POSEmailFilter.MaxValue = emailMaxValue;
            // Items, Codes and Registers use the same split-on-semicolon rule, so an empty value
            // becomes a one-element list holding an empty string. Registers exists only on the
            // email filter.
            settings.POSEmailFilter.Items = RegistryUtil.ReadStringValue(RegistryHive.LocalMachine, "Software\\ZENLELIX Tech\\Vigil DVR\\POSEmail", "POSItems", "").Split(';').ToList();
            settings.POSEmailFilter.Codes = RegistryUtil.ReadStringValue(RegistryHive.LocalMachine, "Software\\ZENLELIX Tech\\Vigil DVR\\POSEmail", "POSActions", "").Split(';').ToList();
            settings.POSEmailFilter.Registers = RegistryUtil.ReadStringValue(RegistryHive.LocalMachine, "Software\\ZENLELIX Tech\\Vigil DVR\\POSEmail", "POSRegister", "").Split(';').ToList();
            settings.POSEmailFilter.And = RegistryUtil.ReadIntValue(RegistryHive.LocalMachine, "Software\\ZENLELIX Tech\\Vigil DVR\\POSEmail", "POSFilterMethod", 0) == 0;
            // The frequency defaults to 5 when the registry value is absent.
            settings.POSEmailFrequency = RegistryUtil.ReadIntValue(RegistryHive.LocalMachine, "Software\\ZENLELIX Tech\\Vigil DVR\\POSEmail", "Frequency", 5);

            settings.POSExternalSourceEnabled = ServerContext.Settings.POSExternalSource;
            // Each element, from index 1, holds semicolon-separated "register:camera:preset"
            // entries. For example, "1:3:0;2:4:1" gives two entries. An entry with fewer than
            // three parts, or a non-integer in its first three parts, is dropped; any parts after
            // the third are ignored.
            string[] posPriorityCameras = ServerContext.Settings.POSPriorityCamerasToRegistersMap;
            for (int i = 1; i < posPriorityCameras.Length; ++i)
            {
                List<VigilPOSPriorityCamera> items = new List<VigilPOSPriorityCamera>();
                
                string[] split = posPriorityCameras[i].Split(';');
                foreach (string value2 in split)
                {
                    string[] split2 = value2.Split(':');
                    if (split2.Length >= 3)
                    {
                        if (int.TryParse(split2[0], out var itemOut) && int.TryParse(split2[1], out var itemOut2) && int.TryParse(split2[2], out var itemOut3))
                        {
                            items.Add(new VigilPOSPriorityCamera()
                            {
                                Register = itemOut,
                                Camera = itemOut2,
                                Preset = itemOut3
                            });
                        }
                    }
                }

                // Only connections with at least one valid entry get a key in PriorityCameras.
                if (items.Count > 0)
                {
                    settings.PriorityCameras[i] = items;
                }
            }

            // Every ignore-text row is appended in reader order. This query is not wrapped, so a
            // database error reaches the caller after all the settings above have already been
            // filled.
            using (SqlConnection connection = DatabaseUtil.GetVigilPosDB())
            {
                using (SqlCommand command = new SqlCommand("exec sp_get_ignoretext", connection))
                {
                    using (SqlDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            settings.POSIgnoreFields.Add(new VigilPOSIgnoreText
                            {
                                Field = (EnumPOSIgnoreTextField)(int)reader["ignore_field"],
                                Text = (string)reader["ignore_text"]
                            });
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Fills the audio root with one recording device per channel reported by the master
        /// object, then with talk devices found by probing numbered registry keys, then with two
        /// global audio options.
        /// </summary>
        public void AddAudioSettings(VigilAudioRoot settings)
        {
            for (int i = 0; i < ServerContext.Master.AudioChannelCount; ++i)
            {
                // Registry keys are numbered from 0, while the default channel name counts from 1,
                // so Device0 defaults to "Channel1".
                string szPath = $"Software\\ZENLELIX Tech\\Vigil DVR\\Audio\\Device{i}";

                List<VigilScheduleSpan> recordingSchedules = new List<VigilScheduleSpan>();
                // The schedule string holds semicolon-separated "day-start-end" entries. For
                // example, "1-480-1020;2-0-60" gives two spans.
                string recordingSchedule = RegistryUtil.ReadStringValue(RegistryHive.LocalMachine, szPath, "RecordingSchedule", "");
                string[] splitSchedules = recordingSchedule.Split(';');
                foreach (string schedule in splitSchedules)
                {
                    string[] splitSchedule = schedule.Split('-');
                    // Entries with fewer than three parts, including the empty string, are
                    // skipped. A number that fails to parse becomes 0 instead of dropping the
                    // entry. Mode is not set here, so it keeps its default value.
                    if (splitSchedule.Length >= 3)
                    {
                        int.TryParse(splitSchedule[0], out int day);
                        int.TryParse(splitSchedule[1], out int start);
                        int.TryParse(splitSchedule[2], out int end);
                        recordingSchedules.Add(new VigilScheduleSpan
                        {
                            Day = day,
                            StartMinute = start,
                            EndMinute = end
                        });
                    }
                }

                // Every field falls back to the default given in its call when the registry value
                // is absent. Passwords go through the encrypted-string reader.
                VigilAudioRecordingDevice device = new VigilAudioRecordingDevice
                {
                    ChannelName = RegistryUtil.ReadStringValue(RegistryHive.LocalMachine, szPath, "ChannelName", $"Channel{i + 1}"),
                    Source = RegistryUtil.ReadIntValue(RegistryHive.LocalMachine, szPath, "Source", 4),
                    SubChannel = RegistryUtil.ReadIntValue(RegistryHive.LocalMachine, szPath, "SubChannel", 0),
                    DeviceDesc = RegistryUtil.ReadStringValue(RegistryHive.LocalMachine, szPath, "DeviceDesc", ""),
                    IPAudioType = RegistryUtil.ReadIntValue(RegistryHive.LocalMachine, szPath, "IPAudioType", 1),
                    IP = RegistryUtil.ReadStringValue(RegistryHive.LocalMachine, szPath, "IP", ""),
                    URL = RegistryUtil.ReadStringValue(RegistryHive.LocalMachine, szPath, "URL", ""),
                    Username = RegistryUtil.ReadStringValue(RegistryHive.LocalMachine, szPath, "Username", ""),
                    Password = RegistryUtil.ReadEncryptedStringValue(RegistryHive.LocalMachine, szPath, "Password", ""),
                    IPPort = RegistryUtil.ReadIntValue(RegistryHive.LocalMachine, szPath, "IPPort", 80),
                    RelatedCamera = RegistryUtil.ReadIntValue(RegistryHive.LocalMachine, szPath, "RelatedCamera", -1),
                    Timeout = RegistryUtil.ReadIntValue(RegistryHive.LocalMachine, szPath, "Timeout", 30),
                    Compression = (EnumAudioCompression)RegistryUtil.ReadIntValue(RegistryHive.LocalMachine, szPath, "Compression", 2),
                    CaptureVolume = RegistryUtil.ReadIntValue(RegistryHive.LocalMachine, szPath, "CaptureVolume", 16),
                    LiveVolume = RegistryUtil.ReadIntValue(RegistryHive.LocalMachine, szPath, "LiveVolume", 16),
                    DetectionVolume = RegistryUtil.ReadIntValue(RegistryHive.LocalMachine, szPath, "DetectionVolume", 12),
                    RecordingScheduleEnabled = RegistryUtil.ReadBoolValue(RegistryHive.LocalMachine, szPath, "RecordingScheduleEnabled", false),
                    RecordingSchedule = recordingSchedules,
                    NormallyRecording = RegistryUtil.ReadBoolValue(RegistryHive.LocalMachine, szPath, "NormallyRecording", true),
                    ChannelMaxDaysStorageEnabled = RegistryUtil.ReadBoolValue(RegistryHive.LocalMachine, szPath, "ChannelMaxDaysStorageEnabled", false),
                    ChannelMaxDaysStorage = RegistryUtil.ReadIntValue(RegistryHive.LocalMachine, szPath, "ChannelMaxDaysStorage", 90)
                };
                settings.RecordingDevices.Add(device);
            }

            // This loop has no upper bound. It stops at the first Device{i} whose IPAudioDevType
            // is missing or negative, since -1 is the default. So a gap in the numbering hides
            // every later device.
            for (int i = 0; ; ++i)
            {
                string szPath = $"Software\\ZENLELIX Tech\\Vigil DVR\\AudioDev\\Device{i}";

                int typeOut = RegistryUtil.ReadIntValue(RegistryHive.LocalMachine, szPath, "IPAudioDevType", -1);
                if (typeOut < 0)
                {
                    break;
                }

                VigilAudioTalkDevice device = new VigilAudioTalkDevice
                {
                    DeviceName = RegistryUtil.ReadStringValue(RegistryHive.LocalMachine, szPath, "DeviceName", ""),
                    IPAudioDevType = typeOut,
                    DeviceDesc = RegistryUtil.ReadStringValue(RegistryHive.LocalMachine, szPath, "DeviceDesc", ""),
                    IP = RegistryUtil.ReadStringValue(RegistryHive.LocalMachine, szPath, "IP", ""),
                    URL = RegistryUtil.ReadStringValue(RegistryHive.LocalMachine, szPath, "URL", ""),
                    Username = RegistryUtil.ReadStringValue(RegistryHive.LocalMachine, szPath, "Username", ""),
                    Password = RegistryUtil.ReadEncryptedStringValue(RegistryHive.LocalMachine, szPath, "Password", ""),
                    HTTPPort = RegistryUtil.ReadIntValue(RegistryHive.LocalMachine, szPath, "HTTPPort", 80),
                    RTSPPort = RegistryUtil.ReadIntValue(RegistryHive.LocalMachine, szPath, "RTSPPort", 554),
                    ExtNumber = RegistryUtil.ReadStringValue(RegistryHive.LocalMachine, szPath, "ExtNumber", ""),
                    HTTPUsername = RegistryUtil.ReadStringValue(RegistryHive.LocalMachine, szPath, "HTTPUsername", ""),
                    HTTPPassword = RegistryUtil.ReadEncryptedStringValue(RegistryHive.LocalMachine, szPath, "HTTPPassword", "")
                };
                // Talk devices are added in key order, starting at Device0.
                settings.AudioTalkDevices.Add(device);

            }

            // These two global options are copied from ServerContext after both device lists are
            // built.
            settings.AudioForceSoftwareLive = ServerContext.Settings.AudioForceSoftwareLive;
            settings.ChatAudioDevice = ServerContext.Settings.ChatAudioDevice;
        }
    }
}
