/*
 * Backs the motion-detection dialog for one camera, editing clones of the motion settings and of
 * the optional vector settings so that edits stay in these copies, exposed as Settings and
 * VectorSettings. Grid commands replace the MotionMask array and announce the change, and drawing
 * the vector through VectorCoords also recomputes the direction mask with GetVectorMask.
 * DrawRegion and SetVector exclude each other, and closing the window turns VideoEnabled off.
 */
using ReactiveUI;
using System;

using Vigil.Avalonia.ViewModels;
using Vigil.Localization;

using ZentaDex.Settings.Configuration.CameraSetup;

namespace ZentaDex.Settings.UI.ViewModels
{
    public class MotionSettingsWindowViewModel : ViewModelBase
    {
        public VigilMotionSettings Settings { get; private set; }
        public VigilMotionVectorSettings? VectorSettings { get; private set; }

        #region Private Members
        private readonly ZentaDexService serverService;

        private bool videoEnabled = true;
        private bool testing;

        private bool drawRegion;
        private bool setVector;

        private readonly int camera;

        private int[] motion;

        private int videoMaxFPS;
        #endregion

        #region Constructor / Destructor
        public MotionSettingsWindowViewModel(VigilMotionSettings settings, 
            VigilMotionVectorSettings? vectorSettings, 
            int camera, 
            ZentaDexService serverService,
            int videoMaxFPS)
        {
            this.Settings = settings.Clone();
            this.VectorSettings = vectorSettings?.Clone();
            this.camera = camera;
            this.serverService = serverService;
            this.videoMaxFPS = videoMaxFPS;

            // Closing switches VideoEnabled off, so bindings see video as disabled once the dialog
            // closes.
            this.Closing += (s, e) => VideoEnabled = false;
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Turns a drawn line "x1,y1,x2,y2" into a direction mask: 2 when the line runs right and 8
        /// when it runs left, plus 1 when y2 &lt;= y1 and 4 when y2 &gt; y1. The angle from
        /// horizontal is split at π/8 and 3π/8: below that band the line counts as horizontal only,
        /// inside it gets both bits, and above it gets the vertical bit only. Short or unparsable
        /// input gives 0.
        /// </summary>
        private static int GetVectorMask(string coords)
        {
            int vectorMask = 0;
            var pts = coords.Split(',');

            if (pts.Length >= 4)
            {
                // All four values must parse; fields after the fourth are ignored.
                if (double.TryParse(pts[0], out double p1x) 
                    && double.TryParse(pts[1], out double p1y) 
                    && double.TryParse(pts[2], out double p2x) 
                    && double.TryParse(pts[3], out double p2y))
                {
                    // Only finite coordinates are used; the all-zero vector gives mask 0.
                    if (double.IsFinite(p1x) && double.IsFinite(p1y) && double.IsFinite(p2x) && double.IsFinite(p2y))
                    {
                        if (p1x != 0 || p1y != 0 || p2x != 0 || p2y != 0)
                        {
                            var horizDir = (p2x >= p1x) ? 1 : -1;   // Positive X = right, Positive Y = up
                            var vertDir = (p2y <= p1y) ? 1 : -1;
                            // A vertical line has p2x == p1x, so the division gives an infinity
                            // and Atan returns π/2, which falls in the vertical band. Example
                            // "0,0,10,-10": rightward, y falls so vertDir is 1, slope is atan(1) =
                            // π/4, inside the bounds, mask 1 + 2 = 3.
                            var slope = Math.Abs(Math.Atan((p2y - p1y) / (p2x - p1x)));

                            const double eighthPi = 0.39269908169872414;
                            const double threeEighthsPi = 1.1780972450961724;

                            if (horizDir > 0)
                            {
                                if (slope < eighthPi)
                                    vectorMask += 2;
                                else if (slope >= eighthPi && slope < threeEighthsPi)
                                    vectorMask += (vertDir > 0 ? 1 : 4) + 2;
                                else
                                    vectorMask += (vertDir > 0 ? 1 : 4);

                                // Right + Down = 6
                                // Right = 2
                                // Right + Up = 3
                            }
                            else
                            {
                                if (slope < eighthPi)
                                    vectorMask += 8;
                                else if (slope >= eighthPi && slope < threeEighthsPi)
                                    vectorMask += (vertDir > 0 ? 1 : 4) + 8;
                                else
                                    vectorMask += (vertDir > 0 ? 1 : 4);

                                // Left + Down = 12
                                // Left = 8
                                // Left + Up = 9
                            }
                        }
                    }
                }
            }
            return vectorMask;
        }
        #endregion

        #region Public properties

        public ZentaDexService ServerService
        {
            get { return serverService; }
        }

        public int Camera
        {
            get { return camera; }
        }

        public bool VideoEnabled
        {
            get { return videoEnabled; }
            set { this.RaiseAndSetIfChanged(ref videoEnabled, value); }
        }

        public int VideoMaxFPS
        {
            get { return videoMaxFPS; }
        }

        public bool[] MotionMask
        {
            get
            {
                return Settings.MotionMask;
            }
            set
            {
                // A null assignment is ignored, so the commands below always find a mask array to
                // work on.
                if (value != null)
                {
                    Settings.MotionMask = value;
                    RefreshUI(nameof(MotionMask));
                }
            }
        }

        public int[] Motion
        {
            get { return motion; }
            set { this.RaiseAndSetIfChanged(ref motion, value); }
        }

        public bool ShowVector
        {
            get { return VectorSettings != null; }
        }

        public int TriggerBlocks
        {
            get { return Settings.MotionTriggerBlocks; }
            set { Settings.MotionTriggerBlocks = value; }
        }

        public int Sensitivity
        {
            get { return Settings.MotionSensitivity; }
            set 
            { 
                Settings.MotionSensitivity = value;
                RefreshUI(nameof(Sensitivity));
            }
        }

        public int VectorTimeout
        {
            // Reads 0, and writes are ignored, when the camera has no vector settings.
            get { return VectorSettings?.VectorTimeout ?? 0; }
            set 
            {
                if (VectorSettings != null)
                {
                    VectorSettings.VectorTimeout = value;
                }
            }
        }

        public string? VectorCoords
        {
            get { return VectorSettings?.VectorUICoords; }
            set 
            {
                if(VectorSettings != null && value != null)
                {
                    VectorSettings.VectorUICoords = value;
                    // The mask is recomputed from each new coordinate string so it matches the
                    // drawn line; a null value, or no vector settings, changes nothing.
                    VectorSettings.Vector = GetVectorMask(value);
                }
            }
        }

        public bool Testing
        {
            get { return testing; }
            set { this.RaiseAndSetIfChanged(ref testing, value); }
        }

        public bool DrawRegion
        {
            get { return drawRegion; }
            set
            {
                // Turning one drawing mode on sets the other to false, and that setter does not
                // call back because its new value is false.
                this.RaiseAndSetIfChanged(ref drawRegion, value);
                if (value)
                    SetVector = false;
            }
        }

        public bool SetVector
        {
            get { return setVector; }
            set 
            { 
                this.RaiseAndSetIfChanged(ref setVector, value);
                if (value)
                    DrawRegion = false;
            }
        }
        #endregion

        #region Commands
        public void OnInvert()
        {
            // Each grid command builds a new array of the same length and assigns it, rather than
            // editing the old one in place.
            bool[] newMask = new bool[Settings.MotionMask.Length];
            for (int i = 0; i < Settings.MotionMask.Length; ++i)
                newMask[i] = !Settings.MotionMask[i];
            Settings.MotionMask = newMask;
            RefreshUI(nameof(MotionMask));

        }

        public void OnClear()
        {
            // A freshly created bool array is all false.
            Settings.MotionMask = new bool[Settings.MotionMask.Length];
            RefreshUI(nameof(MotionMask));
        }

        public void OnSetAll()
        {
            bool[] newMask = new bool[Settings.MotionMask.Length];
            for (int i = 0; i < Settings.MotionMask.Length; ++i)
                newMask[i] = true;
            Settings.MotionMask = newMask;
            RefreshUI(nameof(MotionMask));
        }

        public void OnClearVector()
        {
            if (VectorSettings != null)
            {
                VectorSettings.Vector = 0;
                // These coordinates describe the all-zero line, which GetVectorMask also maps to
                // 0, so the coordinates and the mask stay consistent.
                VectorSettings.VectorUICoords = "0,0,0,0";
                RefreshUI(nameof(VectorCoords));
            }
        }

        public void OnReset()
        {
            // Reset marks every cell, then takes the trigger blocks and sensitivity from a new
            // VigilMotionSettings' defaults; the vector settings are left as they are.
            OnSetAll();

            Settings.MotionTriggerBlocks = new VigilMotionSettings().MotionTriggerBlocks;
            Settings.MotionSensitivity = new VigilMotionSettings().MotionSensitivity;
            RefreshUI(nameof(TriggerBlocks));
            RefreshUI(nameof(Sensitivity));
        }

        public void OnOK()
        {
            // OK is set before closing; OnCancel closes without setting it.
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
