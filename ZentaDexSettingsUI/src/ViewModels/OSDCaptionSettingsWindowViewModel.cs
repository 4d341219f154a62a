/*
 * Edits the on-screen caption options of a camera view on a private copy of the settings object
 * passed in. Each bindable property reads and writes one field of that copy, and only the two
 * visibility toggles raise a refresh of their own name. OnDefault swaps the copy for a new default
 * object. OnOK marks the dialog as accepted before closing, while OnCancel closes without setting
 * OK, so a caller can tell which button ended it.
 */
using ZentaDex.Settings.Configuration.ServerSettings;
using Vigil.Avalonia.ViewModels;
using Vigil.Localization;
using ZentaDex.Settings.UI.Utils;

namespace ZentaDex.Settings.UI.ViewModels
{
    public class OSDCaptionSettingsWindowViewModel : ViewModelBase
    {
        #region Properties

        /// <summary>
        /// Settings is replaced, not edited, by OnDefault, so code holding the old reference does
        /// not see the reset.
        /// </summary>
        public VigilCaptionSettings Settings { get; private set; }

        #endregion

        #region Constructor

        public OSDCaptionSettingsWindowViewModel(VigilCaptionSettings settings)
        {
            // Edits go to the object returned by Clone, so this class never writes to the caller's
            // instance; a cancelled dialog leaves it as it was.
            Settings = settings.Clone();
        }

        #endregion

        #region Properties

        /// <summary>
        /// FontSize is treated as two states: 1 reads as small, and any other value reads as not
        /// small. A stored 3, for example, shows as false, and writing false then stores 2.
        /// </summary>
        public bool SmallFont
        { 
            get => Settings.FontSize == 1;
            set => Settings.FontSize = value ? 1 : 2;
        }

        public bool Transparent
        {
            get => Settings.Transparent;
            set => Settings.Transparent = value;
        }

        public bool InvertColor
        {
            get => Settings.InvertColor;
            set => Settings.InvertColor = value;
        }

        public bool ShowCameraName
        {
            get => Settings.ShowCameraName;
            set
            {
                Settings.ShowCameraName = value;
                // This setter, unlike its neighbours, refreshes its own name, so controls that
                // depend on it can update.
                RefreshUI(nameof(ShowCameraName));
            }
        }

        public int CameraNameOffsetX
        {
            get => Settings.CameraNameOffsetX;
            set => Settings.CameraNameOffsetX = value;
        }

        public int CameraNameOffsetY
        {
            get => Settings.CameraNameOffsetY;
            set => Settings.CameraNameOffsetY = value;
        }

        public bool ShowTimestamp
        {
            get => Settings.ShowTimestamp;
            set
            {
                Settings.ShowTimestamp = value;
                RefreshUI(nameof(ShowTimestamp));
            }
        }

        public int TimestampOffsetX
        {
            get => Settings.TimestampOffsetX;
            set => Settings.TimestampOffsetX = value;
        }

        public int TimestampOffsetY
        {
            get => Settings.TimestampOffsetY;
            set => Settings.TimestampOffsetY = value;
        }

        #endregion

        #region Event Handlers

        public void OnDefault()
        {
            // All properties read through Settings, so after the swap each one reports the default
            // value.
            Settings = new VigilCaptionSettings();
            // RefreshUI is called without a name because every bound property changed at once.
            RefreshUI();
        }

        public void OnOK()
        {
            OK = true;
            Close();
        }

        public void OnCancel()
        {
            Close();
        }

        #endregion
    }
}
