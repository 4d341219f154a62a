/*
 * Backs a dialog that edits the red and blue gains of an ONVIF white-balance setting directly on
 * the object passed in. Availability comes only from the camera's option flags, with no check of
 * mode. Each setter stores a value and flags it as present only when the gain is supported and the
 * value lies inside the camera's range, and IsEmpty is true when neither gain is supported.
 */
using ZentaDex.Settings.Support.Onvif;
using Vigil.Avalonia.ViewModels;
using Vigil.Localization;
using ZentaDex.Settings.UI.Utils;

namespace ZentaDex.Settings.UI.ViewModels
{
    public class OnvifWhiteBalanceSettingsWindowViewModel : ViewModelBase
    {
        private readonly OnvifWhiteBalance settings;
        private readonly OnvifWhiteBalanceOptions options;

        #region Constructor
        public OnvifWhiteBalanceSettingsWindowViewModel(OnvifWhiteBalance settings, OnvifWhiteBalanceOptions options)
        {
            this.settings = settings;
            this.options = options;
        }

        public bool IsEmpty()
        {
            return !RGainAvailable && !BGainAvailable;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Availability and the R range come from the option's Yr fields, while the value is read
        /// from and written to the settings' Cr fields.
        /// </summary>
        public bool RGainAvailable => options.YrGainFlag;
        public bool BGainAvailable => options.YbGainFlag;

        public double RGainMin => (double)options.YrGain.Min;
        public double RGainMax => (double)options.YrGain.Max;
        public double BGainMin => (double)options.YbGain.Min;
        public double BGainMax => (double)options.YbGain.Max;

        public double RGain
        {
            get => (double)settings.CrGain;
            set
            {
                // A value outside the range, or one for an unsupported gain, is ignored and the
                // old value stays.
                if (RGainAvailable && (value >= RGainMin) && (value <= RGainMax))
                {
                    settings.CrGain = value;
                    // The flag marks the gain as supplied, so it is set only when a value is
                    // accepted.
                    settings.CrGainFlag = true;
                }
            }
        }

        public double BGain
        {
            get => (double)settings.CbGain;
            set
            {
                if (BGainAvailable && (value >= BGainMin) && (value <= BGainMax))
                {
                    settings.CbGain = value;
                    settings.CbGainFlag = true;
                }
            }
        }
        #endregion

        #region Event Handlers

        /// <summary>
        /// Changes were applied as they were made, so closing is all that remains.
        /// </summary>
        public void OnOK()
        {
            Close();
        }

        #endregion
    }
}
