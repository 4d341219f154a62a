/*
 * Handles external analytics commands. UpdateOnboardLicensedCameras is always handled here. For
 * any other operation, if the analytics bridge process is running, the whole request is copied
 * into a Request, sent to the bridge on the local machine, and the bridge's reply becomes the
 * response. Only when the bridge is not running are GetDevice, GetDeviceProperties,
 * GetDeviceRules, SaveDevice and GetStatus served in-process, from the ExternalAnalytics device
 * dictionary and per-camera VA settings. ParserToRequest does the field-by-field copying in both
 * directions.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using ATLEXTERNALANALYTICSLib;
using ATLIPCAMERALib;
using ATLPARSERLib;
using ATLREQUESTLib;
using ATLVIGILLib;
using Vigil.PInvoke;
using Vigil.Utils;
using ZentaDex.Core.Analytics;
using ZentaDex.Core.Analytics.External;
using ZentaDex.Core.Utils;

namespace ZentaDex.Core.DataPort.RequestHandlers
{
    class ExternalAnalyticsRequestHandler : RequestHandler
    {
        public ExternalAnalyticsRequestHandler(Parser request, Socket socket, ZentaDexContext serverContext) : base(request, socket, serverContext) { }
        public override void BuildResponse()
        {
            var operation = Request.Field("Operation", "");
            // Operation is echoed first, so an unknown operation with no bridge running gets only
            // this parameter back.
            Response.AddParam("Operation", operation);
            if (operation == "UpdateOnboardLicensedCameras")
            {
                HandleUpdateOnboardLicensedCameras();
            }
            else if (ExternalAnalytics.IsVigilAnalyticsBridgeRunning())
            {
                // If the bridge returns null, the response keeps only the echoed Operation. On
                // success, the whole Response is replaced, so the echo survives only if the
                // bridge's reply contains it.
                var resp = SendRequestToVigilAnalyticsBridge(ParserToRequest(Request));
                if (resp != null)
                {
                    Response = ParserToRequest(resp);
                    // The forwarded reply is encrypted exactly when the incoming request was.
                    Response.EncryptData = Request.WasEncrypted();
                }
            }
            else
            {
                switch (operation)
                {
                    case "GetDevice":
                        HandleGetDevice();
                        break;
                    case "GetDeviceProperties":
                        HandleGetDeviceProperties();
                        break;
                    case "GetDeviceRules":
                        HandleGetDeviceRules();
                        break;
                    case "SaveDevice":
                        HandleSaveDevice();
                        break;
                    case "GetStatus":
                        HandleGetStatus();
                        break;
                    default:
                        break;
                }
            }
        }
        /// <summary>
        /// Reads Cam1 to Cam256 into OnboardAnalyticsLicensed slots 0 to 255. A missing or
        /// unparsable field counts as false, so any camera left out of the request is marked
        /// unlicensed.
        /// </summary>
        private void HandleUpdateOnboardLicensedCameras()
        {
            for (int i = 1; i <= 256; ++i)
            {
                bool cameraLicensed = NoneExceptionConvert.ToBooleanVerboseWithDefault(Request.Field("Cam" + i.ToString(), ""), false);
                ServerContext.Recorder.OnboardAnalyticsLicensed[i - 1] = cameraLicensed;
            }
            Response.AddParam("Result", "OK");
        }

        /// <summary>
        /// Handles one camera per request record. Records whose VigilCameraNumber is missing or not
        /// positive are skipped without any output.
        /// </summary>
        private void HandleGetDevice()
        {
            while (!Request.IsEOF())
            {
                AnalyticsDevice device = null;

                int cameraNum = NoneExceptionConvert.ToInt32WithDefault(Request.Field("VigilCameraNumber", ""), 0);
                if (cameraNum > 0)
                {
                    //  Check if a device has already been configured for this camera
                    foreach (AnalyticsDevice d in ExternalAnalytics.GetDevices().Values)
                    {
                        // An already configured device for the camera takes priority over one
                        // derived from its camera settings.
                        if (d.VigilCameraNumber == cameraNum)
                        {
                            device = d;
                            break;
                        }
                    }

                    //  Check if camera supports External Analytics
                    if (device == null)
                    {
                        // Camera settings are zero-based, so camera number 1 reads slot 0.
                        tagIPCameraSettings vigilCamSettings = ServerContext.Settings.get_IPCameraSettings(cameraNum - 1, false);

                        if (vigilCamSettings.bEnable != 0)
                        {
                            eAnalyticsDeviceType deviceType = ExternalAnalytics.GetDeviceTypeByIPCameraType((EnumIPCameraType)vigilCamSettings.nType);

                            // Device types ordered before eUnknownAnalytics are treated as
                            // supported.
                            if (deviceType < eAnalyticsDeviceType.eUnknownAnalytics)
                            {
                                device = new AnalyticsDevice()
                                {
                                    DeviceType = deviceType,
                                    VigilCameraNumber = cameraNum,
                                    Username = vigilCamSettings.bstrUserName,
                                    Password = vigilCamSettings.bstrPassword,
                                };
                            }
                        }
                    }

                    // This reports True for configured devices as well as for supported cameras
                    // found above.
                    Response.AddParam("CameraSupportsAnalytics", (device != null).ToString());

                    // An unsupported camera still gets a device with only its number set, so
                    // ToRequest emits a full set of fields for it.
                    if (device == null)
                        device = new AnalyticsDevice() { VigilCameraNumber = cameraNum };

                    device.ToRequest(Response);
                }

                Request.MoveNext();
            }

            Response.AddParam("Result", "OK");
        }
        private void HandleGetDeviceProperties()
        {
            // Iterates each device type from ePivot up to, but not including, eUnknownAnalytics,
            // which relies on the enum's declared order.
            for (eAnalyticsDeviceType deviceType = eAnalyticsDeviceType.ePivot; deviceType < eAnalyticsDeviceType.eUnknownAnalytics; ++deviceType)
            {
                DeviceProperties prop = ExternalAnalytics.GetDeviceProperties(deviceType);
                prop.ToRequest(Response);
            }

            Response.AddParam("Result", "OK");
        }
        private void HandleGetDeviceRules()
        {
            AnalyticsDevice device = new AnalyticsDevice();
            device.FromParser(Request);

            // A connection failure adds Error "ConnectFailed" but still returns the device fields.
            // No Result parameter is added on either path.
            if (!ExternalAnalytics.GetRulesFromDevice(device, NoneExceptionConvert.ToBooleanVerboseWithDefault(Request.Field("UseUserSettings", ""), false)))
            {
                Response.AddParam("Error", "ConnectFailed");
            }
            device.ToRequest(Response);
        }
        /// <summary>
        /// The order matters. The camera's VA settings are loaded first, the old entry is removed
        /// by key, and it is re-added only when enabled. The rules are then synced, with a null
        /// device for a disabled entry, and settings and devices are saved before capture is
        /// restarted.
        /// </summary>
        private void HandleSaveDevice()
        {
            AnalyticsDevice device = new AnalyticsDevice();
            device.FromParser(Request);

            VASettings vaSettings = new VASettings()
            {
                Camera = device.VigilCameraNumber,
            };

            vaSettings.LoadSettings();

            Dictionary<string, AnalyticsDevice> devices = ExternalAnalytics.GetDevices();
            if (devices.ContainsKey(device.Key))
                devices.Remove(device.Key);

            if (device.Enabled)
            {
                //  Add to devices.
                devices[device.Key] = device;
            }
            else
            {
                device = null;
            }

            ExternalAnalytics.SyncAnalyticsDeviceVARules(device, vaSettings);

            vaSettings.SaveSettings();
            ServerContext.ExternalAnalytics.SaveDevices(devices);
            ServerContext.StartCapture();

            Response.AddParam("Result", "OK");
        }
        private void HandleGetStatus()
        {
            foreach (AnalyticsDevice device in ExternalAnalytics.GetDevices().Values)
            {
                Response.AddParam("VigilCameraNumber", device.VigilCameraNumber.ToString());

                DeviceProperties prop = ExternalAnalytics.GetDeviceProperties(device.DeviceType);
                Response.AddParam("DeviceName", prop?.DeviceName ?? "Unknown");

                Response.AddParam("Enabled", device.Enabled.ToString());

                // An enabled device whose listener state cannot be read gets no IsListening or
                // Status parameters.
                if (device.Enabled)
                {
                    bool isListening;
                    string statusString;
                    if (ServerContext.ExternalAnalytics.GetListenerState(device.Key, out isListening, out statusString))
                    {
                        Response.AddParam("IsListening", isListening.ToString());
                        Response.AddParam("Status", statusString);
                    }
                }
                else
                {
                    Response.AddParam("IsListening", false.ToString());
                    Response.AddParam("Status", "Disabled");
                }
            }

            Response.AddParam("Result", "OK");
        }

        private Parser SendRequestToVigilAnalyticsBridge(Request request)
        {
            // The bridge port comes from the registry, defaulting to 33901, and the request is
            // sent to the loopback address.
            int vaBridgeRemotingPort = RegistryUtil.ReadIntValue(RegistryHive.HKEY_LOCAL_MACHINE, @"SOFTWARE\ZenleBex\ExternalAnalytics", "ServerPort", 33901, RegistryView.Default);
            return NetworkUtil.SendRequest(request, "127.0.0.1", vaBridgeRemotingPort, 30000);
        }
        /// <summary>
        /// Flattens every record of the parser into one Request. Field names are read by index
        /// until an empty name marks the end of a record. The cursor is rewound first and left at
        /// EOF afterwards.
        /// </summary>
        private Request ParserToRequest(Parser parser)
        {
            Request request = new Request();

            parser.MoveFirst();
            while (!parser.IsEOF())
            {
                int i = 0;
                string fieldName = "";

                while (true)
                {
                    fieldName = parser.FieldName[i];
                    i++;

                    if (String.IsNullOrEmpty(fieldName))
                        break;

                    request.AddParam(fieldName, parser.Field(fieldName, ""));
                }

                parser.MoveNext();
            }

            return request;
        }
    }
}
