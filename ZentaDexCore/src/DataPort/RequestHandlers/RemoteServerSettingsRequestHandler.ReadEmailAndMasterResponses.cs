/*
 * Answers remote settings requests for email, external analytics, IP camera URLs and the master
 * and recorder subsystems. It reads named fields from Request, calls into ServerContext.Settings,
 * ServerContext.Master or ServerContext.Recorder, and writes named parameters back through
 * Response.AddParam. BuildMasterResponse and BuildRecorderResponse upper-case the Operation field
 * and hand each request to one handler per operation. Most handlers read a Channel index, then
 * either report a value when Action is GET or assign NewValue otherwise. The two Add...Settings
 * methods instead fill a settings root passed in by the caller, copying and converting stored
 * email and analytics configuration. Every numeric and boolean field is parsed through a
 * NoneExceptionConvert helper given an explicit fallback, which is 0 for Channel.
 */
using ATLIPCAMERALib;
using ATLVIGILLib;
using System.Collections.Generic;
using Vigil.Utils;
using System;
using ZentaDex.Core.Email;
using EmailSettings = ZentaDex.Core.Email.EmailSettings;
using ZentaDex.Core.Analytics.External;
using ZentaDex.Settings.Configuration;
using EnumAnalyticsDisplayType = ZentaDex.Settings.Support.EnumAnalyticsDisplayType;
using ZentaDex.Settings.Configuration.EmailOverview;
using ZentaDex.Settings.Configuration.ExternalAnalytics;
using ZentaDex.Core.Utils;
using Vigil.PInvoke;

namespace ZentaDex.Core.DataPort.RequestHandlers
{
    internal partial class RemoteServerSettingsRequestHandler : RequestHandler
    {
        //Email Operations ------------------------------------------------------------------
        private void AddEmailOverviewSettings(VigilEmailOverviewRoot settings)
        {
            // Copies the stored SMTP and sender configuration into the outgoing root one field at
            // a time; the password is passed on as it is held in
            // ServerContext.Settings.SMTPPasswd.
            settings.SMTPServerLocation = ServerContext.Settings.SMTPServerLocation;
            settings.SMTPPort = ServerContext.Settings.SMTPPort;
            settings.SMTPSSLRequired = ServerContext.Settings.SMTPSSLRequired;
            settings.SMTPTLSRequired = ServerContext.Settings.SMTPTLSRequired;
            settings.SMTPAuthenticationRequired = ServerContext.Settings.SMTPAuthenticationRequired;
            settings.SMTPUser = ServerContext.Settings.SMTPUser;
            settings.SMTPPassword = ServerContext.Settings.SMTPPasswd;
            settings.DefaultEmailFriendlyName = ServerContext.Settings.DefaultEmailFriendlyName;
            settings.DefaultEmailAddress = ServerContext.Settings.DefaultEmailAddress;
            settings.EmailAlertsEnabled = ServerContext.Settings.EmailAlertsEnabled;

            // AddRange and Add append to whatever the caller's lists already hold, so the root
            // should arrive with empty EmailMasterList and EmailRecipients; calling this twice on
            // one root lists every entry twice.
            settings.EmailMasterList.AddRange(EmailSettings.GetEmailMasterList());

            foreach (EmailNotification emailNotification in EmailSettings.GetEmailRecipients())
            {
                // RecipientType and NotificationType are converted by numeric cast between two
                // enum types, so the two pairs of enums must keep matching underlying values; a
                // number with no named counterpart passes through unchanged rather than failing.
                settings.EmailRecipients.Add(new VigilEmailRecipient()
                {
                    Address = emailNotification.Address,
                    RecipientType = (ZentaDex.Settings.Support.EnumEmailRecipientType)emailNotification.RecipientType,
                    NotificationType = (ZentaDex.Settings.Support.EnumEmailNotificationType)emailNotification.NotificationType,
                    Enabled = emailNotification.Enabled,
                    Camera = emailNotification.Camera,
                    DIOInput = emailNotification.DIOInput,
                    VPOSException = emailNotification.VPOSException,
                    VPOSAlarmFlag = emailNotification.VPOSAlarmFlag,
                    VARule = emailNotification.VARule,
                });
            }
        }

        /// <summary>
        /// Produces one VigilAnalyticsDevice per dictionary entry, in the dictionary's enumeration
        /// order, and appends it to settings.Devices; an empty dictionary leaves Devices untouched.
        /// </summary>
        private static void AddExternalAnalyticsSettings(VigilExternalAnalyticsRoot settings)
        {
            Dictionary<string, AnalyticsDevice> devices = ExternalAnalytics.GetDevices();

            foreach (string? ipAddress in devices.Keys)
            {
                AnalyticsDevice analyticsDevice = devices[ipAddress];

                // DeviceTypeID carries the numeric value of DeviceType, and Key carries the
                // dictionary key so the receiver can match the device back to its IP address;
                // credentials and DataURL are copied unchanged.
                VigilAnalyticsDevice device = new VigilAnalyticsDevice()
                {
                    DeviceTypeID = (int)analyticsDevice.DeviceType,
                    VigilCameraNumber = analyticsDevice.VigilCameraNumber,
                    HTTPPort = analyticsDevice.HTTPPort,
                    HTTPSPort = analyticsDevice.HTTPSPort,
                    UseHTTPS = analyticsDevice.UseHTTPS,
                    Username = analyticsDevice.Username,
                    Password = analyticsDevice.Password,
                    VigilFrameDelay = analyticsDevice.VigilFrameDelay,

                    CollectCounters = analyticsDevice.CollectCounters,
                    CollectStatistics = analyticsDevice.CollectStatistics,
                    CollectedDataIsPrivate = analyticsDevice.CollectedDataIsPrivate,
                    DataURL = analyticsDevice.DataURL,
                    DisplayCountersInVigil =  analyticsDevice.DisplayCountersInVigil,
                    AlarmEventSendDelay = analyticsDevice.AlarmEventSendDelay,

                    Enabled = analyticsDevice.Enabled,
                    Key = ipAddress,
                };

                // Only the rule values are sent, so the keys of the Rules dictionary are dropped;
                // DisplayOption is converted by numeric cast into the settings enum.
                foreach (var ruleMap in analyticsDevice.Rules.Values)
                {
                    device.Rules.Add(new VigilAnalyticRuleMap()
                    {
                        Name = ruleMap.Name,
                        VigilRuleID = ruleMap.VigilRuleID,
                        Enabled = ruleMap.Enabled,
                        Silent = ruleMap.Silent,
                        DisplayOption = (EnumAnalyticsDisplayType)ruleMap.DisplayOption,
                        IsPrivate = ruleMap.IsPrivate
                    });
                }

                // The device is appended only after its rule list is filled, so each entry in
                // Devices is complete when added.
                settings.Devices.Add(device);
            }
        }

        /// <summary>
        /// Builds stream URLs for a camera type from request fields alone. Every input falls back
        /// to 0 when missing or unparsable, the third argument to GetIPCamURL is always an empty
        /// string, and the method returns true whatever the URLs turn out to be.
        /// </summary>
        private bool GetIPCameraURLResponse()
        {
            EnumIPCameraType cameraType = (EnumIPCameraType)NoneExceptionConvert.ToInt32WithDefault(Request.Field("CameraType", ""), 0);
            eIPCameraStreamType streamType = (eIPCameraStreamType)NoneExceptionConvert.ToInt32WithDefault(Request.Field("StreamType", ""), 0);
            int Fps = NoneExceptionConvert.ToInt32WithDefault(Request.Field("FPS", ""), 0);
            int Channel = NoneExceptionConvert.ToInt32WithDefault(Request.Field("Channel", ""), 0);

            IPCam ipCam = new IPCam();
            Response.AddParam("URL", ipCam.GetIPCamURL(cameraType, streamType, "", Fps, Channel));
            // SubURL is always requested with a fixed stream type constant instead of the caller's
            // StreamType, so the two URL calls differ only in that argument; both parameters are
            // added even if the results are identical.
            Response.AddParam("SubURL", ipCam.GetIPCamURL(cameraType, (eIPCameraStreamType)0x20000001, "", Fps, Channel));

            return true;
        }

        /// <summary>
        /// Answers with the text of a bool, so the client receives True or False in the Supported
        /// parameter.
        /// </summary>
        private bool GetSupportsSubStreamResponse()
        {
            EnumIPCameraType cameraType = (EnumIPCameraType)NoneExceptionConvert.ToInt32WithDefault(Request.Field("CameraType", ""), 0);
            eIPCameraStreamType streamType = (eIPCameraStreamType)NoneExceptionConvert.ToInt32WithDefault(Request.Field("StreamType", ""), 0);

            bool returnVal = true;

            // Onvif only supports Main
            if (cameraType == EnumIPCameraType.IPCAM_ONVIF && streamType == eIPCameraStreamType.IPCAM_SUB_STREAM)
            {
                returnVal = false;
            }

            Response.AddParam("Supported", returnVal.ToString());

            // The return value does not reflect the answer; true is returned even when Supported
            // is False.
            return true;
        }

        /// <summary>
        /// Collects at most one address per network card listed in the registry, in two passes:
        /// first the service names under NetworkCards, then the TCP/IP interface key named by each
        /// service.
        /// </summary>
        private static List<string> GetLocalNetworkAdapterIPs()
        {
            List<string> localIpAdresses = new();
            List<string> serviceNames = new();
            var hive = RegistryHive.LocalMachine;

            foreach (var subKeyName in RegistryUtil.GetSubKeyNames(hive, "SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion\\NetworkCards", 0))
            {
                string tempString = RegistryUtil.ReadStringValue(hive, $"SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion\\NetworkCards\\{subKeyName}", "ServiceName", "", 0);

                // A subkey without a ServiceName value reads back as the empty default and is
                // skipped, so it contributes no address.
                if (!string.IsNullOrEmpty(tempString))
                {
                    serviceNames.Add(tempString);
                }
            }

            foreach (var serviceName in serviceNames)
            {
                // The static IPAddress value is read first; when it is absent, empty, or its first
                // entry is blank, DhcpIPAddress from the same interface key is read in its place.
                string[]? githubAddresses = RegistryUtil.ReadMultiStringValue(hive, $"SYSTEM\\CurrentControlSet\\Services\\Tcpip\\Parameters\\Interfaces\\{serviceName}", "IPAddress", null, 0);

                // If empty result
                if (githubAddresses == null || githubAddresses.Length == 0 || string.IsNullOrEmpty(githubAddresses[0]))
                {
                    githubAddresses = RegistryUtil.ReadMultiStringValue(hive, $"SYSTEM\\CurrentControlSet\\Services\\Tcpip\\Parameters\\Interfaces\\{serviceName}", "DhcpIPAddress", null, 0);
                }

                // Only the first string of the chosen value is kept, so an adapter holding several
                // addresses contributes one; an adapter with neither value set contributes
                // nothing, and the returned list can be empty.
                if(githubAddresses != null && githubAddresses.Length != 0 && !string.IsNullOrEmpty(githubAddresses[0]))
                {
                    localIpAdresses.Add(githubAddresses[0]);
                }
            }

            return localIpAdresses;
        }

        /// <summary>
        /// Dispatches master-level operations on the upper-cased Operation field, so matching
        /// ignores case. An unrecognised or missing operation falls through the switch, adds no
        /// parameters and reports nothing back to the caller.
        /// </summary>
        private void BuildMasterResponse()
        {
            string Operation = Request.Field("Operation", "").ToUpper();

            switch (Operation)
            {
                case "DVRBOARD":
                    DVRBoardResponse();
                    break;
                case "GETBOARDDETAILS":
                    GetBoardDetailsResponse();
                    break;
                case "HIKCHANNELCOUNT":
                    HikChannelCountResponse();
                    break;
                case "HIKSUPPORTNONREALTIME":
                    HikSupportNonRealTimeResponse();
                    break;
                case "MAXMONITORS":
                    MaxMonitorsResponse();
                    break;
                case "ISV250ANALOGUTILITYRUNNING":
                    IsV250AnalogUtilityRunningResponse();
                    break;
                case "HIKNONREALTIME":
                    HikNonRealTimeResponse();
                    break;
                case "ISDRIVEWRITEABLE":
                    IsDriveWriteableResponse();
                    break;
                case "GETDRIVEFREESPACE":
                    GetDriveFreeSpaceResponse();
                    break;
                case "SETUSERLOGINEVENT":
                    SetUserLoginEventResponse();
                    break;
                case "TESTWATCHDOG":
                    SetTestWatchdogResponse();
                    break;
            }

            return;
        }

        /// <summary>
        /// A command with no inputs: no request fields are read and nothing is added to the
        /// response.
        /// </summary>
        private void SetTestWatchdogResponse()
        {
            ServerContext.Master.TestWatchdog();
            return;
        }

        /// <summary>
        /// Also a command with no inputs; the login event is raised on the master with no user
        /// details taken from the request.
        /// </summary>
        private void SetUserLoginEventResponse()
        {
            ServerContext.Master.SetUserLoginEvent();
            return;
        }

        /// <summary>
        /// Async falls back to false when missing or unparsable, and Drive to an empty string. The
        /// GetDriveFreeSpace flag is always added; the two byte counts follow only when the call
        /// succeeds, so a client must check the flag before reading them.
        /// </summary>
        private void GetDriveFreeSpaceResponse()
        {
            string driveLetter = Request.Field("Drive", "");
            bool async = NoneExceptionConvert.ToBooleanWithDefault(Request.Field("Async", ""), false);

            bool result;

            decimal freeBytesAvailableToCaller, totalNumberOfBytes;

            result = ServerContext.Master.GetDriveFreeSpace(driveLetter, out freeBytesAvailableToCaller, out totalNumberOfBytes, async);

            Response.AddParam("GetDriveFreeSpace", (result).ToString());
            if (result == true)
            {
                // Both counts are decimals, so ToString sends them as plain whole-number text when
                // they hold whole numbers.
                Response.AddParam("FreeBytesAvailableToCaller", (freeBytesAvailableToCaller).ToString());
                Response.AddParam("TotalNumberOfBytes", (totalNumberOfBytes).ToString());
            }

            return;
        }

        /// <summary>
        /// Drive is passed through as given, or as an empty string when missing, and the answer is
        /// the text of the returned bool.
        /// </summary>
        private void IsDriveWriteableResponse()
        {
            string driveLetter = Request.Field("Drive", "");
            bool async = NoneExceptionConvert.ToBooleanWithDefault(Request.Field("Async", ""), false);

            Response.AddParam("IsDriveWriteable", ServerContext.Master.IsDriveWriteable(driveLetter, async).ToString());
            return;
        }

        /// <summary>
        /// A GET-only property: Action GET adds the value, while any other Action, including a
        /// missing one, returns with nothing added and nothing changed.
        /// </summary>
        private void HikNonRealTimeResponse()
        {
            string Action = Request.Field("Action", "").ToUpper();

            if (Action == "GET")
            {
                Response.AddParam("HikNonRealTime", ServerContext.Master.HikNonRealTime.ToString());
            }

            return;
        }

        /// <summary>
        /// The reverse of the GET-only handlers: Action GET returns without adding anything, and
        /// any other Action assigns NewValue. The current value is the fallback, so a missing or
        /// unparsable NewValue leaves the flag as it was.
        /// </summary>
        private void IsV250AnalogUtilityRunningResponse()
        {
            string Action = Request.Field("Action", "").ToUpper();

            if (Action == "GET")
            {
                return;
            }

            ServerContext.Master.IsV250AnalogUtilityRunning = NoneExceptionConvert.ToBooleanWithDefault(Request.Field("NewValue", ""), ServerContext.Master.IsV250AnalogUtilityRunning);
        }

        /// <summary>
        /// GET-only in the same way as HikNonRealTimeResponse; other actions are ignored.
        /// </summary>
        private void MaxMonitorsResponse()
        {
            string Action = Request.Field("Action", "").ToUpper();

            if (Action == "GET")
            {
                Response.AddParam("MaxMonitors", ServerContext.Master.MaxMonitors.ToString());
            }

            return;
        }

        /// <summary>
        /// GET-only; a request without Action GET produces an empty response.
        /// </summary>
        private void HikSupportNonRealTimeResponse()
        {
            string Action = Request.Field("Action", "").ToUpper();

            if (Action == "GET")
            {
                Response.AddParam("HikSupportNonRealTime", ServerContext.Master.HikSupportNonRealTime.ToString());
            }
            return;
        }

        /// <summary>
        /// GET-only; the count is sent as the text of the property.
        /// </summary>
        private void HikChannelCountResponse()
        {
            string Action = Request.Field("Action", "").ToUpper();
            if (Action == "GET")
            {
                Response.AddParam("HikChannelCount", ServerContext.Master.HikChannelCount.ToString());
            }
            return;
        }

        /// <summary>
        /// DVRBoard is cast to int before ToString, so the client receives the enum's number rather
        /// than its name.
        /// </summary>
        private void DVRBoardResponse()
        {
            Response.AddParam("DVRBoard", ((int)ServerContext.Master.DVRBoard).ToString());
        }

        /// <summary>
        /// Sends a fixed set of board properties in one response with no Action check. The
        /// TVOutNumber parameter is filled from MDITVOutNumbers, so the response key and the
        /// property name differ.
        /// </summary>
        private void GetBoardDetailsResponse()
        {
            Response.AddParam("HardwareId", ServerContext.Master.HardwareId);
            Response.AddParam("BoardRevisionId", ServerContext.Master.BoardRevisionId);
            Response.AddParam("MaxVCapChannels", ServerContext.Master.MaxVCapChannels.ToString());
            Response.AddParam("FPGARevID", ServerContext.Master.FPGARevID);
            Response.AddParam("TVOutBoard", ServerContext.Master.TVOutBoard.ToString());
            Response.AddParam("VoiceBoard", ServerContext.Master.VoiceBoard.ToString());
            Response.AddParam("OverlayBoard", ServerContext.Master.OverlayBoard.ToString());
            Response.AddParam("TVOutNumber", ServerContext.Master.MDITVOutNumbers.ToString());
            Response.AddParam("Hik43xxCardChannelTotalNum", ServerContext.Master.Hik43xxCardChannelTotalNum.ToString());
        }

        /// <summary>
        /// Returns the inverse of requestHandled, which becomes true only in the default case or
        /// when a still shot fails. So any listed operation other than GETSTILLSHOT returns true,
        /// GETSTILLSHOT returns the result of GetStillShotResponse, and an unknown or missing
        /// Operation returns false. Matching ignores case through ToUpper.
        /// </summary>
        private bool BuildRecorderResponse()
        {
            bool requestHandled = false;
            string Operation = Request.Field("Operation", "").ToUpper();

            switch (Operation)
            {
                case "ISCHANNELCAPTURING":
                    IsChannelCapturingResponse();
                    break;
                case "HICAPLIVESHOWCAPTION":
                    HICAPLiveShowCaptionResponse();
                    break;
                case "SHOWHICAPFRAMES":
                    ShowHicapFramesResponse();
                    break;
                case "ACTIVECAMERAS":
                    ActiveCamerasResponse();
                    break;
                case "MOTIONTRIGGERBLOCKS":
                    MotionTriggerBlocksResponse();
                    break;
                case "MOTIONSENSITIVITY":
                    MotionSensitivityResponse();
                    break;
                case "MOTIONMASK":
                    MotionMaskResponse();
                    break;
                case "SHOWMOTIONALARM":
                    ShowMotionAlarmResponse();
                    break;
                case "SHOWMOTION":
                    ShowMotionResponse();
                    break;
                case "MOTIONSET":
                    MotionSetResponse();
                    break;
                case "REINITIALIZEMOTIONALARM":
                    ReinitializeMotionAlarmResponse();
                    break;
                case "PREVIEWMODE":
                    PreviewModeResponse();
                    break;
                case "ROTATECTRLENABLE":
                    RotateCtrlEnableResponse();
                    break;
                case "PANODISPLAYCTRL":
                    PanoDisplayCtrlResponse();
                    break;
                case "OSDSETFIXEDCAPTION":
                    OSDSetFixedCaptionResponse();
                    break;
                case "ONBOARDANALYTICSLICENSED":
                    OnboardAnalyticsLicensedResponse();
                    break;
                case "DIGITALPRESETSOURCEINFO":
                    DigitalPresetSourceInfoResponse();
                    break;
                case "SAVEDIGITALPTZSETTINGS":
                    SaveDigitalPTZSettingsResponse();
                    break;
                case "LOADDIGITALPTZSETTINGS":
                    LoadDigitalPTZSettingsResponse();
                    break;
                case "OVERRIDEFRAMERATE":
                    OverrideFrameRateResponse();
                    break;
                case "PANACTRLENABLE":
                    PanaCtrlEnableResponse();
                    break;
                case "GOTOPRESET":
                    GotoPresetResponse();
                    break;
                case "RESETDIGITALPTZ":
                    ResetDigitalPTZResponse();
                    break;
                case "REFRESH":
                    ReFreshResponse();
                    break;
                case "PUTZOOM":
                    PutZoomResponse();
                    break;
                case "VIEWDEGREEVAL":
                    ViewDegreeValResponse();
                    break;
                case "PANACTRL":
                    PanaCtrlResponse();
                    break;
                case "GETZOOMRATIO":
                    GetZoomRatioResponse();
                    break;
                case "CHANGEANALOGOUTMULTIPLEXERSHAPE":
                    ChangeAnalogOutMultiplexerShapeResponse();
                    break;
                case "SHOWANALOGOUTMULTIPLEXEROSD":
                    ShowAnalogOutMultiplexerOSDResponse();
                    break;
                case "SETANALOGOUTMULTIPLEXERCAMERA":
                    SetAnalogOutMultiplexerCameraResponse();
                    break;
                case "CLEARANALOGOUTMULTIPLEXERCHANNEL":
                    ClearAnalogOutMultiplexerChannelResponse();
                    break;
                case "STOPANALOGOUTMULTIPLEXERCHANNEL":
                    StopAnalogOutMultiplexerChannelResponse();
                    break;
                case "HASRENDERED":
                    HasRenderedResponse();
                    break;
                case "VATEST":
                    VATestResponse();
                    break;
                case "GETSTILLSHOT":
                    // GETSTILLSHOT is the only recorder operation whose outcome reaches the return
                    // value; a false result from GetStillShotResponse sets requestHandled to true,
                    // and the method then returns false.
                    requestHandled = !GetStillShotResponse();
                    break;
                default:
                    // Unknown operations add nothing to the response, so the false return is the
                    // caller's only signal.
                    requestHandled = true;
                    break;
            }

            return !requestHandled;
        }

        /// <summary>
        /// A missing or unparsable NewValue turns VA testing off, because the fallback here is
        /// false rather than the channel's current state.
        /// </summary>
        private void VATestResponse()
        {
            int channelNumber = NoneExceptionConvert.ToInt32WithDefault(Request.Field("Channel", ""), 0);

            // Setting this value enables/disables VA analytics testing on the channel
            ServerContext.Recorder.VATest(channelNumber, NoneExceptionConvert.ToBooleanWithDefault(Request.Field("NewValue", ""), false));
        }

        /// <summary>
        /// Channel, 0 when missing, is used directly as the index into HasRendered.
        /// </summary>
        private void HasRenderedResponse()
        {
            int channelNumber = NoneExceptionConvert.ToInt32WithDefault(Request.Field("Channel", ""), 0);

            Response.AddParam("HasRendered", ServerContext.Recorder.HasRendered[channelNumber].ToString());
        }

        /// <summary>
        /// The ratio is sent as the ToString text of whatever GetZoomRatio returns.
        /// </summary>
        private void GetZoomRatioResponse()
        {
            int channelNumber = NoneExceptionConvert.ToInt32WithDefault(Request.Field("Channel", ""), 0);

            Response.AddParam("GetZoomRatio", ServerContext.Recorder.GetZoomRatio(channelNumber).ToString());
        }

        /// <summary>
        /// Every field has a fallback of 0 or false, so a request carrying only Channel still calls
        /// PanaCtrl, with position 0,0 and CtrlEnable false.
        /// </summary>
        private void PanaCtrlResponse()
        {
            int channelNumber = NoneExceptionConvert.ToInt32WithDefault(Request.Field("Channel", ""), 0);
            int positionX = NoneExceptionConvert.ToInt32WithDefault(Request.Field("PositionX", ""), 0);
            int positionY = NoneExceptionConvert.ToInt32WithDefault(Request.Field("PositionY", ""), 0);
            bool ctrlEnable = NoneExceptionConvert.ToBooleanWithDefault(Request.Field("CtrlEnable", ""), false);

            ServerContext.Recorder.PanaCtrl(channelNumber, positionX, positionY, ctrlEnable);
        }

        /// <summary>
        /// Any Action other than GET, a missing one included, writes NewValue, and a missing or
        /// unparsable NewValue writes 0 rather than keeping the current angle.
        /// </summary>
        private void ViewDegreeValResponse()
        {
            int channelNumber = NoneExceptionConvert.ToInt32WithDefault(Request.Field("Channel", ""), 0);
            string Action = Request.Field("Action", "").ToUpper();

            if (Action == "GET")
            {
                Response.AddParam("ViewDegreeVal", ServerContext.Recorder.ViewDegreeVal[channelNumber].ToString());
            }
            else
            {
                ServerContext.Recorder.ViewDegreeVal[channelNumber] = NoneExceptionConvert.ToInt32WithDefault(Request.Field("NewValue", ""), 0);
            }
        }

        /// <summary>
        /// Reads the channel from the Cam field rather than Channel, unlike the other recorder
        /// handlers, and reads Zoom as the zoom-in flag with false as the fallback.
        /// </summary>
        private void PutZoomResponse()
        {
            int channelNumber = NoneExceptionConvert.ToInt32WithDefault(Request.Field("Cam", ""), 0);
            bool zoomIn = NoneExceptionConvert.ToBooleanWithDefault(Request.Field("Zoom", ""), false);
            int zoomTop = NoneExceptionConvert.ToInt32WithDefault(Request.Field("Top", ""), 0);
            int zoomLeft = NoneExceptionConvert.ToInt32WithDefault(Request.Field("Left", ""), 0);
            int zoomRight = NoneExceptionConvert.ToInt32WithDefault(Request.Field("Right", ""), 0);
            int zoomBottom = NoneExceptionConvert.ToInt32WithDefault(Request.Field("Bottom", ""), 0);

            // Fields are read top, left, right, bottom, but PutZoom takes left before top, so keep
            // this argument order in step with the PutZoom signature.
            ServerContext.Recorder.PutZoom(channelNumber, zoomIn, zoomLeft, zoomTop, zoomRight, zoomBottom);
        }

        /// <summary>
        /// Takes only a channel; no Action is read and nothing is sent back.
        /// </summary>
        private void ReFreshResponse()
        {
            int channelNumber = NoneExceptionConvert.ToInt32WithDefault(Request.Field("Channel", ""), 0);

            ServerContext.Recorder.ReFresh(channelNumber);

            return;
        }

        /// <summary>
        /// Takes only a channel and sends nothing back; Channel falls back to 0.
        /// </summary>
        private void ResetDigitalPTZResponse()
        {
            int channelNumber = NoneExceptionConvert.ToInt32WithDefault(Request.Field("Channel", ""), 0);
            ServerContext.Recorder.ResetDigitalPTZ(channelNumber);
            return;
        }

        /// <summary>
        /// The preset number travels in NewValue rather than in a dedicated field; both it and
        /// Channel fall back to 0.
        /// </summary>
        private void GotoPresetResponse()
        {
            int channelNumber = NoneExceptionConvert.ToInt32WithDefault(Request.Field("Channel", ""), 0);
            int presetNumber = NoneExceptionConvert.ToInt32WithDefault(Request.Field("NewValue", ""), 0);

            ServerContext.Recorder.GotoPreset(channelNumber, presetNumber);
            return;
        }

        /// <summary>
        /// Action GET returns without reporting anything. Any other Action writes NewValue with
        /// false as the fallback, so a missing or malformed value disables control on that channel.
        /// </summary>
        private void PanaCtrlEnableResponse()
        {
            int channelNumber = NoneExceptionConvert.ToInt32WithDefault(Request.Field("Channel", ""), 0);
            string Action = Request.Field("Action", "").ToUpper();

            if (Action == "GET")
            {
                return;
            }

            ServerContext.Recorder.PanaCtrlEnable[channelNumber] = NoneExceptionConvert.ToBooleanWithDefault(Request.Field("NewValue", ""), false);

            return;
        }

        /// <summary>
        /// A pure query: no Action is read and the result is always sent as True or False.
        /// </summary>
        private void IsChannelCapturingResponse()
        {
            int channelNumber = NoneExceptionConvert.ToInt32WithDefault(Request.Field("Channel", ""), 0);

            bool isCapturing = ServerContext.Recorder.IsChannelCapturing(channelNumber);

            Response.AddParam("IsChannelCapturing", isCapturing.ToString());
        }

        /// <summary>
        /// Applies to the recorder as a whole, so no Channel field is read. The set branch uses the
        /// current value as the fallback, so a missing NewValue writes back what is already there.
        /// </summary>
        private void HICAPLiveShowCaptionResponse()
        {
            string Action = Request.Field("Action", "").ToUpper();
            if (Action == "GET")
            {
                Response.AddParam("HICAPLiveShowCaption", ServerContext.Recorder.HICAPLiveShowCaption.ToString());
            }
            else
            {
                ServerContext.Recorder.HICAPLiveShowCaption = NoneExceptionConvert.ToBooleanWithDefault(Request.Field("NewValue", ""), ServerContext.Recorder.HICAPLiveShowCaption);
            }
            return;
        }

        /// <summary>
        /// Per-channel GET/set; on set, the entry's own current value is the fallback, so an
        /// unparsable NewValue leaves it unchanged.
        /// </summary>
        private void ShowHicapFramesResponse()
        {
            int ChannelNumber = NoneExceptionConvert.ToInt32WithDefault(Request.Field("Channel", ""), 0);
            string Action = Request.Field("Action", "").ToUpper();

            if (Action == "GET")
            {
                Response.AddParam("ShowHicapFrames", ServerContext.Recorder.ShowHicapFrames[ChannelNumber].ToString());
            }
            else
            {
                ServerContext.Recorder.ShowHicapFrames[ChannelNumber] = NoneExceptionConvert.ToBooleanWithDefault(Request.Field("NewValue", ""), ServerContext.Recorder.ShowHicapFrames[ChannelNumber]);
            }
            return;
        }

        /// <summary>
        /// IgnoreIPCameras falls back to false, so by default IP cameras are included in the list.
        /// </summary>
        private void ActiveCamerasResponse()
        {
            bool ignoreIPCameras = NoneExceptionConvert.ToBooleanWithDefault(Request.Field("IgnoreIPCameras", ""), false);

            int[] cameraList = ServerContext.Recorder.get_ActiveCameras(ignoreIPCameras);

            // The array's upper bound, not its length, is sent as camera_count.
            Response.AddParam("camera_count", cameraList.GetUpperBound(0).ToString());
            // Indices 1 through the upper bound are sent as Channel1, Channel2 and so on, and
            // index 0 is not sent. For example, a five-element array gives camera_count 4 and
            // Channel1 to Channel4; an empty array has upper bound -1, giving camera_count -1 and
            // no Channel entries.
            for (int i = 1; i <= cameraList.GetUpperBound(0); i++)
            {
                Response.AddParam($"Channel{i}", cameraList[i].ToString());
            }

            return;
        }

        /// <summary>
        /// Write-only, with no GET branch; a missing or unparsable NewValue sets the block count to
        /// 0.
        /// </summary>
        private void MotionTriggerBlocksResponse()
        {
            int channelNumber = NoneExceptionConvert.ToInt32WithDefault(Request.Field("Channel", ""), 0);

            ServerContext.Recorder.MotionTriggerBlocks[channelNumber] = NoneExceptionConvert.ToInt32WithDefault(Request.Field("NewValue", ""), 0);

            return;
        }

        /// <summary>
        /// Write-only like MotionTriggerBlocksResponse; a bad NewValue sets the sensitivity to 0.
        /// </summary>
        private void MotionSensitivityResponse()
        {
            int channelNumber = NoneExceptionConvert.ToInt32WithDefault(Request.Field("Channel", ""), 0);

            ServerContext.Recorder.MotionSensitivity[channelNumber] = NoneExceptionConvert.ToInt32WithDefault(Request.Field("NewValue", ""), 0);

            return;
        }

        /// <summary>
        /// Count says how many numbered fields to read; for example Count 3 reads MotionMask0,
        /// MotionMask1 and MotionMask2 into a three-element array. A missing Count gives 0 and an
        /// empty mask, a negative Count makes the array allocation throw, and each missing cell is
        /// false.
        /// </summary>
        private void MotionMaskResponse()
        {
            int channelNumber = NoneExceptionConvert.ToInt32WithDefault(Request.Field("Channel", ""), 0);
            int numCells = NoneExceptionConvert.ToInt32WithDefault(Request.Field("Count", ""), 0);
            bool[] maskValues = new bool[numCells];
            for (int i = 0; i < numCells; i++)
            {
                maskValues[i] = NoneExceptionConvert.ToBooleanWithDefault(Request.Field($"MotionMask{i}", ""), false);
            }
            // The whole array replaces the channel's mask in one assignment rather than cell by
            // cell.
            ServerContext.Recorder.MotionMask[channelNumber] = maskValues;

            return;
        }

        /// <summary>
        /// Per-channel GET/set that keeps the current value when NewValue cannot be parsed.
        /// </summary>
        private void RotateCtrlEnableResponse()
        {
            int channelNumber = NoneExceptionConvert.ToInt32WithDefault(Request.Field("Channel", ""), 0);

            string action = Request.Field("Action", "").ToUpper();
            if (action == "GET")
            {
                Response.AddParam("RotateCtrlEnable", ServerContext.Recorder.RotateCtrlEnable[channelNumber].ToString());
            }
            else
            {
                ServerContext.Recorder.RotateCtrlEnable[channelNumber] = NoneExceptionConvert.ToBooleanWithDefault(Request.Field("NewValue", ""), ServerContext.Recorder.RotateCtrlEnable[channelNumber]);
            }

            return;
        }

        /// <summary>
        /// Write-only; a missing or unparsable NewValue turns preview mode off, since the fallback
        /// is false.
        /// </summary>
        private void PreviewModeResponse()
        {
            int channelNumber = NoneExceptionConvert.ToInt32WithDefault(Request.Field("Channel", ""), 0);

            ServerContext.Recorder.PreviewMode[channelNumber] = NoneExceptionConvert.ToBooleanWithDefault(Request.Field("NewValue", ""), false);

            return;
        }

        /// <summary>
        /// Takes only a channel and sends nothing back.
        /// </summary>
        private void ReinitializeMotionAlarmResponse()
        {
            int channelNumber = NoneExceptionConvert.ToInt32WithDefault(Request.Field("Channel", ""), 0);

            ServerContext.Recorder.ReinitializeMotionAlarm(channelNumber);

            return;
        }

        /// <summary>
        /// Per-channel GET/set; the set branch keeps the current value when NewValue is missing or
        /// unparsable.
        /// </summary>
        private void MotionSetResponse()
        {
            int channelNumber = NoneExceptionConvert.ToInt32WithDefault(Request.Field("Channel", ""), 0);
            string action = Request.Field("Action", "").ToUpper();

            if (action == "GET")
            {
                Response.AddParam("MotionSet", ServerContext.Recorder.MotionSet[channelNumber].ToString());
            }
            else
            {
                ServerContext.Recorder.MotionSet[channelNumber] = NoneExceptionConvert.ToBooleanWithDefault(Request.Field("NewValue", ""), ServerContext.Recorder.MotionSet[channelNumber]);
            }

            return;
        }

        /// <summary>
        /// Per-channel GET/set with the same keep-current fallback as MotionSetResponse.
        /// </summary>
        private void ShowMotionResponse()
        {
            int channelNumber = NoneExceptionConvert.ToInt32WithDefault(Request.Field("Channel", ""), 0);
            string action = Request.Field("Action", "").ToUpper();

            if (action == "GET")
            {
                Response.AddParam("ShowMotion", ServerContext.Recorder.ShowMotion[channelNumber].ToString());
            }
            else
            {
                ServerContext.Recorder.ShowMotion[channelNumber] = NoneExceptionConvert.ToBooleanWithDefault(Request.Field("NewValue", ""), ServerContext.Recorder.ShowMotion[channelNumber]);
            }

            return;
        }

        /// <summary>
        /// Write-only, and unlike ShowMotionResponse the fallback is false, so a missing NewValue
        /// hides the alarm.
        /// </summary>
        private void ShowMotionAlarmResponse()
        {
            int channelNumber = NoneExceptionConvert.ToInt32WithDefault(Request.Field("Channel", ""), 0);

            ServerContext.Recorder.ShowMotionAlarm[channelNumber] = NoneExceptionConvert.ToBooleanWithDefault(Request.Field("NewValue", ""), false);

            return;
        }

        /// <summary>
        /// Takes only the channel, so no PTZ settings travel in the request or the response.
        /// </summary>
        private void LoadDigitalPTZSettingsResponse()
        {
            int channelNumber = NoneExceptionConvert.ToInt32WithDefault(Request.Field("Channel", ""), 0);

            ServerContext.Recorder.LoadDigitalPTZSettings(channelNumber);

            return;
        }

        /// <summary>
        /// Takes only the channel, like LoadDigitalPTZSettingsResponse.
        /// </summary>
        private void SaveDigitalPTZSettingsResponse()
        {
            int channelNumber = NoneExceptionConvert.ToInt32WithDefault(Request.Field("Channel", ""), 0);

            ServerContext.Recorder.SaveDigitalPTZSettings(channelNumber);

            return;
        }

        /// <summary>
        /// The value is a raw string both ways: GET sends it unconverted, and set stores NewValue
        /// as given, so a missing NewValue stores an empty string.
        /// </summary>
        private void DigitalPresetSourceInfoResponse()
        {
            int channelNumber = NoneExceptionConvert.ToInt32WithDefault(Request.Field("Channel", ""), 0);
            string action = Request.Field("Action", "").ToUpper();

            if (action == "GET")
            {
                Response.AddParam("DigitalPresetSourceInfo", ServerContext.Recorder.DigitalPresetSourceInfo[channelNumber]);
            }
            else
            {
                ServerContext.Recorder.DigitalPresetSourceInfo[channelNumber] = Request.Field("NewValue", "");
            }
            return;
        }

        /// <summary>
        /// Per-channel GET/set; the licence flag keeps its current value when NewValue is missing
        /// or unparsable.
        /// </summary>
        private void OnboardAnalyticsLicensedResponse()
        {
            int channelNumber = NoneExceptionConvert.ToInt32WithDefault(Request.Field("Channel", ""), 0);
            string action = Request.Field("Action", "").ToUpper();

            if (action == "GET")
            {
                Response.AddParam("OnboardAnalyticsLicensed", ServerContext.Recorder.OnboardAnalyticsLicensed[channelNumber].ToString());
            }
            else
            {
                ServerContext.Recorder.OnboardAnalyticsLicensed[channelNumber] = NoneExceptionConvert.ToBooleanWithDefault(Request.Field("NewValue", ""), ServerContext.Recorder.OnboardAnalyticsLicensed[channelNumber]);
            }

            return;
        }

        /// <summary>
        /// NewValue is passed as raw text, so a missing field sets an empty caption.
        /// </summary>
        private void OSDSetFixedCaptionResponse()
        {
            int channelNumber = NoneExceptionConvert.ToInt32WithDefault(Request.Field("Channel", ""), 0);

            ServerContext.Recorder.OSDSetFixedCaption(channelNumber, Request.Field("NewValue", ""));
            return;
        }

        /// <summary>
        /// GET sends the enum's ToString text, while the set branch parses NewValue as an integer
        /// and casts it to ePanoDisplayType. The fallback is the current value converted to int, so
        /// an unparsable NewValue keeps the setting.
        /// </summary>
        private void PanoDisplayCtrlResponse()
        {
            int channelNumber = NoneExceptionConvert.ToInt32WithDefault(Request.Field("Channel", ""), 0);
            string action = Request.Field("Action", "").ToUpper();

            if (action == "GET")
            {
                Response.AddParam("PanoDisplayCtrl", ServerContext.Recorder.PanoDisplayCtrl[channelNumber].ToString());
            }
            else
            {
                ServerContext.Recorder.PanoDisplayCtrl[channelNumber] = (ePanoDisplayType)NoneExceptionConvert.ToInt32WithDefault(Request.Field("NewValue", ""), (int)ServerContext.Recorder.PanoDisplayCtrl[channelNumber]);
            }

            return;
        }

        /// <summary>
        /// A missing or unparsable NewValue passes false, with no GET branch.
        /// </summary>
        private void OverrideFrameRateResponse()
        {
            int channelNumber = NoneExceptionConvert.ToInt32WithDefault(Request.Field("Channel", ""), 0);

            ServerContext.Recorder.OverrideFrameRate(channelNumber, NoneExceptionConvert.ToBooleanWithDefault(Request.Field("NewValue", ""), false));

            return;
        }

        /// <summary>
        /// Shape and OutputType are cast straight to their enums, so any integer a client sends
        /// reaches the recorder; all three fields fall back to 0.
        /// </summary>
        private void ChangeAnalogOutMultiplexerShapeResponse()
        {
            int monitorNumber = NoneExceptionConvert.ToInt32WithDefault(Request.Field("MonitorNumber", ""), 0);
            int shape = NoneExceptionConvert.ToInt32WithDefault(Request.Field("Shape", ""), 0);
            int outputType = NoneExceptionConvert.ToInt32WithDefault(Request.Field("OutputType", ""), 0);

            ServerContext.Recorder.ChangeAnalogOutMultiplexerShape(monitorNumber, (eAnalogMultiplexerShapes)shape, (eAnalogMultiplexerOutputType)outputType);

            return;
        }

        private void ShowAnalogOutMultiplexerOSDResponse()
        {
            return;
        }

        /// <summary>
        /// Walks every record in the request until EOF and applies each one that carries a
        /// MonitorNumber, so one request can reassign several monitor slots; records with an empty
        /// MonitorNumber are skipped.
        /// </summary>
        private void SetAnalogOutMultiplexerCameraResponse()
        {
            while (!Request.IsEOF())
            {
                if (!string.IsNullOrEmpty(Request.Field("MonitorNumber", "")))
                {
                    int monitorNumber = NoneExceptionConvert.ToInt32WithDefault(Request.Field("MonitorNumber", ""), 0);
                    int newChannelNumber = NoneExceptionConvert.ToInt32WithDefault(Request.Field("Channel", ""), 0);
                    int multiplexerChannel = NoneExceptionConvert.ToInt32WithDefault(Request.Field("MultiplexerChannel", ""), 0);

                    ServerContext.Recorder.SetAnalogOutMultiplexerCamera(monitorNumber, newChannelNumber, multiplexerChannel);

                    // A negative channel is first assigned like any other and then the multiplexer
                    // channel is stopped, so the stop always follows the assignment.
                    if (newChannelNumber < 0)
                    {
                        ServerContext.Recorder.StopAnalogOutMultiplexerChannel(monitorNumber, multiplexerChannel);
                    }
                }
                // MoveNext runs for every record, skipped ones included, so the loop always
                // advances through to EOF.
                Request.MoveNext();
            }

            return;
        }
    }
}
