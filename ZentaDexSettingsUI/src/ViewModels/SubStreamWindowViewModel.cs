/*
 * Backs a dialog that edits sub-stream video settings, with options that depend on whether the
 * server's board is a CPro or a Hik card. The constructor reads the board type, then Initialize
 * clamps the frame rate and turns the stored resolution number into one of several boolean flags.
 * Each flag setter calls UpdateResolution, which writes the number back and refreshes the bitrate
 * and quality bindings. Bitrate, quality and frame rate properties read and write Settings
 * directly, and their setters refresh dependent bindings by name. OnDefault resets to fixed values
 * per card type, and OnOK and OnCancel close the dialog.
 */
using System.Collections.Generic;
using ReactiveUI;
using Vigil.Avalonia.ViewModels;
using ZentaDex.Settings.Capabilities;
using ZentaDex.Settings.Configuration.ServerSettings;
using Vigil.Localization;
using ZentaDex.Settings.Support;

namespace ZentaDex.Settings.UI.ViewModels
{
    public class SubStreamWindowViewModel : ViewModelBase
    {
        public VigilSubStreamSettings Settings { get; private set; }
        private readonly ZentaDexCaps serverCaps;
        private readonly List<int> fpsItems = new();
        private bool disabled = true;
        private bool qvga = true;
        private bool vga = true;
        private bool qcif = true;
        private bool cif = true;

        public SubStreamWindowViewModel(VigilSubStreamSettings settings, ZentaDexCaps serverCaps)
        {
            Settings = settings.Clone();
            this.serverCaps = serverCaps;
            IsCPro = Hardware.IsCProCard(serverCaps.BoardTypeID);
            IsHik = Hardware.IsHikCard(serverCaps.BoardTypeID);
            Initialize();
        }

        private void Initialize()
        {
            // The frame rate list runs 30 down to 1. A stored rate outside 1 to 30, such as 0, is
            // replaced by 30, so the selection always matches an item.
            for (var i = 30; i > 0; i--) fpsItems.Add(i);
            Settings.FPS = (Settings.FPS >= 1 && Settings.FPS <= 30) ? Settings.FPS : 30;

            // Resolution 1 means QVGA on CPro and QCIF on Hik, and 2 means VGA or CIF. On a board
            // that is neither type, only disabled can be true.
            disabled = (Settings.Resolution == 0);
            qvga = (IsCPro) && (Settings.Resolution == 1);
            vga = (IsCPro) && (Settings.Resolution == 2);
            qcif = (IsHik) && (Settings.Resolution == 1);
            cif = (IsHik) && (Settings.Resolution == 2);
        }

        private void UpdateResolution()
        {
            // The flags are checked in priority order: if disabled and vga are both true,
            // Resolution becomes 0. If no flag is true, Resolution keeps its old value.
            if (disabled)
            {
                Settings.Resolution = 0;
            }
            else if (qvga || qcif)
            {
                Settings.Resolution = 1;
            }
            else if (vga || cif)
            {
                Settings.Resolution = 2;
            }

            RefreshUI("MaxBitrate");
            RefreshUI("HikBitrateLabel");
            RefreshUI("BitrateRange");
            RefreshUI("QualityAvailable");
        }

        public bool IsCPro { get; set; }
        public bool IsHik { get; set; }

        public bool Disabled
        {
            get => disabled;
            set
            {
                // UpdateResolution runs even when RaiseAndSetIfChanged found no change, so the
                // refresh always happens.
                this.RaiseAndSetIfChanged(ref disabled, value);
                UpdateResolution();
            }
        }

        public bool QVGA
        {
            get => qvga;
            set
            {
                this.RaiseAndSetIfChanged(ref qvga, value);
                UpdateResolution();
            }
        }

        public bool VGA
        {
            get => vga;
            set
            {
                this.RaiseAndSetIfChanged(ref vga, value);
                UpdateResolution();
            }
        }

        public bool QCIF
        {
            get => qcif;
            set
            {
                this.RaiseAndSetIfChanged(ref qcif, value);
                UpdateResolution();
            }
        }

        public bool CIF
        {
            get => cif;
            set
            {
                this.RaiseAndSetIfChanged(ref cif, value);
                UpdateResolution();
            }
        }

        /// <summary>
        /// Quality can be set only while the stream is on and a VBR CPro stream is not limited by a
        /// maximum bitrate.
        /// </summary>
        public bool QualityAvailable => !Disabled && !(RestrictMaxBitRateAvailable && RestrictMaxBitRate);
        public int QualityMin => IsHik ? 20 : 25;
        public int QualityMax => IsHik ? 90 : 50;
        public int Quality
        {
            get => Settings.CompressRatio;
            set
            {
                Settings.CompressRatio = value;
                RefreshUI("Quality");
                RefreshUI("QualityText");

            }
        }
        public string QualityText
        {
            get
            {
                // The bands differ per card. CPro ratio 30 reads medium (26 to 34), while on other
                // cards 50 reads high (41 to 60) and anything above 60 reads super high.
                return IsCPro ? Settings.CompressRatio switch
                {
                    <= 25 => VigilLocalization.GetString("IDS_QUALITYLOW"),
                    <= 34 => VigilLocalization.GetString("IDS_QUALITYMEDIUM"),
                    <= 42 => VigilLocalization.GetString("IDS_QUALITYHIGH"),
                    _ => VigilLocalization.GetString("IDS_QUALITYSUPERHIGH"),
                }
                : Settings.CompressRatio switch
                {
                    <= 20 => VigilLocalization.GetString("IDS_QUALITYLOW"),
                    <= 40 => VigilLocalization.GetString("IDS_QUALITYMEDIUM"),
                    <= 60 => VigilLocalization.GetString("IDS_QUALITYHIGH"),
                    _ => VigilLocalization.GetString("IDS_QUALITYSUPERHIGH"),
                };
            }
        }
        public List<int> FPSItems => fpsItems;

        public int? SelectedFPSItem
        {
            get => Settings.FPS;
            set
            {
                // A null selection, as a combo box may send while its list is rebuilt, leaves the
                // frame rate unchanged.
                if (value != null)
                    Settings.FPS = (int)value;
            }
        }
        /// <summary>
        /// This reduces to: constant bitrate, or VBR with a maximum bitrate limit.
        /// </summary>
        public bool BitrateAvailable => !(Settings.VBR) || (Settings.VBR && Settings.RestrictMaxBitrate);
        public bool VariableBitRate
        {
            get => Settings.VBR;

            set
            {
                Settings.VBR = value;
                RefreshUI("VariableBitRate");
                RefreshUI("BitrateAvailable");
                RefreshUI("RestrictMaxBitRateAvailable");
                RefreshUI("QualityAvailable");
            }
        }

        public bool RestrictMaxBitRateAvailable => IsCPro && Settings.VBR;
        public bool RestrictMaxBitRate
        {
            get => Settings.RestrictMaxBitrate;

            set
            {
                Settings.RestrictMaxBitrate = value;
                RefreshUI("BitrateAvailable");
                RefreshUI("QualityAvailable");
            }
        }
        /// <summary>
        /// CPro uses a fixed minimum. Hik works out the rate for step 1 at the current resolution
        /// (2 means CIF, anything else QCIF) and frame rate, and MaxBitrate does the same with step
        /// 64.
        /// </summary>
        public int MinBitrate => IsCPro ? Hardware.MinCProBitRate() : Hardware.HikSubBitRate(1, Settings.Resolution == 2 ? EnumChannelResolution.RESOLUTION_CIF : EnumChannelResolution.RESOLUTION_QCIF, Settings.FPS);
        public int MaxBitrate => IsCPro ? Hardware.MaxCProSubBitRate(serverCaps.HardwareID) : Hardware.HikSubBitRate(64, Settings.Resolution == 2 ? EnumChannelResolution.RESOLUTION_CIF : EnumChannelResolution.RESOLUTION_QCIF, Settings.FPS);
        public int CProBitrate
        {
            get => Settings.Bitrate / 1000;
            // The input, in kbps, is clamped to the range from MinBitrate to MaxBitrate and stored
            // times 1000. The getter's whole-number division gives 256 back for 256000.
            set => Settings.Bitrate = ((value < MinBitrate ? MinBitrate : value > MaxBitrate ? MaxBitrate : value)) * 1000;
        }
        public int HikBitrateIndex
        {
            // On Hik the same Bitrate field holds the step number passed to HikSubBitRate, not a
            // rate; HikBitrateLabel turns it into kbps.
            get => Settings.Bitrate;
            set
            {
                Settings.Bitrate = value;
                RefreshUI("HikBitrateIndex");
                RefreshUI("HikBitrateLabel");
            }
        }
        public string HikBitrateLabel => $"{Hardware.HikSubBitRate(Settings.Bitrate, Settings.Resolution == 2 ? EnumChannelResolution.RESOLUTION_CIF : EnumChannelResolution.RESOLUTION_QCIF, Settings.FPS)} kpbs";
        public string BitrateRange => $"{MinBitrate} - {MaxBitrate} kbps";

        public void OnDefault()
        {
            // The HD4000 check on HardwareID must come before the general CPro test, because that
            // test would also be true for these boards and would pick QVGA instead of VGA.
            if (Hardware.IsCProHD4000Card(serverCaps.HardwareID))
            {
                // Only backing fields are changed, so no property setter runs. UpdateResolution
                // and the full refresh below make the UI match.
                vga = true;
                disabled = qvga = qcif = cif = false;
                Settings.Bitrate = 256000;
                Settings.FPS = 15;
                Settings.CompressRatio = 40;
                Settings.RestrictMaxBitrate = false;
                Settings.VBR = true;
            }
            else if (IsCPro)
            {
                qvga = true;
                disabled = vga = qcif = cif = false;
                Settings.Bitrate = 256000;
                Settings.FPS = 15;
                Settings.CompressRatio = 40;
                Settings.RestrictMaxBitrate = false;
                Settings.VBR = true;
            }
            else
            {
                // Only disabled is set here, but it wins in UpdateResolution, so Resolution
                // becomes 0 even if other flags remain true. VBR and the bitrate limit keep their
                // previous values.
                disabled = true;
                Settings.Bitrate = 2;
                Settings.FPS = 30;
                Settings.CompressRatio = 80;
            }

            UpdateResolution();
            RefreshUI((IEnumerable<string>)null);
        }

        public void OnOK()
        {
            OK = true;
            Close();
        }

        /// <summary>
        /// OK is left unchanged, unlike OnOK.
        /// </summary>
        public void OnCancel()
        {
            Close();
        }
    }
}
