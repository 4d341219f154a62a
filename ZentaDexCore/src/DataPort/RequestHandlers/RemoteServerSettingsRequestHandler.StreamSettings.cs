/*
 * Serves remote requests that read or change two groups of settings: the employee-exceptions mail
 * schedule, and the video stream setup of IP cameras whose type equals StreamSettingsCameraType.
 * Each dispatcher upper-cases the request's "Operation" field and returns false for operations it
 * does not handle. Reading a camera's streams fetches its capability JSON once, then fetches and
 * parses each stream's current configuration, and returns one JSON parameter per camera and
 * stream. Writing reads those same parameter names back and sends each stream as a query string to
 * the camera's apply URL. Camera numbers in requests are 1-based and map to settings index and
 * profile_no by subtracting one.
 */
using Newtonsoft.Json;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using Vigil.Utils;
using ZentaDex.Core.Utils;
using ZentaDex.Core.AdvancedReporting;
using static ZentaDex.Core.AdvancedReporting.EmployeeExceptionsMailSettings;
using Vigil.Settings.CameraSettings.StreamSettings;
using ATLVIGILLib;

namespace ZentaDex.Core.DataPort.RequestHandlers {
    internal partial class RemoteServerSettingsRequestHandler : RequestHandler {
        // camera type that supports dynamic stream settings
        private const int StreamSettingsCameraType = 73;

        /// <summary>
        /// Returns true only when the operation is one of the two mail-settings operations, so
        /// unmatched operations fall through as false.
        /// </summary>
        private bool AdvancedReportingResponse() {
            switch (Request.Field("Operation", "").ToUpper()) {
                case "GETEMPLOYEEEXCEPTIONSSETTINGS":
                    GetEmployeeExceptionsSettings();
                    return true;
                case "SETEMPLOYEEEXCEPTIONSSETTINGS":
                    SetEmployeeExceptionsSettings();
                    return true;
            }
            return false;
        }

        private void GetEmployeeExceptionsSettings() {
            EmployeeExceptionsMailSettings EESettings = new EmployeeExceptionsMailSettings();
            Response.AddParam("Enabled", EESettings.Enabled.ToString());
            // Recipients are joined with ";", the same separator SetEmployeeExceptionsSettings
            // splits on.
            Response.AddParam("Recipients", string.Join(";", EESettings.Recipients));
            Response.AddParam("IntervalValue", EESettings.IntervalValue.ToString());
            // Enum values go out as their integer values, which is the form
            // SetEmployeeExceptionsSettings parses and clamps.
            Response.AddParam("IntervalType", ((int)EESettings.IntervalType).ToString());
            Response.AddParam("DayOfWeek", ((int)EESettings.IntervalDayOfWeek).ToString());
            Response.AddParam("TimeOfDay", (EESettings.TimeOfDay.ToString()));
            // NextSend uses a fixed 24-hour format, for example "2024-01-05 14:30:00", which does
            // not depend on the server's culture.
            Response.AddParam("NextSend", EESettings.NextSend.ToString("yyyy-MM-dd HH:mm:ss"));
        }

        private void SetEmployeeExceptionsSettings() {
            // Each field falls back to a default when it does not parse: Enabled to false,
            // IntervalValue to 1 (not range-checked), and the enum fields to 0. IntervalType is
            // clamped to 0..1, so 5 becomes 1 and -3 becomes 0. DayOfWeek is clamped to Sunday (0)
            // through Saturday (6), so 9 becomes Saturday. An empty Recipients field splits into a
            // list that holds one empty string.
            EmployeeExceptionsMailSettings EESettings = new EmployeeExceptionsMailSettings {
                Enabled = NoneExceptionConvert.ToBooleanVerboseWithDefault(Request.Field("Enabled", ""), false),
                Recipients = Request.Field("Recipients", "").Split(';').ToList(),
                IntervalValue = NoneExceptionConvert.ToInt32WithDefault(Request.Field("IntervalValue", ""), 1),
                IntervalType = (EnumIntervalType)Math.Min(Math.Max(NoneExceptionConvert.ToInt32WithDefault(Request.Field("IntervalType", ""), 0), 0), 1),
                IntervalDayOfWeek = (DayOfWeek)Math.Min(Math.Max(NoneExceptionConvert.ToInt32WithDefault(Request.Field("DayOfWeek", ""), 0), (int) DayOfWeek.Sunday), (int) DayOfWeek.Saturday),
            };

            // TimeOfDay is assigned only when it parses, for example "08:30" becomes 8 h 30 min.
            // Otherwise the instance keeps whatever value it was built with.
            if (TimeSpan.TryParse(Request.Field("TimeOfDay", ""), out var timeOfDay)) {
                EESettings.TimeOfDay = timeOfDay;
            }

            EESettings.SaveSettings();
        }

        /// <summary>
        /// Returns the handler's result for a recognised stream operation, and false otherwise.
        /// </summary>
        private bool BuildCameraStreamSettingsResponse() {

            switch (Request.Field("Operation", "").ToUpper()) {
                case "GETSTREAMSETTINGS":
                    return HandleGetStreamSettings();
                case "SETSTREAMSETTINGS":
                    return HandleSetStreamSettings();
            }
            return false;
        }

        private bool HandleGetStreamSettings() {
            List<string> cameraList = StringUtil.Explode(Request.Field("Cameras", ""), ",", false, true, true);
            var configCvt = new StreamConfigConvert();
            foreach(var item in cameraList) {
                // The request uses 1-based camera numbers, so camera "3" reads settings index 2.
                var camId = NoneExceptionConvert.ToInt32WithDefault(item, 0);
                var ipCamSettings = ServerContext.Settings.get_IPCameraSettings(camId - 1, false);
                // Cameras of any other type are skipped without adding a response parameter.
                if (ipCamSettings.nType != StreamSettingsCameraType) {
                    continue;
                }
                // One HTTP request per camera. A null result means the capability could not be
                // read, and that camera then adds no stream parameters.
                StreamCapability capability = LoadStreamCapability(ipCamSettings);

                // stream 1-3
                if (capability != null) {
                    // Each stream adds a parameter such as "Camera3Stream2SettingsJSON".
                    // HandleSetStreamSettings reads back exactly these names.
                    foreach (int stream in new int[] { 1, 2, 3 }) {
                        var config = new StreamConfig() {
                            AvailableStreamOptions = LoadStreamOptions(stream, capability),
                        };
                        // Issues a separate HTTP request per stream, so a camera costs up to four
                        // requests in total.
                        LoadStreamConfig(stream, config, configCvt, ipCamSettings);
                        Response.AddParam($"Camera{item}Stream{stream}SettingsJSON", JsonConvert.SerializeObject(config));
                    }
                }
            }
            // Returns true even when every camera was skipped or failed.
            return true;
        }

        /// <summary>
        /// Returns null for any codec other than MJPEG on stream 3, and LoadStreamOptions then
        /// leaves that codec out. Stream 3 can therefore offer only MJPEG. MJPEG gets an empty
        /// CodecOptions. H.264 also gets profiles. Other codecs get every list except profiles.
        /// </summary>
        private CodecOptions LoadCodecOptions(string codecname, int stream, StreamCapability capability) {
            if (codecname != "MJPEG" && stream == 3) {
                return null;
            }

            var codecOptions = new CodecOptions();
            if (codecname == "H.264") {
                codecOptions.Profile = new List<string>();
                // SingleOrDefault throws when two entries share the name. When none matches, the
                // following member access throws. Neither is caught along this call path.
                var items = capability.basic.SingleOrDefault(p => p.name == "h264_profile").value.option;
                foreach (var item in items) {
                    // Option entries are lists, and element [1] is the value taken. Entries with
                    // fewer than two elements are skipped. The same rule applies to each option
                    // list below.
                    if (item.Count > 1) {
                        codecOptions.Profile.Add(item[1]);
                    }
                }
            }
            if (codecname != "MJPEG") {
                codecOptions.BitrateMode = new List<string>();
                var item = capability.basic.SingleOrDefault(p => p.name == "bitrate_mode");
                foreach (var bm in item.value.option) {
                    if (bm.Count > 1) {
                        codecOptions.BitrateMode.Add(bm[1]);
                    }
                }

                item = capability.basic.SingleOrDefault(p => p.name == "gopsize");
                // The GOP and bitrate ranges are copied directly from the capability's min and
                // max.
                codecOptions.MinGOP = item.value.min;
                codecOptions.MaxGOP = item.value.max;

                item = capability.basic.SingleOrDefault(p => p.name == "bitrate");
                codecOptions.MinTargetBitrate = item.value.min;
                codecOptions.MaxTargetBitrate = item.value.max;

                codecOptions.SmartStream = new List<string>();
                item = capability.basic.SingleOrDefault(p => p.name == "SmartCoreMode");
                foreach (var sc in item.value.option) {
                    if (sc.Count > 1) {
                        codecOptions.SmartStream.Add(sc[1]);
                    }
                }

                codecOptions.ExtensionOption = new List<string>();
                item = capability.basic.SingleOrDefault(p => p.name == "h264_extension_option");
                foreach (var eo in item.value.option) {
                    if (eo.Count > 1) {
                        codecOptions.ExtensionOption.Add(eo[1]);
                    }
                }                
            }

            return codecOptions;
        }

        /// <summary>
        /// Builds the choices a client may pick for one stream, with per-codec details taken from
        /// LoadCodecOptions. The description length limit is a fixed 30.
        /// </summary>
        private StreamOptions LoadStreamOptions(int stream, StreamCapability capability) {
            var streamOptions = new StreamOptions {
                DescriptionMaxLength = 30,
                FrameRate = new List<string>(),
            };
            var items = capability.basic.SingleOrDefault(p => p.name == "framerate");
            // Frame rates are listed from highest to lowest, so min 1 and max 30 yield "30", "29",
            // …, "1". If min exceeds max, the list is empty.
            for (int i=items.value.max; i>=items.value.min; i--) {
                streamOptions.FrameRate.Add(i.ToString());
            }

            streamOptions.Resolution = new List<string>();
            // Resolution is found by its presentation label, which carries the stream number, for
            // example "Resolution(Stream 2)". Unlike the other options, it takes element [0] of
            // each entry.
            var resolution = capability.basic.SingleOrDefault(p => p.presentation == $"Resolution(Stream {stream})");
            foreach(var item in resolution.value.option) {
                if (item.Count > 0) {
                    streamOptions.Resolution.Add(item[0]);
                }
            }

            var quality = capability.basic.SingleOrDefault(p => p.name == "quality");
            streamOptions.MinQuality = quality.value.min;
            streamOptions.MaxQuality = quality.value.max;

            streamOptions.Codec = new Dictionary<string, CodecOptions>();
            var codecs = capability.basic.SingleOrDefault(p => p.name == "codec");
            // Codec names come from element [1]. A repeated name overwrites the earlier dictionary
            // entry.
            foreach (var entry in codecs.value.option) {
                if (entry.Count > 1) {
                    var name = entry[1];
                    var co = LoadCodecOptions(name, stream, capability);
                    if (co != null) {
                        streamOptions.Codec[name] = co;
                    }
                }
            }

            return streamOptions;
        }

        private StreamCapability LoadStreamCapability(tagIPCameraSettings ipCamSettings) {
            // The capability is requested over plain http with the camera's stored user name and
            // password.
            var baseUri = $"http://{ipCamSettings.bstrAddress}/cgi-bin/admin/capability.cgi";
            var requestUri = $"{baseUri}?msubmenu=cap&action=view";
            var response = HttpClientUtil.SendTextRequest(baseUri, requestUri, ipCamSettings.bstrUserName, ipCamSettings.bstrPassword);
            // Only the deserialization is guarded. An exception from SendTextRequest itself is not
            // caught here.
            try {
                if (!string.IsNullOrEmpty(response)) {
                    // The response is expected to be a JSON array, and only its first element is
                    // used. An empty response, an empty array or unparseable JSON returns null,
                    // and a parse error is logged.
                    var camCaps = JsonConvert.DeserializeObject<List<StreamCapability>>(response);
                    if (camCaps != null && camCaps.Count > 0) {
                        return camCaps[0];
                    }
                }
            } catch(Exception e) {
                Log.Error(e.ToString());
            }
            return null;
        }

        private void LoadStreamConfig(int stream, 
            StreamConfig config, 
            StreamConfigConvert configCvt, 
            tagIPCameraSettings ipCamSettings) {
            // The type check is repeated, so calls from any path leave other camera types
            // untouched.
            if (ipCamSettings.nType != StreamSettingsCameraType) {
                return;
            }

            var baseUri = $"http://{ipCamSettings.bstrAddress}/cgi-bin/admin/basic.cgi";
            // profile_no is 0-based, so stream 1 reads profile 0.
            var requestUri = $"{baseUri}?msubmenu=video&action=view&profile_no={stream-1}";
            var response = HttpClientUtil.SendTextRequest(baseUri, requestUri, ipCamSettings.bstrUserName, ipCamSettings.bstrPassword);
            if (!string.IsNullOrEmpty(response)) {
                var dict = new Dictionary<string, string>();
                // The reply is read as "key=value" lines separated by CRLF, and a later duplicate
                // key overwrites an earlier one. Because empty pieces are dropped, "key=" has only
                // one part and is skipped. "a=b=c" keeps only "b" as the value of "a".
                var rows = response.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                foreach (var row in rows) {
                    var pair = row.Split(new char[] { '=' }, StringSplitOptions.RemoveEmptyEntries);
                    if (pair.Length > 1) {
                        dict[pair[0]] = pair[1];
                    }
                }
                // Keys read through the indexer are required. A missing key throws
                // KeyNotFoundException, which is logged, and fields already assigned before it
                // keep their values. "bitrate" and "quality" are optional and are checked first.
                try {
                    config.Codec = configCvt.CodecToKey(dict["codec"]);
                    config.Description = dict["codec_name"];
                    config.Resolution = dict["resolution"];
                    config.FrameRate = dict["framerate"];
                    config.GOP = NoneExceptionConvert.ToInt32WithDefault(dict["gopsize"], 0);
                    config.Profile = configCvt.ProfileToKey(dict["h264_profile"]);
                    config.BitrateMode = configCvt.BitrateModeToKey(dict["bitratemode"]);
                    if (dict.ContainsKey("bitrate")) {
                        config.TargetBitrate = NoneExceptionConvert.ToInt32WithDefault(dict["bitrate"], 0);
                    }
                    if (dict.ContainsKey("quality")) {
                        config.Quality = NoneExceptionConvert.ToInt32WithDefault(dict["quality"], 0);
                    }
                    config.SmartStream = configCvt.SmartStreamToKey(dict["SmartCoreMode"]);
                    config.ExtensionOption = configCvt.ExtensionOptionToKey(dict["h264_extension_option"]);
                } catch(Exception e) {
                    Log.Error(e.ToString());
                }
            }
        }

        /// <summary>
        /// For each camera, stream fields are read from 1 upward until the first missing or empty
        /// one. If fields exist for streams 1 and 3 but not 2, only stream 1 is applied.
        /// </summary>
        private bool HandleSetStreamSettings() {
            List<string> cameraList = StringUtil.Explode(Request.Field("Cameras", ""), ",", false, true, true);
            var configCvt = new StreamConfigConvert();
            foreach (var item in cameraList) {
                var camId = NoneExceptionConvert.ToInt32WithDefault(item, 0);
                var ipCamSettings = ServerContext.Settings.get_IPCameraSettings(camId - 1, false);
                int stream = 1;
                while (true) {
                    var json = Request.Field($"Camera{item}Stream{stream}SettingsJSON", "");
                    if (string.IsNullOrEmpty(json)) {
                        break;
                    }

                    // Malformed JSON makes DeserializeObject throw, and that exception is not
                    // caught in this method.
                    var config = JsonConvert.DeserializeObject<StreamConfig>(json);
                    // Camera type is not checked here. SaveStreamConfig ignores cameras of other
                    // types.
                    SaveStreamConfig(stream, config, configCvt, ipCamSettings);
                    stream++;
                }
            }
            return true;
        }

        private void SaveStreamConfig(int stream,
            StreamConfig config,
            StreamConfigConvert configCvt,
            tagIPCameraSettings ipCamSettings) {
            if (ipCamSettings.nType != StreamSettingsCameraType) {
                return;
            }

            var baseUri = $"http://{ipCamSettings.bstrAddress}/cgi-bin/admin/basic.cgi";
            // Uses the same basic.cgi endpoint as LoadStreamConfig, but with action=apply and the
            // 0-based profile number.
            var requestUri = $"{baseUri}?msubmenu=video&action=apply&profile_no={stream-1}";
            requestUri = AppendStreamConfigParams(requestUri, stream, config, configCvt);
            var response = HttpClientUtil.SendTextRequest(baseUri, requestUri, ipCamSettings.bstrUserName, ipCamSettings.bstrPassword);
        }

        /// <summary>
        /// Appends each setting as a URL-escaped query parameter. Streams 1 and 2 send the codec,
        /// and for codecs other than MJPEG they also send GOP, bitrate mode, bitrate, smart-stream
        /// mode and extension option. Stream 3 sends no codec or encoder fields. Every stream sends
        /// description, resolution, frame rate and quality. For example, stream 1 with MJPEG sends
        /// codec, codec_name, resolution, framerate and quality.
        /// </summary>
        private string AppendStreamConfigParams(string requestUri, int stream, StreamConfig config, StreamConfigConvert configCvt) {
            
            if (stream != 3) {
                requestUri += "&codec=" + EncodeQueryValue(configCvt.CodecToValue(config.Codec));
                if (config.Codec != "MJPEG") {
                    requestUri += $"&gopsize={config.GOP}";
                    requestUri += "&bitrate_mode=" + EncodeQueryValue(configCvt.BitrateModeToValue(config.BitrateMode));
                    requestUri += $"&bitrate={config.TargetBitrate}";
                    requestUri += "&SmartCoreMode=" + EncodeQueryValue(configCvt.SmartStreamToValue(config.SmartStream));
                    requestUri += "&h264_extension_option=" + EncodeQueryValue(configCvt.ExtensionOptionToValue(config.ExtensionOption));
                }
            }

            requestUri += "&codec_name=" + EncodeQueryValue(config.Description);
            requestUri += "&resolution=" + EncodeQueryValue(config.Resolution);
            requestUri += "&framerate=" + EncodeQueryValue(config.FrameRate);

            // The H.264 profile is appended only when config.Codec, as received in the JSON,
            // equals "H.264". This check runs for stream 3 as well.
            if (config.Codec == "H.264") {
                requestUri += "&h264_profile=" + EncodeQueryValue(configCvt.ProfileToValue(config.Profile));
            }
            requestUri += $"&quality={config.Quality}";

            return requestUri;
        }

        /// <summary>
        /// A null value becomes an empty string. Escaping turns "Front Door" into "Front%20Door".
        /// </summary>
        private static string EncodeQueryValue(object value) {
            return Uri.EscapeDataString(value?.ToString() ?? "");
        }

        /// <summary>
        /// Adds CapabilitiesJSON only when IncludeCaps parses as true. It then fills each
        /// configuration section in order and serializes the whole root into SettingsJSON.
        /// </summary>
        private bool GetServerSettingsResponse() {
            try {
                if (NoneExceptionConvert.ToBooleanWithDefault(Request.Field("IncludeCaps", ""), false)) {
                    Response.AddParam("CapabilitiesJSON", GetCapabilities().ToJson(false));
                }

                var vigilConfig = new ZentaDex.Settings.Configuration.VigilConfigurationRoot();

                AddCameraSettings(vigilConfig.CameraSetup);

                AddServerSettings(vigilConfig.ServerSettings);

                AddMediaDrivesSettings(vigilConfig.MediaDrives); 

                AddCOMPortSettings(vigilConfig.COMPorts);

                AddUsersSettings(vigilConfig.Users);

                AddRelaysAlarmsSettings(vigilConfig.RelaysAlarms);

                AddDataSettings(vigilConfig.Data);

                AddAudioSettings(vigilConfig.Audio);

                AddEmailOverviewSettings(vigilConfig.EmailOverview);

                AddExternalAnalyticsSettings(vigilConfig.ExternalAnalytics);

                Response.AddParam("SettingsJSON", vigilConfig.ToJson());

                return true;
            }
            catch (Exception e) {
                Log.Error(e.ToString());
            }
            return false;
        }
    }
}
