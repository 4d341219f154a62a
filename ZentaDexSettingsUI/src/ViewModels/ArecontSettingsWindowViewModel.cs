/*
 * Edits the query string for an Arecont network camera stream in a settings window. The private
 * ArecontSetting parses the incoming parameter URL into fields and later writes them back for the
 * same stream type. The view model's bound properties pass those fields by ref to
 * RaiseAndSetIfChanged, so the window edits the parsed state in place. The constructor runs
 * InitView, which parses the URL, picks the quality range and resolution list, and matches the
 * parsed corners to a resolution entry. OnButtonOK rebuilds the string into EncodedURL; Cancel
 * leaves EncodedURL empty.
 */
using Vigil.Avalonia.ViewModels;
using Vigil.Localization;
using ZentaDex.Settings.Configuration.CameraSetup;
using ReactiveUI;
using System;
using System.Collections.Generic;


namespace ZentaDex.Settings.UI.ViewModels;

public class ArecontSettingsWindowViewModel : ViewModelBase
{
    /// <summary>
    /// Stream-type codes. They are compared with NetworkCameraSettings.StreamType to choose how the
    /// URL is parsed and built and which controls are shown.
    /// </summary>
    private class eIPCameraStreamType
    {
        public const int eIPCameraJPEG = 0;
        public const int eIPCameraJPEG2 = 1;
        public const int eIPCameraJPEG3 = 2;
        public const int eIPCameraMPEG4 = 268435456;
        public const int eIPCameraMPEG4Multicast = 268435457;
        public const int eIPCameraMPEG4Acti20 = 268435458;
        public const int eIPCameraMPEG4Sub = 268435459;
        public const int eIPCameraH263 = 402653184;
        public const int eIPCameraH263Sub = 402653185;
        public const int eIPCameraH264 = 536870912;
        public const int eIPCameraH264Sub = 536870913;
        public const int eIPCameraH264Ex = 536870914;
        public const int eIPCameraH264SubEx = 536870915;
        public const int eIPCameraRTSPJPEG = 553648128;
        public const int eIPCameraJPEG2K = 805306368;
    }

    /// <summary>
    /// Crop modes for the corner fields. Full size writes no corner keys, percent adds '%' after
    /// each corner value, and pixel writes bare numbers.
    /// </summary>
    private class eArecontOffset
    {
        public const int eArecontFullSize = 0;
        public const int eByPercent = 1;
        public const int eByPixel = 2;
    }

    /// <summary>
    /// Parsed form of the parameter URL. FromString fills it and ToString writes it back for a
    /// given stream type, so a URL can make a round trip through the dialog.
    /// </summary>
    private class ArecontSetting
    {
        public class ArecontPoint
        {
            public int X;
            public int Y;
        }


        public int Bitrate;

        public int ChannelIndex;
        public int Channel;
        public int FPS;

        public int QualitySlider;

        public int Sensor1Index;
        public int Sensor2Index;
        public int Sensor3Index;
        public int Sensor4Index;

        public int ResolutionIndex;
        public int DownSample;
        /// <summary>
        /// Crop rectangle corners. In full-size mode all four values are zero.
        /// </summary>
        public ArecontPoint TopLeft = new ArecontPoint();
        public ArecontPoint BottomRight = new ArecontPoint();
        public int eOffsetType = eArecontOffset.eByPixel;

        /// <summary>
        /// Resets the corners to the defaults of the current crop mode. Any other value, such as
        /// the -1 written when a radio button is cleared, matches no case and leaves the corners
        /// unchanged.
        /// </summary>
        public void Init()
        {
            switch (eOffsetType)
            {
                case eArecontOffset.eArecontFullSize:
                    TopLeft.X = 0;
                    TopLeft.Y = 0;
                    BottomRight.X = 0;
                    BottomRight.Y = 0;
                    break;
                case eArecontOffset.eByPercent:
                    TopLeft.X = 0;
                    TopLeft.Y = 0;
                    BottomRight.X = 100;
                    BottomRight.Y = 100;
                    break;
                case eArecontOffset.eByPixel:
                    TopLeft.X = 0;
                    TopLeft.Y = 0;
                    BottomRight.X = 1280;
                    BottomRight.Y = 1024;
                    break;
            }
        }

        /// <summary>
        /// Lowercases both strings, finds the first occurrence of sParam (which includes its '='),
        /// and returns the text up to the next separator or the end. For example,
        /// "/image?res=HALF&amp;quality=12" with "res=" gives "half". A key that is absent gives an
        /// empty string. The match is a plain substring search, and the returned value is always
        /// lowercase.
        /// </summary>
        private static string ParserHTTPParam(string sURL, string sParam, string sSeperator = "&")
        {
            sURL = sURL.ToLower();
            sParam = sParam.ToLower();
            if (sURL.IndexOf(sParam) > -1)
            {
                int nStart = sURL.IndexOf(sParam) + sParam.Length;
                int nEnd = sURL.IndexOf(sSeperator, nStart);

                if (nEnd > -1)
                {
                    return sURL.Substring(nStart, nEnd - nStart);
                }
                else
                {
                    return sURL.Substring(nStart, sURL.Length - nStart);
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Gives -1 when the key is absent or its value is not a whole number. Callers' range
        /// checks and "&lt;= 0" defaults rely on this -1.
        /// </summary>
        private static int ParserHTTPParamI(string sURL, string sParam, string sSeperator = "&")
        {
            string sValue = ParserHTTPParam(sURL, sParam, sSeperator);
            if (int.TryParse(sValue, out int result))
                return result;
            return -1;
        }

        /// <summary>
        /// Converts one character of the ssn value. A non-digit gives -1.
        /// </summary>
        private static int TryToInt(string key)
        {
            if (int.TryParse(key, out var result))
                return result;
            return -1;
        }

        /// <summary>
        /// Starts every parse in pixel mode and then branches on the stream type. For any other
        /// stream type, only eOffsetType changes.
        /// </summary>
        public void FromString(string url, int eStreamType)
        {
            eOffsetType = eArecontOffset.eByPixel;
            if (eStreamType == eIPCameraStreamType.eIPCameraJPEG)
            {
                // Only "half" gives a downsample of 1. Any other value, including an absent key,
                // gives full size.
                DownSample = ParserHTTPParam(url, "res=", "&") == "half" ? 1 : 0;

                QualitySlider = ParserHTTPParamI(url, "quality=", "&");
                // JPEG quality is kept in 1..20. An absent key (-1), 0, or a value such as 25
                // becomes 12.
                if (QualitySlider < 1 || QualitySlider > 20)
                {
                    QualitySlider = 12;
                }

                string sTopLeftX = ParserHTTPParam(url, "x0=", "&");
                string sTopLeftY = ParserHTTPParam(url, "y0=", "&");
                string sBottomRightX = ParserHTTPParam(url, "x1=", "&");
                string sBottomRightY = ParserHTTPParam(url, "y1=", "&");
                // All four corner keys must be present. If any is missing, the rectangle is
                // treated as full size.
                if (sTopLeftX.Length > 0 && sTopLeftY.Length > 0 && sBottomRightX.Length > 0 && sBottomRightY.Length > 0)
                {
                    // A '%' on any one corner switches the whole rectangle to percent mode. The
                    // suffix is removed before conversion, so "x0=10%" gives 10.
                    if (sTopLeftX.EndsWith("%"))
                    {
                        eOffsetType = eArecontOffset.eByPercent;
                        sTopLeftX = sTopLeftX[..^1];
                    }
                    if (sTopLeftY.EndsWith("%"))
                    {
                        eOffsetType = eArecontOffset.eByPercent;
                        sTopLeftY = sTopLeftY[..^1];
                    }
                    if (sBottomRightX.EndsWith("%"))
                    {
                        eOffsetType = eArecontOffset.eByPercent;
                        sBottomRightX = sBottomRightX[..^1];
                    }
                    if (sBottomRightY.EndsWith("%"))
                    {
                        eOffsetType = eArecontOffset.eByPercent;
                        sBottomRightY = sBottomRightY[..^1];
                    }

                    // Convert.ToInt32 throws FormatException for text that isn't a whole number,
                    // so a malformed corner stops the parse.
                    TopLeft.X = Convert.ToInt32(sTopLeftX);
                    TopLeft.Y = Convert.ToInt32(sTopLeftY);
                    BottomRight.X = Convert.ToInt32(sBottomRightX);
                    BottomRight.Y = Convert.ToInt32(sBottomRightY);
                }
                else
                {
                    if (eStreamType == eIPCameraStreamType.eIPCameraJPEG)
                    {
                        eOffsetType = eArecontOffset.eArecontFullSize;
                        TopLeft.X = 0;
                        TopLeft.Y = 0;
                        BottomRight.X = 0;
                        BottomRight.Y = 0;
                    }
                }
            }
            else if ((eStreamType == eIPCameraStreamType.eIPCameraH264) || (eStreamType == eIPCameraStreamType.eIPCameraH264Sub))
            {
                DownSample = ParserHTTPParam(url, "res=", "&") == "half" ? 1 : 0;

                // H264 uses a qp scale of 4..51. A value outside it, or an absent key, becomes 26.
                QualitySlider = ParserHTTPParamI(url, "qp=", "&");
                if (QualitySlider < 4 || QualitySlider > 51)
                {
                    QualitySlider = 26;
                }

                string sTopLeftX = ParserHTTPParam(url, "x0=", "&");
                string sTopLeftY = ParserHTTPParam(url, "y0=", "&");
                string sBottomRightX = ParserHTTPParam(url, "x1=", "&");
                string sBottomRightY = ParserHTTPParam(url, "y1=", "&");
                // This branch has no '%' handling, so a percent corner makes Convert.ToInt32
                // throw.
                if (sTopLeftX.Length > 0 && sTopLeftY.Length > 0 && sBottomRightX.Length > 0 && sBottomRightY.Length > 0)
                {
                    TopLeft.X = Convert.ToInt32(sTopLeftX);
                    TopLeft.Y = Convert.ToInt32(sTopLeftY);
                    BottomRight.X = Convert.ToInt32(sBottomRightX);
                    BottomRight.Y = Convert.ToInt32(sBottomRightY);
                }
                else
                {
                    // Missing corners default to a 1600x1200 pixel box. InitView matches that box
                    // to a resolution entry.
                    TopLeft.X = 0;
                    TopLeft.Y = 0;
                    BottomRight.X = 1600;
                    BottomRight.Y = 1200;
                }

                Bitrate = ParserHTTPParamI(url, "bitrate=", "&");
                // An explicit 0 or an absent bitrate is replaced.
                Bitrate = Bitrate <= 0 ? 4096 : Bitrate;


                // The channel number follows "sdp" directly and ends at '?'. For example,
                // "/h264.sdp2?res=full" gives 2. Without a digit channel 1 is used.
                Channel = ParserHTTPParamI(url, "sdp", "?");
                Channel = Channel <= 0 ? 1 : Channel;
                // Channel is at least 1 here, so ChannelIndex is Channel - 1. For example, sdp3
                // gives index 2.
                if (Channel > 0)
                    ChannelIndex = Channel - 1;

                // FPS is stored zero-based. For example, fps=15 is kept as 14, fps=0 as 29, and an
                // absent key keeps the value InitView set.
                int fps = ParserHTTPParamI(url, "fps=", "&");
                fps = fps == 0 ? 30 : fps;
                if (fps > 0)
                    FPS = fps - 1;
            }
            else if ((eStreamType == eIPCameraStreamType.eIPCameraJPEG3) || (eStreamType == eIPCameraStreamType.eIPCameraJPEG2K))
            {
                // JPEG3 and JPEG2K share the JPEG quality rules but always keep the corners in
                // pixels.
                DownSample = ParserHTTPParam(url, "res=", "&") == "half" ? 1 : 0;

                QualitySlider = ParserHTTPParamI(url, "quality=", "&");
                if (QualitySlider < 1 || QualitySlider > 20)
                {
                    QualitySlider = 12;
                }

                string sTopLeftX = ParserHTTPParam(url, "x0=", "&");
                string sTopLeftY = ParserHTTPParam(url, "y0=", "&");
                string sBottomRightX = ParserHTTPParam(url, "x1=", "&");
                string sBottomRightY = ParserHTTPParam(url, "y1=", "&");
                if (sTopLeftX.Length > 0 && sTopLeftY.Length > 0 && sBottomRightX.Length > 0 && sBottomRightY.Length > 0)
                {
                    TopLeft.X = Convert.ToInt32(sTopLeftX);
                    TopLeft.Y = Convert.ToInt32(sTopLeftY);
                    BottomRight.X = Convert.ToInt32(sBottomRightX);
                    BottomRight.Y = Convert.ToInt32(sBottomRightY);
                }
                else
                {
                    TopLeft.X = 0;
                    TopLeft.Y = 0;
                    BottomRight.X = 1600;
                    BottomRight.Y = 1200;
                }

                // The search uses the original URL, not the lowercased one, so only a lowercase
                // "ssn=" is found, and a match at position 0 counts as absent. The four characters
                // after it are read one at a time, so "ssn=3102" gives 3, 1, 0, 2. If fewer than
                // four characters follow, Substring throws.
                int iUrlLen = url.IndexOf("ssn=");
                if (iUrlLen > 0)
                {
                    Sensor1Index = TryToInt(url.Substring(iUrlLen + 4, 1));
                    Sensor2Index = TryToInt(url.Substring(iUrlLen + 5, 1));
                    Sensor3Index = TryToInt(url.Substring(iUrlLen + 6, 1));
                    Sensor4Index = TryToInt(url.Substring(iUrlLen + 7, 1));
                }
                else
                {
                    // Without ssn, the sensors keep their natural order 0, 1, 2, 3.
                    Sensor1Index = 0;
                    Sensor2Index = 1;
                    Sensor3Index = 2;
                    Sensor4Index = 3;
                }
            }
        }

        /// <summary>
        /// Builds the path and query for the stream type. Stream types not listed here give an
        /// empty string.
        /// </summary>
        public string ToString(int eStreamType)
        {
            string sParameters = string.Empty;
            if (eStreamType == eIPCameraStreamType.eIPCameraJPEG)
            {
                // FPS is zero-based, so 0 (one frame per second) selects the single-image path and
                // anything higher selects the mjpeg path.
                if (FPS >= 1)
                {
                    sParameters = "/mjpeg";
                }
                else
                {
                    sParameters = "/image";
                }
                sParameters += "?res=" + (DownSample == 0 ? "full" : "half");
                // Full size writes no corner keys, which FromString reads back as full size. For
                // example, percent mode with corners 10, 10, 90, 90, quality 12 and FPS 14 gives
                // "/mjpeg?res=full&x0=10%&y0=10%&x1=90%&y1=90%&quality=12&doublescan=0&fps=15".
                if (eOffsetType != eArecontOffset.eArecontFullSize)
                {
                    sParameters += $"&x0={TopLeft.X}";
                    sParameters += eOffsetType == eArecontOffset.eByPercent ? "%" : "";
                    sParameters += $"&y0={TopLeft.Y}";
                    sParameters += eOffsetType == eArecontOffset.eByPercent ? "%" : "";
                    sParameters += $"&x1={BottomRight.X}";
                    sParameters += eOffsetType == eArecontOffset.eByPercent ? "%" : "";
                    sParameters += $"&y1={BottomRight.Y}";
                    sParameters += eOffsetType == eArecontOffset.eByPercent ? "%" : "";
                }
                sParameters += $"&quality={QualitySlider}";
                sParameters += "&doublescan=0";
                if (FPS >= 0)
                {
                    sParameters += $"&fps={FPS + 1}";
                }
            }
            else if ((eStreamType == eIPCameraStreamType.eIPCameraJPEG3) || (eStreamType == eIPCameraStreamType.eIPCameraJPEG2K))
            {
                // Corners are always written in pixels here, and the four sensor digits are joined
                // into ssn. Sensors 3, 1, 0, 2 give ssn=3102.
                sParameters = "/image?res=" + (DownSample == 0 ? "full" : "half");
                sParameters += $"&x0={TopLeft.X}&y0={TopLeft.Y}&x1={BottomRight.X}&y1={BottomRight.Y}";
                sParameters += $"&quality={QualitySlider}";
                sParameters += $"&ssn={Sensor1Index}{Sensor2Index}{Sensor3Index}{Sensor4Index}";
                // Only JPEG3 appends the ver key.
                if (eStreamType == eIPCameraStreamType.eIPCameraJPEG3)
                    sParameters += "&ver=http/1.1";
            }
            else if (eStreamType == eIPCameraStreamType.eIPCameraH264Sub)
            {
                // The channel number goes straight into the path, for example
                // "/h264.sdp2?res=full", which FromString reads back as channel 2.
                sParameters = $"/h264.sdp{Channel}?res=" +
                    (DownSample == 0 ? "full" : "half");

                sParameters += $"&x0={TopLeft.X}&y0={TopLeft.Y}&x1={BottomRight.X}&y1={BottomRight.Y}";

                // ssn here is a fresh random stream id on every build. Random.Shared.Next(65535) is
                // at most 65534, so ssn stays within 1..65535.
                sParameters += $"&qp={QualitySlider}&ssn={System.Random.Shared.Next(65535) + 1}&bitrate={Bitrate}&fps={FPS + 1}";
            }
            else if (eStreamType == eIPCameraStreamType.eIPCameraH264)
            {
                // This path carries no channel digit, so parsing it again gives channel 1.
                int ssn = Convert.ToInt32(new Random().NextDouble() * 65535) + 1; // stream identification, range: 1 - 65535
                sParameters = "/h264.sdp?res=" +
                    (DownSample == 0 ? "full" : "half");

                sParameters += $"&x0={TopLeft.X}&y0={TopLeft.Y}&x1={BottomRight.X}&y1={BottomRight.Y}";

                sParameters += $"&qp={QualitySlider}&ssn={ssn}&bitrate={Bitrate}&fps={FPS + 1}";
            }

            return sParameters;
        }
    }

    /// <summary>
    /// The one settings instance that the bound properties read and write by ref.
    /// </summary>
    private readonly ArecontSetting arecontSetting = new();
    private readonly NetworkCameraSettings serverSettings;

    /// <summary>
    /// Chooses the qp label thresholds in UpdateQulityStr instead of the JPEG ones.
    /// </summary>
    private bool IsH264StreamType
    {
        get
        {
            return serverSettings.StreamType == eIPCameraStreamType.eIPCameraH264 || serverSettings.StreamType == eIPCameraStreamType.eIPCameraH264Sub;
        }
    }

    public static string Title
    {
        get
        {
            // Falls back to an empty title when localization returns null.
            return VigilLocalization.GetString("IDS_ARECONT_IMAGE_SETTINGS", "Arecont Image Settings") ?? "";
        }
    }

    // Some stram will use custom resolution to fill width and height
    public bool IsResolutionVisible
    {
        get
        {
            return serverSettings.StreamType == eIPCameraStreamType.eIPCameraJPEG || serverSettings.StreamType == eIPCameraStreamType.eIPCameraJPEG3
                || serverSettings.StreamType == eIPCameraStreamType.eIPCameraJPEG2K
                || serverSettings.StreamType == eIPCameraStreamType.eIPCameraH264Sub
                || serverSettings.StreamType == eIPCameraStreamType.eIPCameraH264;
        }
    }

    // Some stream will use a quality slider instead of bitrate to control video
    public bool IsQualityVisible
    {
        get
        {
            return IsResolutionVisible;
        }
    }

    public bool IsSensorVisible
    {
        get
        {
            // JPEG3 and JPEG2K are the only types that ToString writes ssn for.
            return serverSettings.StreamType == eIPCameraStreamType.eIPCameraJPEG3 || serverSettings.StreamType == eIPCameraStreamType.eIPCameraJPEG2K;
        }
    }

    public bool IsDefaultButtonVisible
    {
        get
        {
            // Shown for JPEG, H264 and H264Sub. OnDefault has an H264 branch and a branch for
            // every other type.
            return serverSettings.StreamType == eIPCameraStreamType.eIPCameraJPEG
                || serverSettings.StreamType == eIPCameraStreamType.eIPCameraH264Sub
                || serverSettings.StreamType == eIPCameraStreamType.eIPCameraH264;
        }
    }

    public bool IsChannelVisible
    {
        get
        {
            // The channel combo is shown for both H264 types but is editable only for H264Sub, the
            // only type whose path includes Channel.
            return serverSettings.StreamType == eIPCameraStreamType.eIPCameraH264Sub || serverSettings.StreamType == eIPCameraStreamType.eIPCameraH264;
        }
    }

    public bool IsChannelEnable
    {
        get
        {
            return serverSettings.StreamType == eIPCameraStreamType.eIPCameraH264Sub;
        }
    }

    // Some stream will set fixed resolution and user cannot change it
    public bool IsResolutionTextVisible
    {
        get
        {
            // These are the types that get the megapixel list whose IDs start at 1 in InitView.
            return serverSettings.StreamType == eIPCameraStreamType.eIPCameraJPEG3 || serverSettings.StreamType == eIPCameraStreamType.eIPCameraJPEG2K
                || serverSettings.StreamType == eIPCameraStreamType.eIPCameraH264Sub;
        }
    }

    public bool IsSizeTypeVisible
    {
        get
        {
            // The full/percent/pixel choice is offered only for JPEG, the only type where ToString
            // honours eOffsetType.
            return serverSettings.StreamType == eIPCameraStreamType.eIPCameraJPEG;
        }
    }

    public List<ComboItem> ResolutionItems => resolutionItems;

    #region 16x9_Video_Workaround
    //In order to support some 16x9 video source, we add additional format Advanced and allow people set their own resolution
    private bool isAdvancedMount;
    /// <summary>
    /// Set to false by the standard and inverted mount buttons and to true by OnAdvancedMount.
    /// </summary>
    public bool IsAdvancedMount
    {
        get => isAdvancedMount;
        set
        {
            _ = this.RaiseAndSetIfChanged(ref isAdvancedMount, value);
            RefreshUI(nameof(IsAdvancedMount));
        }
    }

    public int Bitrate
    {
        get => arecontSetting.Bitrate;
        set
        {
            _ = this.RaiseAndSetIfChanged(ref arecontSetting.Bitrate, value);
            RefreshUI(nameof(Bitrate));
        }
    }


    /// <summary>
    /// Index into ChannelItems. The setter copies the item's ID into Channel, so index 1 gives
    /// channel 2.
    /// </summary>
    public int ChannelIndex
    {
        get => arecontSetting.ChannelIndex;
        set
        {
            _ = this.RaiseAndSetIfChanged(ref arecontSetting.ChannelIndex, value);

            // update the actional channel number
            arecontSetting.Channel = ChannelItems[arecontSetting.ChannelIndex].ID;
            RefreshUI(nameof(ChannelIndex));
        }
    }
    /// <summary>
    /// Zero-based index into FPSItems, where index i is i + 1 FPS.
    /// </summary>
    public int FPSIndex
    {
        get => arecontSetting.FPS;
        set
        {
            _ = this.RaiseAndSetIfChanged(ref arecontSetting.FPS, value);
            RefreshUI(nameof(FPSIndex));
        }
    }

    /// <summary>
    /// Index into SensorItems, whose IDs equal their positions, so the value is the digit written
    /// into ssn. 4 is the Disabled entry.
    /// </summary>
    public int Sensor1Index
    {
        get => arecontSetting.Sensor1Index;
        set
        {
            _ = this.RaiseAndSetIfChanged(ref arecontSetting.Sensor1Index, value);
            RefreshUI(nameof(Sensor1Index));
        }
    }
    public int Sensor2Index
    {
        get => arecontSetting.Sensor2Index;
        set
        {
            _ = this.RaiseAndSetIfChanged(ref arecontSetting.Sensor2Index, value);
            RefreshUI(nameof(Sensor2Index));
        }
    }
    public int Sensor3Index
    {
        get => arecontSetting.Sensor3Index;
        set
        {
            _ = this.RaiseAndSetIfChanged(ref arecontSetting.Sensor3Index, value);
            RefreshUI(nameof(Sensor3Index));
        }
    }
    public int Sensor4Index
    {
        get => arecontSetting.Sensor4Index;
        set
        {
            _ = this.RaiseAndSetIfChanged(ref arecontSetting.Sensor4Index, value);
            RefreshUI(nameof(Sensor4Index));
        }
    }

    // Resolution Control
    public int ResolutionIndex
    {
        get => arecontSetting.ResolutionIndex;
        set
        {
            _ = this.RaiseAndSetIfChanged(ref arecontSetting.ResolutionIndex, value);

            // -1 means the combo has no selection; in that case the corners are left alone.
            if (value != -1)
            {
                //Advanced is the last item in the combo box
                isAdvanced = resolutionItems[value].Name == "Advanced";
                // The switch is on the item's ID, not its position. In the JPEG list the IDs equal
                // the positions. In the other list they are shifted by one, so position 0 (ID 1)
                // gives 1600x1200. Advanced has ID 7, hits default, and keeps the corners for
                // manual entry. The corners are assigned through their properties so that change
                // notifications are raised.
                switch (resolutionItems[value].ID)
                {
                    case 0://1280x1024
                        BottomRightX = 1280;
                        BottomRightY = 1024;
                        break;
                    case 1://1600x1200
                        BottomRightX = 1600;
                        BottomRightY = 1200;
                        break;
                    case 2://2048x1536
                        BottomRightX = 2048;
                        BottomRightY = 1536;
                        break;
                    case 3://2560x1920
                        BottomRightX = 2560;
                        BottomRightY = 1920;
                        break;
                    case 4://3648x2752
                        BottomRightX = 3648;
                        BottomRightY = 2752;
                        break;
                    case 5://1280x720
                        BottomRightX = 1280;
                        BottomRightY = 720;
                        break;
                    case 6://1920x1080
                        BottomRightX = 1920;
                        BottomRightY = 1080;
                        break;
                    default:
                        break;
                }
            }

            RefreshUI(nameof(IsAdvanced));
        }
    }

    /// <summary>
    /// Three radio properties share eOffsetType. Clearing one writes -1 and selecting one writes
    /// its mode. UpdateSize then resets the corners, but only while Advanced is selected.
    /// </summary>
    public bool IsFullSize
    {
        get => arecontSetting.eOffsetType == eArecontOffset.eArecontFullSize;
        set
        {
            _ = this.RaiseAndSetIfChanged(ref arecontSetting.eOffsetType, value ? eArecontOffset.eArecontFullSize : -1);
            UpdateSize();
        }
    }

    public bool IsByPercentage
    {
        get => arecontSetting.eOffsetType == eArecontOffset.eByPercent;
        set
        {
            _ = this.RaiseAndSetIfChanged(ref arecontSetting.eOffsetType, value ? eArecontOffset.eByPercent : -1);
            UpdateSize();
        }
    }

    public bool IsByPixels
    {
        get => arecontSetting.eOffsetType == eArecontOffset.eByPixel;
        set
        {
            _ = this.RaiseAndSetIfChanged(ref arecontSetting.eOffsetType, value ? eArecontOffset.eByPixel : -1);
            UpdateSize();
        }
    }

    /// <summary>
    /// Selecting percent while Advanced is selected gives corners 0, 0, 100, 100, and selecting
    /// pixel gives 0, 0, 1280, 1024.
    /// </summary>
    private void UpdateSize()
    {
        if (!IsAdvanced)
            return;

        arecontSetting.Init();
        RefreshUI(nameof(TopLeftX));
        RefreshUI(nameof(TopLeftY));
        RefreshUI(nameof(BottomRightX));
        RefreshUI(nameof(BottomRightY));
    }
    /// <summary>
    /// DownSample is 0 for full and 1 for half. Clearing a radio button writes -1. ToString writes
    /// "full" only for 0 and "half" for anything else.
    /// </summary>
    public bool IsDownSampleFullSize
    {
        get => arecontSetting.DownSample == 0;
        set
        {
            _ = this.RaiseAndSetIfChanged(ref arecontSetting.DownSample, value ? 0 : -1);
        }
    }

    public bool Is2xDownSample
    {
        get => arecontSetting.DownSample == 1;
        set
        {
            _ = this.RaiseAndSetIfChanged(ref arecontSetting.DownSample, value ? 1 : -1);
        }
    }

    public int TopLeftX
    {
        get => arecontSetting.TopLeft.X;
        set
        {
            _ = this.RaiseAndSetIfChanged(ref arecontSetting.TopLeft.X, value);
        }
    }

    public int TopLeftY
    {
        get => arecontSetting.TopLeft.Y;
        set
        {
            _ = this.RaiseAndSetIfChanged(ref arecontSetting.TopLeft.Y, value);
        }
    }

    public int BottomRightX
    {
        get => arecontSetting.BottomRight.X;
        set
        {
            _ = this.RaiseAndSetIfChanged(ref arecontSetting.BottomRight.X, value);
        }
    }

    public int BottomRightY
    {
        get => arecontSetting.BottomRight.Y;
        set
        {
            _ = this.RaiseAndSetIfChanged(ref arecontSetting.BottomRight.Y, value);
        }
    }

    #endregion

    /// <summary>
    /// True when the selected resolution entry is named "Advanced". Set by the ResolutionIndex
    /// setter and by InitView.
    /// </summary>
    private bool isAdvanced;

    public bool IsAdvanced => isAdvanced;

    /// <summary>
    /// Each change recomputes the label text that is shown next to the slider.
    /// </summary>
    public int QualitySlider
    {
        get => arecontSetting.QualitySlider;
        set
        {
            _ = this.RaiseAndSetIfChanged(ref arecontSetting.QualitySlider, value);
            UpdateQulityStr();
            RefreshUI(nameof(QualityStr));
        }
    }

    /// <summary>
    /// Assigned directly in InitView: 1..20 for JPEG types and 4..51 for H264 types.
    /// </summary>
    private int qualityMin;
    public int QualityMin
    {
        get => qualityMin;
        set => this.RaiseAndSetIfChanged(ref qualityMin, value);
    }
    private int qualityMax;
    public int QualityMax
    {
        get => qualityMax;
        set => this.RaiseAndSetIfChanged(ref qualityMax, value);
    }

    private string qualityStr = "";
    public string QualityStr
    {
        get => qualityStr;
        set => this.RaiseAndSetIfChanged(ref qualityStr, value);
    }

    /// <summary>
    /// Filled only by OnButtonOK. Stays empty after Cancel.
    /// </summary>
    public string EncodedURL { get; set; } = "";

    /// <summary>
    /// The URL that InitView parses. Calling InitView again discards edits and restores its values.
    /// </summary>
    private readonly string parameterUrl = "";

    /// <summary>
    /// IDs 1..4 are the channel numbers written into the H264Sub path.
    /// </summary>
    static public List<ComboItem> ChannelItems { get; } =
    [
        new ComboItem { ID = 1, Name = VigilLocalization.GetString("IDS_AUDIO_CHANNEL", "Channel") + "1" },
        new ComboItem { ID = 2, Name = VigilLocalization.GetString("IDS_AUDIO_CHANNEL", "Channel") + "2" },
        new ComboItem { ID = 3, Name = VigilLocalization.GetString("IDS_AUDIO_CHANNEL", "Channel") + "3" },
        new ComboItem { ID = 4, Name = VigilLocalization.GetString("IDS_AUDIO_CHANNEL", "Channel") + "4" }
    ];

    // for 2nd Gen, Low Light & HD Series Multi-Sensor
    static public List<ComboItem> SensorItems { get; } =
    [
        new ComboItem { ID = 0, Name = VigilLocalization.GetString("IDS_SEQ_CHANNEL", "Position") + "1" },
        new ComboItem { ID = 1, Name = VigilLocalization.GetString("IDS_SEQ_CHANNEL", "Position") + "2" },
        new ComboItem { ID = 2, Name = VigilLocalization.GetString("IDS_SEQ_CHANNEL", "Position") + "3" },
        new ComboItem { ID = 3, Name = VigilLocalization.GetString("IDS_SEQ_CHANNEL", "Position") + "4" },
        new ComboItem { ID = 4, Name = VigilLocalization.GetString("IDS_KEYPAD_STATUS_DISABLED", "Disabled") }
    ];

    /// <summary>
    /// Static, so all instances share it. The first constructor fills it.
    /// </summary>
    public static List<ComboItem> FPSItems { get; } = [];

    /// <summary>
    /// Zero-based starting frame rate from the constructor. Stays 0 when fps is 0 or less.
    /// </summary>
    private readonly int FPS;

    /// <summary>
    /// Replaced by InitView with the list that fits the stream type.
    /// </summary>
    private List<ComboItem> resolutionItems = [];

    public ArecontSettingsWindowViewModel(NetworkCameraSettings serverSettings, string parameterUrl, int fps)
    {
        this.serverSettings = serverSettings;

        this.parameterUrl = parameterUrl;

        // The Count check keeps later instances from adding 30 more entries to the shared list.
        if (FPSItems.Count == 0)
        {
            for (int i = 1; i <= 30; i++)
            {
                FPSItems.Add(new ComboItem
                {
                    ID = i,
                    Name = i + " FPS"
                });
            }
        }

        if (fps > 0)
        {
            FPS = fps - 1;
        }
        InitView();
    }

    public void InitView()
    {
        // FPS is set before parsing so that an absent fps key keeps it. Parsing runs before
        // resolution matching because the matching reads BottomRight.
        arecontSetting.FPS = FPS;
        arecontSetting.FromString(parameterUrl, serverSettings.StreamType);
        qualityMin = 1;
        qualityMax = 20;
        if (serverSettings.StreamType == eIPCameraStreamType.eIPCameraH264
            || serverSettings.StreamType == eIPCameraStreamType.eIPCameraH264Sub)
        {
            qualityMin = 4;
            qualityMax = 51;
        }
        UpdateQulityStr();

        if ((serverSettings.StreamType == eIPCameraStreamType.eIPCameraJPEG3)
            || (serverSettings.StreamType == eIPCameraStreamType.eIPCameraH264Sub)
            || (serverSettings.StreamType == eIPCameraStreamType.eIPCameraJPEG2K))
        {
            // Corners are matched to entries in list order. Anything unmatched selects Advanced at
            // position 6.
            resolutionItems =
            [
                new ComboItem {ID = 1, Name = "8 MegaPixel"},
                new ComboItem {ID = 2, Name = "12 MegaPixel"},
                new ComboItem {ID = 3, Name = "20 MegaPixel"},
                new ComboItem {ID = 4, Name = "40 MegaPixel"},
                new ComboItem {ID = 5, Name = "720p"},
                new ComboItem {ID = 6, Name = "1080p"},
                new ComboItem {ID = 7, Name = "Advanced"},
            ];
            if (arecontSetting.BottomRight.X == 1600 && arecontSetting.BottomRight.Y == 1200)
                arecontSetting.ResolutionIndex = 0;
            else if (arecontSetting.BottomRight.X == 2048 && arecontSetting.BottomRight.Y == 1536)
                arecontSetting.ResolutionIndex = 1;
            else if (arecontSetting.BottomRight.X == 2560 && arecontSetting.BottomRight.Y == 1920)
                arecontSetting.ResolutionIndex = 2;
            else if (arecontSetting.BottomRight.X == 3648 && arecontSetting.BottomRight.Y == 2752)
                arecontSetting.ResolutionIndex = 3;
            else if (arecontSetting.BottomRight.X == 1280 && arecontSetting.BottomRight.Y == 720)
                arecontSetting.ResolutionIndex = 4;
            else if (arecontSetting.BottomRight.X == 1920 && arecontSetting.BottomRight.Y == 1080)
                arecontSetting.ResolutionIndex = 5;
            else arecontSetting.ResolutionIndex = 6;
        }
        else
        {
            // H264 also gets this list, so its default 1600x1200 selects "2 MegaPixel". JPEG full
            // size has corners 0, 0, matches no entry, and selects Advanced at position 7.
            resolutionItems =
            [
                new ComboItem {ID = 0, Name = "1.3 MegaPixel"},
                new ComboItem {ID = 1, Name = "2 MegaPixel"},
                new ComboItem {ID = 2, Name = "3 MegaPixel"},
                new ComboItem {ID = 3, Name = "5 MegaPixel"},
                new ComboItem {ID = 4, Name = "10 MegaPixel"},
                new ComboItem {ID = 5, Name = "720p"},
                new ComboItem {ID = 6, Name = "1080p"},
                new ComboItem {ID = 7, Name = "Advanced"}
            ];
            if (arecontSetting.BottomRight.X == 1280 && arecontSetting.BottomRight.Y == 1024)
                arecontSetting.ResolutionIndex = 0;
            else if (arecontSetting.BottomRight.X == 1600 && arecontSetting.BottomRight.Y == 1200)
                arecontSetting.ResolutionIndex = 1;
            else if (arecontSetting.BottomRight.X == 2048 && arecontSetting.BottomRight.Y == 1536)
                arecontSetting.ResolutionIndex = 2;
            else if (arecontSetting.BottomRight.X == 2560 && arecontSetting.BottomRight.Y == 1920)
                arecontSetting.ResolutionIndex = 3;
            else if (arecontSetting.BottomRight.X == 3648 && arecontSetting.BottomRight.Y == 2752)
                arecontSetting.ResolutionIndex = 4;
            else if (arecontSetting.BottomRight.X == 1280 && arecontSetting.BottomRight.Y == 720)
                arecontSetting.ResolutionIndex = 5;
            else if (arecontSetting.BottomRight.X == 1920 && arecontSetting.BottomRight.Y == 1080)
                arecontSetting.ResolutionIndex = 6;
            else arecontSetting.ResolutionIndex = 7;
        }
        // Read through the ResolutionIndex getter after matching. The RefreshUI calls that follow
        // are made with the name of each bound property that parsing may have changed.
        isAdvanced = resolutionItems[ResolutionIndex].Name == "Advanced";
        RefreshUI(nameof(IsAdvanced));
        RefreshUI(nameof(ResolutionIndex));
        RefreshUI(nameof(IsByPercentage));
        RefreshUI(nameof(IsByPixels));
        RefreshUI(nameof(QualitySlider));
        RefreshUI(nameof(IsDownSampleFullSize));
        RefreshUI(nameof(Is2xDownSample));
        RefreshUI(nameof(TopLeftX));
        RefreshUI(nameof(TopLeftY));
        RefreshUI(nameof(BottomRightX));
        RefreshUI(nameof(BottomRightY));
        RefreshUI(nameof(IsFullSize));
        RefreshUI(nameof(ChannelIndex));
        RefreshUI(nameof(Bitrate));
        RefreshUI(nameof(FPSIndex));
    }

    /// <summary>
    /// Assigns through the public properties so each change is raised. For H264, the output then
    /// has ChannelIndex 0 (channel 1), fps=30, qp=26 and bitrate=1024. For other types, IsFullSize
    /// clears the corners so ToString writes none.
    /// </summary>
    public void OnDefault()
    {
        if (serverSettings.StreamType == eIPCameraStreamType.eIPCameraH264
            || serverSettings.StreamType == eIPCameraStreamType.eIPCameraH264Sub)
        {
            IsDownSampleFullSize = true;
            TopLeftX = 0;
            TopLeftY = 0;
            BottomRightX = 1600;
            BottomRightY = 1200;
            QualitySlider = 26;
            Bitrate = 1024;
            ChannelIndex = 0;
            FPSIndex = 29;
        }
        else
        {
            IsDownSampleFullSize = true;
            IsFullSize = true;
            TopLeftX = 0;
            TopLeftY = 0;
            BottomRightX = 0;
            BottomRightY = 0;
            QualitySlider = 12;
        }
    }

    public void OnButtonOK()
    {
        // Built from the current settings before the window closes, so EncodedURL holds the new
        // string once the window is closed.
        EncodedURL = arecontSetting.ToString(serverSettings.StreamType);
        OK = true;
        Close();
    }

    public void OnButtonCancel()
    {
        Close();
    }

    /// <summary>
    /// Gives ssn=3102.
    /// </summary>
    public void OnStandardMount()
    {
        Sensor1Index = 3;
        Sensor2Index = 1;
        Sensor3Index = 0;
        Sensor4Index = 2;
        IsAdvancedMount = false;
    }
    /// <summary>
    /// Gives ssn=0231.
    /// </summary>
    public void OnInvertedMount()
    {
        Sensor1Index = 0;
        Sensor2Index = 2;
        Sensor3Index = 3;
        Sensor4Index = 1;
        IsAdvancedMount = false;
    }
    public void OnAdvancedMount()
    {
        IsAdvancedMount = true;
    }

    /// <summary>
    /// Maps the slider value to a label on the scale of its stream type. For H264, 26 gives Medium
    /// and 40 gives High. For JPEG, 12 gives High, 16 gives SuperHigh and 3 gives Low.
    /// </summary>
    private void UpdateQulityStr()
    {
        if (IsH264StreamType)
        {
            if (QualitySlider > 51)
            {
                QualityStr = VigilLocalization.GetString("IDS_SUPERHIGH");
            }
            else if (QualitySlider > 35)
            {
                QualityStr = VigilLocalization.GetString("IDS_HIGH");
            }
            else if (QualitySlider > 20)
            {
                QualityStr = VigilLocalization.GetString("IDS_MEDIUM");
            }
            else
            {
                QualityStr = VigilLocalization.GetString("IDS_LOW");
            }

        }
        else
        {
            if (QualitySlider > 15)
            {
                QualityStr = VigilLocalization.GetString("IDS_SUPERHIGH");
            }
            else if (QualitySlider > 10)
            {
                QualityStr = VigilLocalization.GetString("IDS_HIGH");
            }
            else if (QualitySlider > 5)
            {
                QualityStr = VigilLocalization.GetString("IDS_MEDIUM");
            }
            else
            {
                QualityStr = VigilLocalization.GetString("IDS_LOW");
            }
        }
    }
}
