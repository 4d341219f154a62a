/*
 * Backs a dialog that edits a camera's ONVIF focus settings directly on the object passed in,
 * bounded by the camera's focus options. The auto-focus mode decides the controls: Manual exposes
 * only the default speed, and AUTO exposes only the near and far limits. Each setter stores a
 * value and flags it as present only when its control is available and the value lies in the
 * camera's range. IsEmpty lets a caller tell that no control applies.
 */
using ZentaDex.Settings.Support.Onvif;
using ZentaDex.Settings.UI.Utils;
using Vigil.Localization;
using Vigil.Avalonia.ViewModels;

namespace ZentaDex.Settings.UI.ViewModels
{
    public class OnvifFocusSettingsWindowViewModel : ViewModelBase
    {
        /// <summary>
        /// Not copied, so each accepted change lands on the caller's object immediately.
        /// </summary>
        private readonly OnvifFocus settings;
        private readonly OnvifFocusOptions options;

        #region Constructor

        public OnvifFocusSettingsWindowViewModel(OnvifFocus settings, OnvifFocusOptions options)
        {
            this.settings = settings;
            this.options = options;
        }

        public bool IsEmpty()
        {
            // Is true when the options lack every flag that applies to the current mode. In AUTO
            // mode with no near or far limit support, for example, this returns true whatever the
            // speed flag says.
            return !DefaultSpeedAvailable &&
                   !NearLimitAvailable &&
                   !FarLimitAvailable;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Any mode other than AUTO gets the manual title.
        /// </summary>
        public string Title => (settings.AutoFocusMode == OnvifAutoFocusMode.AUTO) ? VigilLocalization.GetString("IDS_AUTO_FOCUS_SETTINGS", "Auto Focus Settings") : VigilLocalization.GetString("IDS_MANUAL_FOCUS_SETTINGS", "Manual Focus Settings");

        public bool DefaultSpeedAvailable => options.DefaultSpeedFlag && (settings.AutoFocusMode == OnvifAutoFocusMode.MANUAL);
        public bool NearLimitAvailable => options.NearLimitFlag && (settings.AutoFocusMode == OnvifAutoFocusMode.AUTO);
        public bool FarLimitAvailable => options.FarLimitFlag && (settings.AutoFocusMode == OnvifAutoFocusMode.AUTO);
        public double DefaultSpeedMin => (double)options.DefaultSpeed.Min;
        public double DefaultSpeedMax => (double)options.DefaultSpeed.Max;
        public double NearLimitMin => (double)options.NearLimit.Min;
        public double NearLimitMax => (double)options.NearLimit.Max;
        public double FarLimitMin => (double)options.FarLimit.Min;
        public double FarLimitMax => (double)options.FarLimit.Max;
        public double DefaultSpeed
        {
            get => (double)settings.DefaultSpeed;
            set
            {
                // Out-of-range or unavailable input is silently dropped, leaving the getter on the
                // old value.
                if (DefaultSpeedAvailable && (value >= DefaultSpeedMin) && (value <= DefaultSpeedMax))
                {
                    settings.DefaultSpeed = value;
                    // Marks the speed as supplied so it is treated as present.
                    settings.DefaultSpeedFlag = true;
                }
            }
        }
        public double NearLimit
        {
            get => (double)settings.NearLimit;
            set
            {
                if (NearLimitAvailable && (value >= NearLimitMin) && (value <= NearLimitMax))
                {
                    settings.NearLimit = value;
                    settings.NearLimitFlag = true;
                }
            }
        }
        public double FarLimit
        {
            get => (double)settings.FarLimit;
            set
            {
                if (FarLimitAvailable && (value >= FarLimitMin) && (value <= FarLimitMax))
                {
                    settings.FarLimit = value;
                    settings.FarLimitFlag = true;
                }
            }
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Only closes, because edits were written as they were made.
        /// </summary>
        public void OnOK()
        {
            Close();
        }

        #endregion
    }
}
