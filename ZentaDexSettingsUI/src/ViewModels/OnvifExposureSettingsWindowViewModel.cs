/*
 * Backs a dialog that edits a camera's ONVIF exposure values in place on the settings object
 * passed in, limited by the camera's reported options. The exposure mode picks which group of
 * controls exists: Auto shows min and max limits and a priority choice, and Manual shows fixed
 * exposure time, gain and iris. Each Available property combines that mode with a capability flag
 * from options. Each value setter accepts a number only when its control is available and the
 * number lies inside the camera's range. IsEmpty reports whether the dialog would show nothing at
 * all.
 */
using System.Collections.ObjectModel;
using ZentaDex.Settings.Support.Onvif;
using Vigil.Avalonia.ViewModels;
using System.Linq;
using Vigil.Localization;
using ZentaDex.Settings.UI.Utils;

namespace ZentaDex.Settings.UI.ViewModels
{
    public class OnvifExposureSettingsWindowViewModel : ViewModelBase
    {
        /// <summary>
        /// The caller's own object, not a copy, so accepted edits take effect at once and no cancel
        /// path exists to undo them.
        /// </summary>
        private readonly OnvifExposure settings;
        private readonly OnvifExposureOptions options;

        /// <summary>
        /// Filled once in the constructor and never changed later.
        /// </summary>
        private readonly ObservableCollection<PriorityItem> priorityItems = new ObservableCollection<PriorityItem>();

        #region Constructor

        public OnvifExposureSettingsWindowViewModel(OnvifExposure settings, OnvifExposureOptions options)
        {
            this.settings = settings;
            this.options = options;

            // Priority choices are offered only when the current settings carry a priority at all,
            // and then only the ones the camera reports as supported.
            if (settings.PriorityFlag)
            {
                if (options.Priority_LowNoise)
                    priorityItems.Add(new PriorityItem { Priority = OnvifExposurePriority.LowNoise, });
                if (options.Priority_FrameRate)
                    priorityItems.Add(new PriorityItem { Priority = OnvifExposurePriority.FrameRate, });
            }
        }

        /// <summary>
        /// Is true only when there is no priority entry and all nine Available properties are
        /// false. In Manual mode, for example, the min and max checks are all false, so the result
        /// depends on the three fixed-value flags alone.
        /// </summary>
        public bool IsEmpty()
        {
            return (priorityItems.Count == 0) &&
                   !MinExposureTimeAvailable && !MaxExposureTimeAvailable &&
                   !MinGainAvailable && !MaxGainAvailable &&
                   !MinIrisAvailable && !MaxIrisAvailable &&
                   !ExposureTimeAvailable && !GainAvailable &&
                   !IrisAvailable;
        }

        #endregion

        #region Properties

        public string Title => (settings.Mode == OnvifExposureMode.Auto) ? VigilLocalization.GetString("IDS_AUTO_EXPOSURE_SETTINGS", "Auto Exposure Settings") : VigilLocalization.GetString("IDS_MANUAL_EXPOSURE_SETTINGS", "Manual Exposure Settings");
        /// <summary>
        /// An empty list hides the priority control even in Auto mode.
        /// </summary>
        public bool PriorityAvailable => (settings.Mode == OnvifExposureMode.Auto) && (priorityItems.Count > 0);

        public ObservableCollection<PriorityItem> PriorityItems => priorityItems;

        public PriorityItem? SelectedPriorityItem
        {
            get
            {
                // Yields null when settings.Priority matches no offered item, for example when the
                // list is empty.
                return priorityItems.FirstOrDefault(i => i.Priority == settings.Priority);
            }
            set
            {
                // A null from the view, such as a cleared selection, is ignored so the stored
                // priority is kept.
                if (value != null)
                    settings.Priority = value.Priority;
            }
        }

        /// <summary>
        /// Min and max limits belong to Auto mode only; the matching fixed values below belong to
        /// Manual mode only.
        /// </summary>
        public bool MinExposureTimeAvailable => (settings.Mode == OnvifExposureMode.Auto) && options.MinExposureTimeFlag;
        public bool MaxExposureTimeAvailable => (settings.Mode == OnvifExposureMode.Auto) && options.MaxExposureTimeFlag;
        public bool MinGainAvailable => (settings.Mode == OnvifExposureMode.Auto) && options.MinGainFlag;
        public bool MaxGainAvailable => (settings.Mode == OnvifExposureMode.Auto) && options.MaxGainFlag;
        public bool MinIrisAvailable => (settings.Mode == OnvifExposureMode.Auto) && options.MinIrisFlag;
        public bool MaxIrisAvailable => (settings.Mode == OnvifExposureMode.Auto) && options.MaxIrisFlag;
        public bool ExposureTimeAvailable => (settings.Mode == OnvifExposureMode.Manual) && options.ExposureTimeFlag;
        public bool GainAvailable => (settings.Mode == OnvifExposureMode.Manual) && options.GainFlag;
        public bool IrisAvailable => (settings.Mode == OnvifExposureMode.Manual) && options.IrisFlag;

        /// <summary>
        /// The camera reports these bounds in its own numeric type; they are cast to double for the
        /// slider and spin controls.
        /// </summary>
        public double MinExposureTimeMin => (double)options.MinExposureTime.Min;
        public double MinExposureTimeMax => (double)options.MinExposureTime.Max;
        public double MaxExposureTimeMin => (double)options.MaxExposureTime.Min;
        public double MaxExposureTimeMax => (double)options.MaxExposureTime.Max;
        public double MinGainMin => (double)options.MinGain.Min;
        public double MinGainMax => (double)options.MinGain.Max;
        public double MaxGainMin => (double)options.MaxGain.Min;
        public double MaxGainMax => (double)options.MaxGain.Max;
        public double MinIrisMin => (double)options.MinIris.Min;
        public double MinIrisMax => (double)options.MinIris.Max;
        public double MaxIrisMin => (double)options.MaxIris.Min;
        public double MaxIrisMax => (double)options.MaxIris.Max;
        public double ExposureTimeMin => (double)options.ExposureTime.Min;
        public double ExposureTimeMax => (double)options.ExposureTime.Max;
        public double GainMin => (double)options.Gain.Min;
        public double GainMax => (double)options.Gain.Max;
        public double IrisMin => (double)options.Iris.Min;
        public double IrisMax => (double)options.Iris.Max;

        public double MinExposureTime
        {
            get => (double)settings.MinExposureTime;
            set
            {
                // A value outside the range, or one set while the control is unavailable, is
                // dropped without notice. With a range of 10 to 100, writing 150 changes nothing,
                // and the getter still returns the old value.
                if (MinExposureTimeAvailable && (value >= MinExposureTimeMin) && (value <= MinExposureTimeMax))
                {
                    settings.MinExposureTime = value;
                    // The flag marks the field as supplied, so it is set only when a value is
                    // accepted.
                    settings.MinExposureTimeFlag = true;
                }
            }
        }
        public double MaxExposureTime
        {
            get => (double)settings.MaxExposureTime;
            set
            {
                if (MaxExposureTimeAvailable && (value >= MaxExposureTimeMin) && (value <= MaxExposureTimeMax))
                {
                    settings.MaxExposureTime = value;
                    settings.MaxExposureTimeFlag = true;
                }
            }
        }
        public double MinGain
        {
            get => (double)settings.MinGain;
            set
            {
                if (MinGainAvailable && (value >= MinGainMin) && (value <= MinGainMax))
                {
                    settings.MinGain = value;
                    settings.MinGainFlag = true;
                }
            }
        }
        public double MaxGain
        {
            get => (double)settings.MaxGain;
            set
            {
                if (MaxGainAvailable && (value >= MaxGainMin) && (value <= MaxGainMax))
                {
                    settings.MaxGain = value;
                    settings.MaxGainFlag = true;
                }
            }
        }
        public double MinIris
        {
            get => (double)settings.MinIris;
            set
            {
                if (MinIrisAvailable && (value >= MinIrisMin) && (value <= MinIrisMax))
                {
                    settings.MinIris = value;
                    settings.MinIrisFlag = true;
                }
            }
        }
        public double MaxIris
        {
            get => (double)settings.MaxIris;
            set
            {
                if (MaxIrisAvailable && (value >= MaxIrisMin) && (value <= MaxIrisMax))
                {
                    settings.MaxIris = value;
                    settings.MaxIrisFlag = true;
                }
            }
        }
        public double ExposureTime
        {
            get => (double)settings.ExposureTime;
            set
            {
                // Manual-mode fields follow the same rule: they are stored only within the
                // camera's range and then flagged as present.
                if (ExposureTimeAvailable && (value >= ExposureTimeMin) && (value <= ExposureTimeMax))
                {
                    settings.ExposureTime = value;
                    settings.ExposureTimeFlag = true;
                }
            }
        }
        public double Gain
        {
            get => (double)settings.Gain;
            set
            {
                if (GainAvailable && (value >= GainMin) && (value <= GainMax))
                {
                    settings.Gain = value;
                    settings.GainFlag = true;
                }
            }
        }
        public double Iris
        {
            get => (double)settings.Iris;
            set
            {
                if (IrisAvailable && (value >= IrisMin) && (value <= IrisMax))
                {
                    settings.Iris = value;
                    settings.IrisFlag = true;
                }
            }
        }
        #endregion

        #region Event Handlers

        /// <summary>
        /// No other action is needed, since every accepted change has already been written to the
        /// caller's object.
        /// </summary>
        public void OnOK()
        {
            Close();
        }

        #endregion

        #region PriorityItem
        /// <summary>
        /// A wrapper that the priority list binds to. ToString gives the localized label shown for
        /// each entry.
        /// </summary>
        public class PriorityItem
        {
            public OnvifExposurePriority Priority { get; set; }

            public override string ToString()
            {
                return Priority switch
                {
                    OnvifExposurePriority.LowNoise => VigilLocalization.GetString("IDS_LOW_NOISE", "Low Noise"),
                    OnvifExposurePriority.FrameRate => VigilLocalization.GetString("IDS_FRAME_RATE", "Frame Rate"),
                    _ => VigilLocalization.GetString("IDS_UNKNOWN", "Unknown"),
                };
            }
        }
        #endregion
    }
}
