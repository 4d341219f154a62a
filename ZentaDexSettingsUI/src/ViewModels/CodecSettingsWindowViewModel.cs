/*
 * Backs a codec settings dialog for one camera channel, editing the object returned by
 * settings.Clone() and exposing it as Settings. The constructor sorts the camera into IP,
 * CPro-card or Hik-card cases from the camera settings and server capabilities, then fills the
 * codec list to match. Property setters write straight into Settings and call RefreshUI for the
 * properties that depend on them. Bitrate labels and bounds come from Hardware helpers fed with
 * resolution, parsed maximum fps, hardware ID and card slot data. OnReset swaps in defaults with
 * per-card overrides, OnOK sets OK then closes, and closing turns video off.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ReactiveUI;
using Vigil.Localization;
using ZentaDex.Settings.Configuration;
using ZentaDex.Settings.Configuration.CameraSetup;
using ZentaDex.Settings.Support;

namespace ZentaDex.Settings.UI.ViewModels
{
    public class CodecSettingsWindowViewModel : Vigil.Avalonia.ViewModels.ViewModelBase
    {
        private readonly VigilCameraSettings camSettings;
        private readonly Capabilities.ZentaDexCaps serverCaps;
        private readonly ZentaDexService serverService;
        /// <summary>
        /// Built once in the constructor; every branch there adds at least one item, so
        /// SelectedCodecItem can fall back to index 0.
        /// </summary>
        private readonly List<CodecItem> codecItems = new List<CodecItem>();
        private readonly int videoMaxFPS;
        private readonly bool isIPCamera;
        private readonly bool isCPro;
        private readonly bool isHik;
        /// <summary>
        /// Overwritten in the constructor by double.TryParse, which writes 0 when parsing fails.
        /// </summary>
        private readonly double fps = 30;
        private readonly int camera;

        private bool showPreview;
        private bool showStatistics;
        private bool videoEnabled = true;

        public VigilCodecSettings Settings { get; private set; }

        public CodecSettingsWindowViewModel(VigilCodecSettings settings, VigilCameraSettings camSettings, Capabilities.ZentaDexCaps serverCaps, ZentaDexService serverService, int videoMaxFPS)
        {
            Settings = settings.Clone();
            this.camSettings = camSettings;
            this.serverCaps = serverCaps;
            this.serverService = serverService;
            this.videoMaxFPS = videoMaxFPS;

            // A network camera counts as IP unless it uses the analog-support config on a low
            // channel; with MaxAnalogSupportUtilityChannels 8, channel 9 is IP and channel 3 is
            // not.
            isIPCamera = camSettings.NetworkCameraSettings.Enable
                && (!camSettings.NetworkCameraSettings.IsAnalogSupportConfig || camSettings.Channel >= serverCaps.MaxAnalogSupportUtilityChannels);
            isCPro = Hardware.IsCProCard(serverCaps.BoardTypeID);
            isHik = Hardware.IsHikCard(serverCaps.BoardTypeID);
            // Stored one-based; Camera converts back to the zero-based channel, while the Hik
            // bitrate calls pass camera as is.
            camera = camSettings.Channel + 1;
            // With a RecordSpeeds.Max of "15", fps becomes 15; unparseable text gives 0, which
            // keeps the Hik branch below down to Hardware only.
            double.TryParse(camSettings.RecordSpeeds.Max, NumberStyles.Number, NumberFormatInfo.InvariantInfo, out fps);

            // The CPro check comes first, so a board matching both card tests is handled as CPro.
            // IP cameras and other boards only get the two software codecs.
            if (isCPro && !isIPCamera)
            {
                codecItems.Add(new CodecItem { Name = VigilLocalization.GetString("IDS_HARDWARE", "Hardware", false, false, false, false), Value = EnumVideoCodecType.Hardware });
            }
            else if (isHik && !isIPCamera)
            {
                codecItems.Add(new CodecItem { Name = VigilLocalization.GetString("IDS_HARDWARE", "Hardware", false, false, false, false), Value = EnumVideoCodecType.Hardware });
                // Software codecs are offered on Hik only when fps is above 0 and at or below
                // HikSoftEncodeThreshold; with a threshold of 12, 10 fps gives three items and 25
                // fps gives just Hardware.
                if (fps > 0 && fps <= serverCaps.HikSoftEncodeThreshold)
                {
                    codecItems.Add(new CodecItem { Name = "AZTECH", Value = EnumVideoCodecType.AZTech });
                    codecItems.Add(new CodecItem { Name = "MPEG4", Value = EnumVideoCodecType.MPEG4 });
                }
            }
            else
            {
                codecItems.Add(new CodecItem { Name = "AZTECH", Value = EnumVideoCodecType.AZTech });
                codecItems.Add(new CodecItem { Name = "MPEG4", Value = EnumVideoCodecType.MPEG4 });
            }

            // Goes through the VideoEnabled setter, so anything bound to it gets a change
            // notification before the window goes away.
            Closing += (s, e) =>
            {
                VideoEnabled = false;
            };
        }

        public ZentaDexService ServerService => serverService;

        public int Camera => camera - 1;

        public bool VideoEnabled
        {
            get => videoEnabled;
            set => this.RaiseAndSetIfChanged(ref videoEnabled, value);
        }

        public int VideoMaxFPS => videoMaxFPS;

        public bool IsCPro => isCPro;

        public bool IsHik => isHik;

        public List<CodecItem> CodecItems => codecItems;

        public CodecItem SelectedCodecItem
        {
            // Matches on Settings.Codec. A stored codec missing from the list, such as Hardware on
            // an IP camera, shows as the first item, but Settings keeps the old value until
            // something is assigned.
            get => codecItems.SingleOrDefault(i => i.Value == Settings.Codec) ?? codecItems[0];
            set
            {
                // A null assignment is ignored, so Settings.Codec and the dependent flags stay
                // unchanged.
                if (value != null)
                {
                    Settings.Codec = value.Value;
                    RefreshUI(nameof(AZTechCodecSelected));
                    RefreshUI(nameof(MPEG4CodecSelected));
                    RefreshUI(nameof(HardwareCodecSelected));
                    RefreshUI(nameof(ShowPreviewAvailable));
                    RefreshUI(nameof(QualityAvailable));
                }
            }
        }

        /// <summary>
        /// These flags compare display names, not codec values. The Hardware one must use the same
        /// localized string the constructor put in the list.
        /// </summary>
        public bool AZTechCodecSelected => SelectedCodecItem?.Name == "AZTECH";

        public bool MPEG4CodecSelected => SelectedCodecItem?.Name == "MPEG4";

        public bool HardwareCodecSelected => SelectedCodecItem?.Name == VigilLocalization.GetString("IDS_HARDWARE", "Hardware", false, false, false, false);

        /// <summary>
        /// Preview is offered for the software codecs only.
        /// </summary>
        public bool ShowPreviewAvailable => !HardwareCodecSelected;

        public bool ShowPreview
        {
            get => showPreview;
            set => this.RaiseAndSetIfChanged(ref showPreview, value);
        }

        public bool ShowStatistics
        {
            get => showStatistics;
            set => this.RaiseAndSetIfChanged(ref showStatistics, value);
        }

        /// <summary>
        /// Software codecs always allow quality. Hardware allows it only in VBR mode without a
        /// maximum-bitrate cap.
        /// </summary>
        public bool QualityAvailable => !HardwareCodecSelected || (Settings.VBR && !RestrictMaxBitRate);

        public int QualityMin => 20;

        /// <summary>
        /// Analog cameras on non-Hik boards, CPro included, are capped at 50; IP cameras and Hik
        /// boards go up to 90.
        /// </summary>
        public int QualityMax => (!isIPCamera && !isHik) ? 50 : 90;

        public int Quality
        {
            get => Settings.CompressRatio;
            set
            {
                Settings.CompressRatio = value;
                RefreshUI(nameof(Quality));
                RefreshUI(nameof(QualityDescription));
            }
        }

        public string QualityDescription
        {
            get
            {
                // CPro uses tighter bands than other boards: a CompressRatio of 28 reads Medium on
                // both, but 45 reads Super-High on CPro and High elsewhere.
                if (isCPro)
                {
                    if (Settings.CompressRatio <= 25)
                        return VigilLocalization.GetString("IDS_QUALITYLOW", "Low Quality", false, false, false, false);
                    if (Settings.CompressRatio <= 30)
                        return VigilLocalization.GetString("IDS_QUALITYMEDIUM", "Medium Quality", false, false, false, false);
                    if (Settings.CompressRatio <= 36)
                        return VigilLocalization.GetString("IDS_QUALITYHIGH", "High Quality", false, false, false, false);
                    return VigilLocalization.GetString("IDS_QUALITYSUPERHIGH", "Super-High Quality", false, false, false, false);
                }

                if (Settings.CompressRatio <= 20)
                    return VigilLocalization.GetString("IDS_QUALITYLOW", "Low Quality", false, false, false, false);
                if (Settings.CompressRatio <= 40)
                    return VigilLocalization.GetString("IDS_QUALITYMEDIUM", "Medium Quality", false, false, false, false);
                if (Settings.CompressRatio <= 60)
                    return VigilLocalization.GetString("IDS_QUALITYHIGH", "High Quality", false, false, false, false);
                return VigilLocalization.GetString("IDS_QUALITYSUPERHIGH", "Super-High Quality", false, false, false, false);
            }
        }

        public bool SpaceSavingMode
        {
            get => Settings.MLJPEGEnabled;
            set
            {
                Settings.MLJPEGEnabled = value;
                RefreshUI(nameof(SpaceSavingMode));
            }
        }

        public int Sensitivity
        {
            get => Settings.Sensitivity;
            set
            {
                Settings.Sensitivity = value;
                RefreshUI(nameof(Sensitivity));
                RefreshUI(nameof(SensitivityDescription));
            }
        }

        public string SensitivityDescription
        {
            get
            {
                // Bands 0–2, 3–4 and 5–6 run from Super-High down to Medium; 7 and above, and any
                // negative value, fall through to Low.
                if (Settings.Sensitivity >= 0 && Sensitivity <= 2)
                    return VigilLocalization.GetString("IDS_SUPERHIGH", "Super-High", false, false, false, false);
                if (Settings.Sensitivity >= 3 && Sensitivity <= 4)
                    return VigilLocalization.GetString("IDS_HIGH", "High", false, false, false, false);
                if (Settings.Sensitivity >= 5 && Sensitivity <= 6)
                    return VigilLocalization.GetString("IDS_MEDIUM", "Medium", false, false, false, false);
                return VigilLocalization.GetString("IDS_LOW", "Low", false, false, false, false);
            }
        }

        public int NoiseAdaptive
        {
            get => Settings.NoiseLevel;
            set
            {
                Settings.NoiseLevel = value;
                RefreshUI(nameof(NoiseAdaptive));
                RefreshUI(nameof(NoiseAdaptiveDescription));
            }
        }

        public string NoiseAdaptiveDescription
        {
            get
            {
                // Higher noise levels read as stronger: 8 gives Medium, 20 gives Super-High, and 0
                // or any negative value gives Disabled.
                if (Settings.NoiseLevel >= 1 && Settings.NoiseLevel <= 6)
                    return VigilLocalization.GetString("IDS_LOW", "Low", false, false, false, false);
                if (Settings.NoiseLevel >= 7 && Settings.NoiseLevel <= 12)
                    return VigilLocalization.GetString("IDS_MEDIUM", "Medium", false, false, false, false);
                if (Settings.NoiseLevel >= 13 && Settings.NoiseLevel <= 18)
                    return VigilLocalization.GetString("IDS_HIGH", "High", false, false, false, false);
                if (Settings.NoiseLevel >= 19)
                    return VigilLocalization.GetString("IDS_SUPERHIGH", "Super-High", false, false, false, false);
                return VigilLocalization.GetString("IDS_DISABLED", "Disabled", false, false, false, false);
            }
        }

        /// <summary>
        /// This and the other plain pass-through setters below raise no change notification and
        /// refresh no dependent property.
        /// </summary>
        public bool DetectColor
        {
            get => Settings.DetectColor;
            set => Settings.DetectColor = value;
        }

        public bool UseBFrame
        {
            get => Settings.UseBFrame;
            set => Settings.UseBFrame = value;
        }

        public int KeyFrameRates
        {
            get => Settings.KeyFrameRates;
            set
            {
                Settings.KeyFrameRates = value;
                RefreshUI(nameof(KeyFrameRates));
                RefreshUI(nameof(KeyFrameRatesDescription));
            }
        }

        public string KeyFrameRatesDescription
        {
            get
            {
                string description;
                // Only 0, 1 and 2 have their own labels; any other value, including negatives,
                // shows Super-High.
                switch (Settings.KeyFrameRates)
                {
                    case 0:
                        description = VigilLocalization.GetString("IDS_LOW", "Low", false, false, false, false);
                        break;
                    case 1:
                        description = VigilLocalization.GetString("IDS_MEDIUM", "Medium", false, false, false, false);
                        break;
                    case 2:
                        description = VigilLocalization.GetString("IDS_HIGH", "High", false, false, false, false);
                        break;
                    default:
                        description = VigilLocalization.GetString("IDS_SUPERHIGH", "Super-High", false, false, false, false);
                        break;
                }
                return description;
            }
        }

        public int MotionSearchScope
        {
            get => Settings.SearchDist;
            set
            {
                Settings.SearchDist = value;
                RefreshUI(nameof(MotionSearchScope));
            }
        }

        /// <summary>
        /// The four index properties map list positions straight onto the stored integers, with no
        /// range check or notification.
        /// </summary>
        public int QuantizationMethodIndex
        {
            get => Settings.QuantType;
            set => Settings.QuantType = value;
        }

        public int MEAlgorithmIndex
        {
            get => Settings.MEAlgorithm;
            set => Settings.MEAlgorithm = value;
        }

        public int MEAccuracyIndex
        {
            get => Settings.MEAccuracy;
            set => Settings.MEAccuracy = value;
        }

        public int MEVectorsIndex
        {
            get => Settings.MEMV;
            set => Settings.MEMV = value;
        }

        public bool VariableBitRate
        {
            get => Settings.VBR;
            set
            {
                // Toggling VBR changes whether both the bitrate field and the hardware quality
                // slider are usable.
                Settings.VBR = value;
                RefreshUI(nameof(VariableBitRate));
                RefreshUI(nameof(BitrateAvailable));
                RefreshUI(nameof(QualityAvailable));
            }
        }

        public bool RestrictMaxBitRate
        {
            get => Settings.RestrictMaxBitrate;
            set
            {
                Settings.RestrictMaxBitrate = value;
                RefreshUI(nameof(BitrateAvailable));
                RefreshUI(nameof(QualityAvailable));
            }
        }

        /// <summary>
        /// Shown in thousands of the stored Bitrate. Setting 2048 stores 2,048,000, and a stored
        /// 2,048,500 reads back as 2048 because integer division truncates.
        /// </summary>
        public int CProBitrate
        {
            get => Settings.Bitrate / 1000;
            set => Settings.Bitrate = value * 1000;
        }

        public int HikBitrateIndex
        {
            // An index into the hardware bitrate scale, not a rate; HikBitrateLabel turns it into
            // kbps.
            get => Settings.HikBitrate;
            set
            {
                Settings.HikBitrate = value;
                RefreshUI(nameof(HikBitrateIndex));
                RefreshUI(nameof(HikBitrateLabel));
            }
        }

        /// <summary>
        /// Passes the one-based camera field, not the zero-based Camera property, together with the
        /// parsed fps and card slot data.
        /// </summary>
        public string HikBitrateLabel =>
            $"{Hardware.HikBitRate(Settings.HikBitrate, camSettings.Resolution, fps, serverCaps.HardwareID, camera, serverCaps.Hik43xxCardSlotNum, serverCaps.Hik43xxCardChannelTotalNum)} kbps";

        /// <summary>
        /// Reduces to !VBR || RestrictMaxBitrate: constant bitrate always takes a bitrate, while
        /// VBR needs the cap switched on.
        /// </summary>
        public bool BitrateAvailable => !Settings.VBR || (Settings.VBR && Settings.RestrictMaxBitrate);

        public int MinBitrate
        {
            get
            {
                // CPro has fixed helper bounds. Every other board, Hik or not, maps indexes 1 and
                // 100 through the same Hik formula as HikBitrateLabel.
                if (isCPro)
                    return Hardware.MinCProBitRate();
                return Hardware.HikBitRate(1, camSettings.Resolution, fps, serverCaps.HardwareID, camera, serverCaps.Hik43xxCardSlotNum, serverCaps.Hik43xxCardChannelTotalNum);
            }
        }

        public int MaxBitrate
        {
            get
            {
                if (isCPro)
                    return Hardware.MaxCProBitRate(serverCaps.HardwareID);
                return Hardware.HikBitRate(100, camSettings.Resolution, fps, serverCaps.HardwareID, camera, serverCaps.Hik43xxCardSlotNum, serverCaps.Hik43xxCardChannelTotalNum);
            }
        }

        /// <summary>
        /// Recomputed on every read; no setter in this class raises a change for it.
        /// </summary>
        public string BitrateRange => $"{MinBitrate} - {MaxBitrate} kbps";

        public void OnReset()
        {
            // Replaces the Settings object rather than editing the clone, so references to the
            // previous object no longer track the dialog. IP cameras keep plain defaults.
            Settings = new VigilCodecSettings();
            if (!isIPCamera)
            {
                if (isCPro)
                {
                    // CPro defaults to CompressRatio 40 without a bitrate cap.
                    Settings.CompressRatio = 40;
                    Settings.RestrictMaxBitrate = false;
                }
                else if (isHik)
                {
                    Settings.RestrictMaxBitrate = true;
                    // Hik defaults to a capped bitrate at index 20, and uses VBR only when
                    // HikHardwareCodec is 0.
                    Settings.VBR = serverCaps.HikHardwareCodec == 0;
                    Settings.HikBitrate = 20;
                }
            }
            // One RefreshUI call with a null name list is made after the swap, instead of naming
            // each property.
            RefreshUI(default(IEnumerable<string>));
        }

        public void OnOK()
        {
            // OK is set before Close, so it is already true by the time closing runs and the
            // caller checks it.
            OK = true;
            Close();
        }

        public void OnCancel()
        {
            // OK stays unset. Edits already made remain in Settings, so a caller must check OK
            // before using it.
            Close();
        }

        /// <summary>
        /// Value is what SelectedCodecItem matches against Settings.Codec; Name is shown in the
        /// list and is what the codec-selected flags compare.
        /// </summary>
        public class CodecItem
        {
            public EnumVideoCodecType Value { get; set; }

            public string Name { get; set; } = "";
        }
    }
}
