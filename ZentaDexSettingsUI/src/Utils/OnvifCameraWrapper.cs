/*
 * Wraps a ZentaDexService to read and change one ONVIF camera's media profiles, encoder settings,
 * imaging settings, video source configurations, clock and firmware, keeping each result cached
 * for the current connection. Initialize stores the connection parameters, and any change to them
 * clears every cache through Reset. Many getters first call LoadCameraInfo, which fetches the
 * camera info once and keeps it only when its ErrCode is 0; its capability flags decide whether
 * the Media2 or the older Media service calls are used. The setters send back the objects that the
 * getters cached and returned, so a caller edits those objects in place and then calls the
 * matching setter. A setter called before its getter has nothing to send: encoder and date/time
 * setters return false, while the imaging and video source setters return true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using ZentaDex.Settings.Support.Onvif;

namespace ZentaDex.Settings.UI.Utils
{
    public class OnvifCameraWrapper
    {
        /// <summary>
        /// Flattened view of one camera media profile, built by GetMediaProfiles; ToString gives
        /// the profile Name.
        /// </summary>
        public class MediaProfileItem
        {
            public override string ToString()
            {
                return Name;
            }

            public string Name { get; set; } = "";
            public string Token { get; set; } = "";
            /// <summary>
            /// Token of the profile's first video encoder; GetEncoderOptions sends it together with
            /// Token.
            /// </summary>
            public string EncoderToken { get; set; } = "";
            public string StreamURI { get; set; } = "";
            /// <summary>
            /// SourceToken of the profile's first video source configuration, or empty when the
            /// profile has none; GetVideoSources and GetVideoSourceOptions match sources on this
            /// value.
            /// </summary>
            public string VideoSourceToken { get; set; } = "";
        }

        public class VideoSourceItem
        {
            public override string ToString()
            {
                return Token;
            }

            public string Token { get; set; } = "";
        }

        /// <summary>
        /// Codec-neutral, editable copy of one encoder configuration, filled by GetEncoderSettings
        /// from either a Media2 or a Media configuration.
        /// </summary>
        public class EncoderSettings
        {
            public string Token { get; set; } = "";
            public string Name { get; set; } = "";
            public string Encoding { get; set; } = "";
            public string Profile { get; set; } = "";
            public ResolutionItem Resolution { get; set; } = new ResolutionItem();
            public int FrameRate { get; set; }
            public int GOP { get; set; }
            public int BitRate { get; set; }
            public bool ConstantBitRate { get; set; }
            public int Quality { get; set; }
            /// <summary>
            /// Holds the device configuration object the entry was built from; SetEncoderSettings
            /// writes the edited fields back into it. The plain object default matches neither type
            /// test there, so such an entry is not sent.
            /// </summary>
            public object InnerConfig { get; set; } = new object();
        }

        /// <summary>
        /// Allowed values for one encoding; each Supported flag tells whether the matching Min/Max
        /// or list values were filled, otherwise they stay at 0 or empty.
        /// </summary>
        public class EncoderOptions
        {
            public string Encoding { get; set; } = "";
            public List<ResolutionItem> Resolutions { get; set; } = new List<ResolutionItem>();
            public bool FrameRateSupported { get; set; }
            public bool GOPSupported { get; set; }
            public int GOPMin { get; set; }
            public int GOPMax { get; set; }
            public bool ProfilesSupported { get; set; }
            public List<string> Profiles { get; set; } = new List<string>();
            public bool BitRateSupported { get; set; }
            public int BitRateMin { get; set; }
            public int BitRateMax { get; set; }
            public bool ConstantBitrateSupported { get; set; }
            public int QualityMin { get; set; }
            public int QualityMax { get; set; }
            /// <summary>
            /// Filled in descending order on both paths, highest rate first.
            /// </summary>
            public List<int> FrameRates { get; set; } = new List<int>();
        }

        /// <summary>
        /// Wraps a device resolution; ToString gives e.g. "1920x1080" for Width 1920 and Height
        /// 1080.
        /// </summary>
        public class ResolutionItem
        {
            public override string ToString()
            {
                return $"{Resolution.Width}x{Resolution.Height}";
            }

            public OnvifVideoResolution Resolution { get; set; } = new OnvifVideoResolution();
        }

        private readonly ZentaDexService serverService;
        /// <summary>
        /// The five connection values are passed on every service call and change only through
        /// Initialize.
        /// </summary>
        private string ip = "";
        private int port = 80;
        private bool https = false;
        private string username = "";
        private string password = "";
        /// <summary>
        /// Null both before the first load and after a failed load, so the next LoadCameraInfo call
        /// asks the camera again.
        /// </summary>
        private OnvifCameraInfo? cameraInfo = null;
        /// <summary>
        /// Null means not yet built; once built, each list is kept until Reset.
        /// </summary>
        private List<MediaProfileItem>? mediaProfiles = null;
        private List<EncoderSettings>? encoderSettings = null;
        private List<VideoSourceItem>? videoSources = null;

        /// <summary>
        /// Stays null when camera info could not be loaded, so GetImagingSettingsSupported retries
        /// on its next call.
        /// </summary>
        private bool? imagingSettingsSupported = null;

        /// <summary>
        /// Keyed by video source token; the cached objects are the same ones handed to callers, who
        /// edit them before SetImagingSettings sends every entry.
        /// </summary>
        private readonly Dictionary<string, OnvifImagingSettings> imagingSettings =
            new Dictionary<string, OnvifImagingSettings>();

        private readonly Dictionary<string, OnvifImagingOptions> imagingOptions =
            new Dictionary<string, OnvifImagingOptions>();

        /// <summary>
        /// Keyed by video source token; cleared after a successful encoder save so the next read
        /// comes from the camera.
        /// </summary>
        private readonly Dictionary<string, OnvifVideoSourceConfiguration> videoSourceSettings =
            new Dictionary<string, OnvifVideoSourceConfiguration>();

        private readonly Dictionary<string, OnvifVideoSourceConfigurationOptions> videoSourceOptions =
            new Dictionary<string, OnvifVideoSourceConfigurationOptions>();

        /// <summary>
        /// Fetched by GetSystemDateAndTime and later edited and sent by SetSystemDateAndTime.
        /// </summary>
        private OnvifSystemDateAndTime? systemDateAndTime = null;

        public OnvifCameraWrapper(ZentaDexService serverService)
        {
            this.serverService = serverService;
        }

        /// <summary>
        /// Compares all five values with the stored ones and resets the caches only when at least
        /// one differs, so calling it again with the same camera keeps everything already loaded.
        /// </summary>
        public void Initialize(string ip, int port, bool https, string username, string password)
        {
            if(this.ip != ip || this.port != port || this.https != https || this.username != username || this.password !=password)
            {
                Reset();
                this.ip = ip;
                this.port = port;
                this.https = https;
                this.username = username;
                this.password = password;
            }
        }

        /// <summary>
        /// Built once from the camera info; while camera info cannot be loaded it returns null and
        /// stays unbuilt, so a later call retries.
        /// </summary>
        public async Task<List<MediaProfileItem>?> GetMediaProfiles()
        {
            if(mediaProfiles == null)
            {
                await LoadCameraInfo();

                if(cameraInfo != null)
                {
                    mediaProfiles = new List<MediaProfileItem>();
                    // Profiles without any video encoder are dropped; a profile with two encoders
                    // keeps only the first encoder's token.
                    foreach(var p in cameraInfo.MediaProfiles.Where(m => m.VideoEncoders.Count > 0))
                        mediaProfiles.Add(new MediaProfileItem()
                        {
                            Name = p.Name,
                            Token = p.Token,
                            EncoderToken = p.VideoEncoders[0].Token,
                            StreamURI = p.StreamURI,
                            VideoSourceToken = p.VideoSourceConfigs.Count > 0 ? p.VideoSourceConfigs[0].SourceToken : "",
                        });
                }
            }
            return mediaProfiles;
        }

        /// <summary>
        /// Not cached: each call asks the camera. Media2 is tried when the capability says it is
        /// supported, and the Media call is used when Media2 is unsupported or returned null.
        /// Returns null if camera info or both calls fail.
        /// </summary>
        public async Task<List<EncoderOptions>?> GetEncoderOptions(MediaProfileItem p)
        {
            await LoadCameraInfo();

            if (cameraInfo == null)
                return null;
        
            List<OnvifVideoEncoderConfigurationOptions2>? options2 = null;
            OnvifVideoEncoderConfigurationOptions? options = null;
            if (cameraInfo.Capabilities.Media2.Support)
                options2 = await serverService.GetOnvifVideoEncoderOptions2(ip, port, https, username, password, p.Token, p.EncoderToken);
            if(options2 == null)
                options = await serverService.GetOnvifVideoEncoderOptions(ip, port, https, username, password, p.Token, p.EncoderToken);

            List<EncoderOptions>? items = null;
            // Media2 path: one EncoderOptions entry per returned encoding option.
            if(options2 != null)
            {
                items = new List<EncoderOptions>();
                foreach(var o in options2)
                {
                    var item = new EncoderOptions()
                    {
                        Encoding = o.Encoding,
                    };
                    foreach(var r in o.ResolutionsAvailable)
                        item.Resolutions.Add(new ResolutionItem()
                        {
                            Resolution = r
                        });

                    if (o.FrameRatesSupportedFlag)
                    {
                        item.FrameRateSupported = true;
                        var fr = new List<int>();

                        // The rates arrive as one space-separated string; "30 25  15" gives 30,
                        // 25, 15 after empty pieces and unparsable pieces are skipped, then sorted
                        // highest first.
                        foreach(var i in o.FrameRatesSupported.Split(' ').Where(s => !string.IsNullOrWhiteSpace(s)))
                        {
                            if(int.TryParse(i, out var val))
                                fr.Add(val);
                        }
                        item.FrameRates = fr.OrderByDescending(r => r).ToList();
                    }

                    if (o.GovLengthRangeFlag)
                    {
                        item.GOPSupported = true;
                        var gov = new List<int>();
                        // Also space-separated; "1 120" parses to 1 and 120, giving GOPMin 1 and
                        // GOPMax 120.
                        foreach(var i in o.GovLengthRange.Split(' '))
                        {
                            if(int.TryParse(i, out var val))
                                gov.Add(val);
                        }
                        item.GOPMin = gov.Min();
                        item.GOPMax = gov.Max();
                    }

                    if(o.ProfilesSupportedFlag)
                    {
                        item.ProfilesSupported = true;
                        foreach(var pr in o.ProfilesSupported.Split(' ').Where(s => !string.IsNullOrWhiteSpace(s)))
                            item.Profiles.Add(pr);
                    }

                    // Media2 options always carry a bitrate range here, so bitrate is marked
                    // supported without a flag check.
                    item.BitRateSupported = true;
                    item.BitRateMin = o.BitrateRange.Min;
                    item.BitRateMax = o.BitrateRange.Max;

                    // Constant bitrate counts as supported only when the flag is present and the
                    // value itself is true.
                    item.ConstantBitrateSupported = o.ConstantBitRateSupportedFlag && o.ConstantBitRateSupported;
                    // The quality bounds are cast to int, dropping any fraction, e.g. 0.5 becomes
                    // 0.
                    item.QualityMin = (int)o.QualityRange.Min;
                    item.QualityMax = (int)o.QualityRange.Max;

                    items.Add(item);
                }
            }
            else if(options != null)
            {
                // Media path: fixed per-codec sections, giving at most three entries in the order
                // JPEG, MPEG4, H264.
                items = new List<EncoderOptions>();
                if(options.JPEGFlag)
                {
                    var item = new EncoderOptions()
                    {
                        Encoding = OnvifVideoEncoding.JPEG.ToString(),
                    };
                    foreach(var r in options.JPEG.ResolutionsAvailable)
                        item.Resolutions.Add(new ResolutionItem()
                        {
                            Resolution = r,
                        });

                    item.FrameRateSupported = true;
                    // Expands the range into a list from Max down to Min, e.g. Min 1 and Max 5
                    // give 5, 4, 3, 2, 1; Max below Min gives an empty list.
                    for(int r = options.JPEG.FrameRateRange.Max; r >= options.JPEG.FrameRateRange.Min; r--)
                        item.FrameRates.Add(r);

                    // In this path the bitrate range exists only in the extension section, so
                    // without it bitrate stays unsupported with 0 bounds.
                    if (options.ExtensionFlag && options.Extension.JPEGFlag)
                    {
                        item.BitRateSupported = true;
                        item.BitRateMin = options.Extension.JPEG.BitrateRange.Min;
                        item.BitRateMax = options.Extension.JPEG.BitrateRange.Max;
                    }

                    // The quality range is shared by all codec sections of these options.
                    item.QualityMin = options.QualityRange.Min;
                    item.QualityMax = options.QualityRange.Max;

                    items.Add(item);
                }
                if (options.MPEG4Flag)
                {
                    var item = new EncoderOptions()
                    {
                        Encoding = OnvifVideoEncoding.MPEG4.ToString(),
                    };
                    foreach(var r in options.MPEG4.ResolutionsAvailable)
                        item.Resolutions.Add(new ResolutionItem()
                        {
                            Resolution = r,
                        });
                    
                    item.FrameRateSupported = true;
                    for(int r = options.MPEG4.FrameRateRange.Max; r >= options.MPEG4.FrameRateRange.Min; r--)
                        item.FrameRates.Add(r);
                    
                    item.GOPSupported = true;
                    item.GOPMin = options.MPEG4.GovLengthRange.Min;
                    item.GOPMax = options.MPEG4.GovLengthRange.Max;

                    // Profiles come from one boolean per profile; ProfilesSupported is true only
                    // when at least one was set.
                    if(options.MPEG4.Mpeg4Profile_SP)
                        item.Profiles.Add(OnvifMpeg4Profile.SP.ToString());
                    if(options.MPEG4.Mpeg4Profile_ASP)
                        item.Profiles.Add(OnvifMpeg4Profile.ASP.ToString());
                    item.ProfilesSupported = item.Profiles.Count > 0;

                    if (options.ExtensionFlag && options.Extension.MPEG4Flag)
                    {
                        item.BitRateSupported = true;
                        item.BitRateMin = options.Extension.MPEG4.BitrateRange.Min;
                        item.BitRateMax = options.Extension.MPEG4.BitrateRange.Max;
                    }

                    item.QualityMin = options.QualityRange.Min;
                    item.QualityMax = options.QualityRange.Max;

                    items.Add(item);
                }
                if (options.H264Flag)
                {
                    var item = new EncoderOptions()
                    {
                        Encoding = OnvifVideoEncoding.H264.ToString(),
                    }; 
                    foreach(var r in options.H264.ResolutionsAvailable)
                        item.Resolutions.Add(new ResolutionItem()
                        {
                            Resolution = r,
                        });
                    
                    item.FrameRateSupported = true;
                    for(int r = options.H264.FrameRateRange.Max; r >= options.H264.FrameRateRange.Min; r--)
                        item.FrameRates.Add(r);

                    item.GOPSupported = true;
                    item.GOPMin = options.H264.GovLengthRange.Min;
                    item.GOPMax = options.H264.GovLengthRange.Max;

                    // Each H264 profile flag adds its name, in the order Baseline, Main, Extended,
                    // High.
                    if(options.H264.H264Profile_Baseline)
                        item.Profiles.Add(OnvifH264Profile.Baseline.ToString());
                    if(options.H264.H264Profile_Main)
                        item.Profiles.Add(OnvifH264Profile.Main.ToString());
                    if(options.H264.H264Profile_Extended)
                        item.Profiles.Add(OnvifH264Profile.Extended.ToString());
                    if(options.H264.H264Profile_High)
                        item.Profiles.Add(OnvifH264Profile.High.ToString());
                    item.ProfilesSupported = item.Profiles.Count > 0;

                    if (options.ExtensionFlag && options.Extension.H264Flag)
                    {
                        item.BitRateSupported = true;
                        item.BitRateMin = options.Extension.H264.BitrateRange.Min;
                        item.BitRateMax = options.Extension.H264.BitrateRange.Max;
                    }

                    item.QualityMin = options.QualityRange.Min;
                    item.QualityMax = options.QualityRange.Max;

                    items.Add(item);
                }
            }

            return items;
        }

        /// <summary>
        /// Camera info is loaded on every call, but the settings list is built only once; when both
        /// service calls fail it stays null and the next call retries. Media2 is preferred, falling
        /// back to Media as in GetEncoderOptions.
        /// </summary>
        public async Task<List<EncoderSettings>?> GetEncoderSettings()
        {
            await LoadCameraInfo();

            if(cameraInfo != null && encoderSettings == null)
            {
                List<OnvifVideoEncoderConfiguration2>? encoderConfigs2 = null;
                List<OnvifVideoEncoderConfiguration>? encoderConfigs = null;

                if (cameraInfo.Capabilities.Media2.Support)
                    encoderConfigs2 = await serverService.GetOnvifVideoEncoderConfigs2(ip, port, https, username, password);

                if(encoderConfigs2 == null)
                    encoderConfigs = await serverService.GetOnvifVideoEncoderConfigs(ip, port, https, username, password);

                if(encoderConfigs2 != null)
                {
                    encoderSettings = new List<EncoderSettings>();
                    foreach(var c in encoderConfigs2)
                        encoderSettings.Add(new EncoderSettings()
                        {
                            Token = c.Token,
                            Name = c.Name,
                            Encoding = c.Encoding,
                            Profile = c.Profile,
                            Resolution = new ResolutionItem()
                            {
                                Resolution = c.Resolution,
                            },
                            FrameRate = (int)c.RateControl.FrameRateLimit,
                            BitRate = c.RateControl.BitrateLimit,
                            ConstantBitRate = c.RateControl.ConstantBitRate,
                            GOP = c.GovLength,
                            Quality = (int)c.Quality,
                            InnerConfig = c,
                        });
                }
                else if(encoderConfigs != null)
                {
                    encoderSettings = new List<EncoderSettings>();
                    foreach(var c in encoderConfigs)
                    {
                        string encoding;
                        string profile = "";
                        int gov = 0;
                        // Encoding is taken from whichever section flag is set, H264 checked
                        // first; with neither flag the entry is JPEG with an empty profile and GOP
                        // 0.
                        if(c.H264Flag)
                        {
                            encoding = OnvifVideoEncoding.H264.ToString();
                            profile = c.H264.H264Profile.ToString();
                            gov = c.H264.GovLength;
                        }
                        else if(c.MPEG4Flag)
                        {
                            encoding = OnvifVideoEncoding.MPEG4.ToString();
                            profile = c.MPEG4.Mpeg4Profile.ToString();
                            gov = c.MPEG4.GovLength;
                        }
                        else
                            encoding = OnvifVideoEncoding.JPEG.ToString();


                        encoderSettings.Add(new EncoderSettings()
                        {
                            Token = c.Token,
                            Name = c.Name,
                            Encoding = encoding,
                            Profile = profile,
                            Resolution = new ResolutionItem()
                            {
                                Resolution = c.Resolution,
                            },
                            FrameRate = c.RateControl.FrameRateLimit,
                            BitRate = c.RateControl.BitrateLimit,
                            ConstantBitRate = c.RateControl.ConstantBitRate,
                            GOP = gov,
                            Quality = c.Quality,
                            InnerConfig = c,
                        });
                    }
                }
            }

            return encoderSettings;
        }

        /// <summary>
        /// Needs GetEncoderSettings to have run first, otherwise it returns false without
        /// contacting the camera. The edited values are copied back into each InnerConfig, and the
        /// configs are sent in one call.
        /// </summary>
        public async Task<bool> SetEncoderSettings()
        {
            if(encoderSettings == null || encoderSettings.Count == 0)
                return false;

            List<OnvifVideoEncoderConfiguration2> newEncoderConfigs2 = new List<OnvifVideoEncoderConfiguration2>();
            List<OnvifVideoEncoderConfiguration> newEncoderConfigs = new List<OnvifVideoEncoderConfiguration>();

            foreach (var s in encoderSettings)
            {
                if (s.InnerConfig is OnvifVideoEncoderConfiguration2 c2)
                {
                    c2.Name = s.Name;
                    c2.Encoding = s.Encoding;
                    c2.Profile = s.Profile;
                    c2.Resolution = s.Resolution.Resolution;
                    c2.RateControl.FrameRateLimit = s.FrameRate;
                    c2.GovLength = s.GOP;
                    c2.RateControl.BitrateLimit = s.BitRate;
                    c2.RateControl.ConstantBitRate = s.ConstantBitRate;
                    c2.Quality = s.Quality;

                    newEncoderConfigs2.Add(c2);
                }
                else if (s.InnerConfig is OnvifVideoEncoderConfiguration c)
                {
                    c.Name = s.Name;
                    OnvifVideoEncoding encoding;
                    // The return value is not checked; text that does not parse leaves the enum at
                    // its default value.
                    Enum.TryParse(s.Encoding, out encoding);

                    c.Encoding = encoding;
                    // Profile and GOP are written only for H264 and MPEG4, since JPEG
                    // configurations have neither section.
                    if(encoding == OnvifVideoEncoding.H264)
                    {
                        OnvifH264Profile profile;
                        Enum.TryParse(s.Profile, out profile);
                        c.H264.H264Profile = profile;
                        c.H264.GovLength = s.GOP;
                    }
                    else if(encoding == OnvifVideoEncoding.MPEG4)
                    {
                        OnvifMpeg4Profile profile;
                        Enum.TryParse(s.Profile, out profile);
                        c.MPEG4.Mpeg4Profile = profile;
                        c.MPEG4.GovLength = s.GOP;
                    }

                    c.Resolution = s.Resolution.Resolution;
                    c.RateControl.FrameRateLimit = s.FrameRate;
                    c.RateControl.BitrateLimit = s.BitRate;
                    c.RateControl.ConstantBitRate = s.ConstantBitRate;
                    c.Quality = s.Quality;

                    newEncoderConfigs.Add(c);
                }
            }

            bool result = false;

            // GetEncoderSettings fills the list from one service version only, so only one of the
            // two lists ends up non-empty.
            if(newEncoderConfigs2.Count > 0)
                result = await serverService.SetOnvifVideoEncoderConfigs2(ip, port, https, username, password, newEncoderConfigs2);
            else if(newEncoderConfigs.Count > 0)
                result = await serverService.SetOnvifVideoEncoderConfigs(ip, port, https, username, password, newEncoderConfigs);

            // After a successful save the cached video source settings and options are dropped, so
            // the next reads ask the camera instead of returning the old copies.
            if(result)
            {
                videoSourceSettings.Clear();
                videoSourceOptions.Clear();
            }
            return result;
        }

        /// <summary>
        /// Lists only the camera's video sources referenced by at least one media profile; e.g.
        /// sources A and B with two profiles both using A yield just A. GetMediaProfiles also loads
        /// the camera info this needs.
        /// </summary>
        public async Task<List<VideoSourceItem>?> GetVideoSources()
        {
            if(videoSources == null)
            {
                await GetMediaProfiles();
                if(cameraInfo != null && mediaProfiles != null)
                {
                    videoSources = new List<VideoSourceItem>();
                    foreach(var s in cameraInfo.VideoSources.Where(s => mediaProfiles.FirstOrDefault(p => p.VideoSourceToken == s.Token) != null))
                        videoSources.Add(new VideoSourceItem()
                        {
                            Token = s.Token,
                        });
                }
            }
            return videoSources;
        }

        /// <summary>
        /// Tri-state: the camera's imaging capability flag, or null when camera info could not be
        /// loaded; a known value is cached.
        /// </summary>
        public async Task<bool?> GetImagingSettingsSupported()
        {
            if(!imagingSettingsSupported.HasValue)
            {
                await LoadCameraInfo();
                imagingSettingsSupported = cameraInfo?.Capabilities.Image.Support;
            }
            return imagingSettingsSupported;
        }

        public async Task<OnvifImagingSettings?> GetImagingSettings(string videoSourceToken)
        {
            // Only a non-null result is cached, so a failed fetch is retried on the next call.
            if(!imagingSettings.ContainsKey(videoSourceToken))
            {
                var settings = await serverService.GetOnvifImagingSettings(ip, port, https, username, password, videoSourceToken);
                
                if(settings != null)
                    imagingSettings[videoSourceToken] = settings;
            }

            return imagingSettings.ContainsKey(videoSourceToken) ? imagingSettings[videoSourceToken] : null;;
        }

        /// <summary>
        /// Sends every cached imaging settings object, i.e. each one fetched through
        /// GetImagingSettings. Sharpness, brightness, contrast and saturation are first rounded to
        /// whole numbers with Math.Round's default to-even rule, e.g. 55.6 becomes 56 and 2.5
        /// becomes 2. It stops at the first failure, leaving earlier sources already updated.
        /// </summary>
        public async Task<bool> SetImagingSettings()
        {
            foreach(var t in imagingSettings.Keys)
            {
                var settings = imagingSettings[t];

                settings.Sharpness = Math.Round(settings.Sharpness, 0);
                settings.Brightness = Math.Round(settings.Brightness, 0);
                settings.Contrast = Math.Round(settings.Contrast, 0);
                settings.ColorSaturation = Math.Round(settings.ColorSaturation, 0);

                if(!await serverService.SetOnvifImagingSettings(ip, port, https, username, password, t, settings))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Sends each cached video source configuration in turn and stops at the first failure;
        /// with nothing cached it returns true.
        /// </summary>
        public async Task<bool> SetVideoSourceSettings()
        {
            foreach(var s in videoSourceSettings.Values)
            {
                if(!await serverService.SetOnvifVideoSourceConfig(ip, port, https, username, password, s))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Cached per token like GetImagingSettings; a null result is not stored.
        /// </summary>
        public async Task<OnvifImagingOptions?> GetImagingOptions(string videoSourceToken)
        {
            if (!imagingOptions.ContainsKey(videoSourceToken))
            {
                var opts = await serverService.GetOnvifImagingOptions(ip, port, https, username, password, videoSourceToken);

                if(opts != null)
                    imagingOptions[videoSourceToken] = opts;
            }

            return imagingOptions.ContainsKey(videoSourceToken) ? imagingOptions[videoSourceToken] : null;
        }

        public async Task<OnvifVideoSourceConfiguration?> GetVideoSourceSettings(string videoSourceToken)
        {
            if(!videoSourceSettings.ContainsKey(videoSourceToken))
            {
                // All configs are fetched and only the first one for this token is kept, even if
                // the camera returns several for the same source.
                var settings = await serverService.GetOnvifVideoSourceConfigs(ip, port, https, username, password);

                if(settings != null)
                {
                    var s = settings.FirstOrDefault(s => s.SourceToken == videoSourceToken);
                    // Nothing is stored when no returned configuration uses this source token, so
                    // the method returns null and a later call fetches again.
                    if(s != null)
                        videoSourceSettings[videoSourceToken] = s;
                }
            }

            return videoSourceSettings.ContainsKey(videoSourceToken) ? videoSourceSettings[videoSourceToken] : null;
        }

        /// <summary>
        /// The options call needs a profile token, so the first media profile using this source is
        /// looked up; without one an empty token is sent.
        /// </summary>
        public async Task<OnvifVideoSourceConfigurationOptions?> GetVideoSourceOptions(string videoSourceToken)
        {
            if(!videoSourceOptions.ContainsKey(videoSourceToken))
            {
                var profileTokens = await GetMediaProfiles();
                var profileToken = profileTokens?.FirstOrDefault(p => p.VideoSourceToken == videoSourceToken);

                var opts = await serverService.GetOnvifVideoSourceConfigOptions(ip, port, https, username, password, profileToken?.Token ?? "", videoSourceToken);
                
                if(opts != null)
                    videoSourceOptions[videoSourceToken] = opts;
            }

            return videoSourceOptions.ContainsKey(videoSourceToken) ? videoSourceOptions[videoSourceToken] : null;;
        }

        /// <summary>
        /// Not cached; the profile token is passed through as given, empty by default.
        /// </summary>
        public async Task<byte[]?> GetSnapshot(string profileToken = "")
        {
            return await serverService.GetOnvifDeviceSnapshot(ip, port, https, username, password, profileToken);
        }

        /// <summary>
        /// Cached once the camera returns a value; a null result is retried on the next call.
        /// </summary>
        public async Task<OnvifSystemDateAndTime?> GetSystemDateAndTime()
        {
            if(systemDateAndTime == null)
                systemDateAndTime = await serverService.GetOnvifSystemDateAndTime(ip, port, https, username, password);

            return systemDateAndTime;
        }

        /// <summary>
        /// Only works after GetSystemDateAndTime has cached the camera's object, otherwise returns
        /// false. It overwrites the UTC date and time with this computer's current UTC time to
        /// whole seconds and keeps the other fetched fields.
        /// </summary>
        public async Task<bool> SetSystemDateAndTime()
        {
            if(systemDateAndTime != null)
            {
                var now = DateTime.UtcNow;
                systemDateAndTime.UTCDateTime.Date.Year  = now.Year;
                systemDateAndTime.UTCDateTime.Date.Month = now.Month;
                systemDateAndTime.UTCDateTime.Date.Day   = now.Day;
                systemDateAndTime.UTCDateTime.Time.Hour   = now.Hour;
                systemDateAndTime.UTCDateTime.Time.Minute = now.Minute;
                systemDateAndTime.UTCDateTime.Time.Second = now.Second;

                return await serverService.SetOnvifSystemDateAndTime(ip, port, https, username, password, systemDateAndTime);
            }
            return false;
        }

        /// <summary>
        /// Needs no prior fetch: builds a new object with only the UTC flag and fields set. The
        /// cached systemDateAndTime is not updated, so GetSystemDateAndTime still returns the
        /// earlier value.
        /// </summary>
        public async Task<bool> SyncTime()
        {
            var now = DateTime.UtcNow;
            var t = new OnvifSystemDateAndTime()
            {
                UTCDateTimeFlag = true,
            };
            t.UTCDateTime.Date.Year  = now.Year;
            t.UTCDateTime.Date.Month = now.Month;
            t.UTCDateTime.Date.Day   = now.Day;
            t.UTCDateTime.Time.Hour   = now.Hour;
            t.UTCDateTime.Time.Minute = now.Minute;
            t.UTCDateTime.Time.Second = now.Second;

            return await serverService.SetOnvifSystemDateAndTime(ip, port, https, username, password, t);
        }

        /// <summary>
        /// False also when camera info could not be loaded.
        /// </summary>
        public async Task<bool> GetFirmwareUpdateSupported()
        {
            await LoadCameraInfo();
            return cameraInfo?.Capabilities.Device.HttpFirmwareUpgrade ?? false;  
        }

        public async Task<string> GetFirmwareVersion()
        {
            await LoadCameraInfo();
            return cameraInfo?.DeviceInfo.FirmwareVersion ?? "";
        }

        public async Task<bool> UpdateFirmware(string firmwareFile, Action<int, int> progressCallback, CancellationToken cancelToken)
        {
            return await serverService.OnvifUpdateFirmware(ip, port, https, username, password, firmwareFile, progressCallback, cancelToken);
        }

        /// <summary>
        /// True exactly when camera info loads, which serves as the reachability check before
        /// rebooting.
        /// </summary>
        public async Task<bool> CanReboot()
        {
            await LoadCameraInfo();
            return cameraInfo != null;
        }

        public async Task<bool> Reboot()
        {
            return await serverService.RebootOnvifCamera(ip, port, https, username, password);
        }

        /// <summary>
        /// Drops every cached value so the next calls fetch fresh data for the new connection; only
        /// Initialize calls it, when the connection changes.
        /// </summary>
        private void Reset()
        {
            cameraInfo = null;
            mediaProfiles = null;
            encoderSettings = null;
            videoSources = null;
            imagingSettingsSupported = null;
            imagingSettings.Clear();
            imagingOptions.Clear();
            videoSourceSettings.Clear();
            videoSourceOptions.Clear();
            systemDateAndTime = null;
        }

        /// <summary>
        /// A returned object with a nonzero ErrCode counts as a failure and is discarded, so
        /// cameraInfo stays null and every later caller tries again.
        /// </summary>
        private async Task LoadCameraInfo()
        {
            if(cameraInfo == null)
            {
                cameraInfo = await serverService.GetOnvifCameraInfo(ip, port, https, username, password);
                if(cameraInfo == null || cameraInfo.ErrCode != 0)
                    cameraInfo = null;
            }
        }
    }
}
