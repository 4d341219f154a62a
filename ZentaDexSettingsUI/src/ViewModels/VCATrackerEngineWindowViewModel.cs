/*
 * Backs a dialog that picks a tracking engine and an engine mode for a VCA engine configuration.
 * The constructor reads the current choice from the config into private flags, and each of the
 * four tracker setters keeps at most one tracker flag true by clearing the other three when it is
 * set to true. TrackingEngine and EngineMode turn the flags back into config strings. OnOK runs
 * Validate, which asks for confirmation when the chosen engine differs from the config's, and it
 * sets OK and closes only when the answer is OK or the engine is unchanged.
 */
using System.Text;
using System.Threading.Tasks;
using ReactiveUI;
using ZentaDex.Settings.Support;
using Vigil.Avalonia.ViewModels;
using Vigil.Localization;
using Vigil.Avalonia;

namespace ZentaDex.Settings.UI.ViewModels
{
    public class VCATrackerEngineWindowViewModel : ViewModelBase
    {
        /// <summary>
        /// Source of the starting values and of the engine that Validate compares against; this
        /// class only reads it and never assigns to it.
        /// </summary>
        private readonly VCAEngineConfig config;

        private bool dlObjectTracker = false;
        private bool intrusionDetection = false;
        private bool counting = false;
        private bool dlPeopleTracker = false;
        private bool dlFisheyeTracker = false;
        private bool dlFaceRecognition = false;

        public string TrackingEngine
        {
            get
            {
                // Flags are checked in a fixed order, so the first true one wins. When all four
                // are false, as when config.tracking_engine names none of them, the result falls
                // through to "dl_people_tracker".
                if (DLObjectTracker)
                    return "dl_object_tracker";
                else if (DLFisheyeTracker)
                    return "dl_fisheye_tracker";
                else if (DLFaceRecognition)
                    return "dl_face_recognition";
                else
                    return "dl_people_tracker";
            }
        }

        public string EngineMode
        {
            get
            {
                // Counting is not read here: any state with IntrusionDetection false yields
                // "counting".
                if (IntrusionDetection)
                    return "intrusion_detection";
                else
                    return "counting";
            }
        }

        public VCATrackerEngineWindowViewModel(VCAEngineConfig config, bool faceSupported)
        {
            this.config = config;
            FaceSupported = faceSupported;

            dlObjectTracker = config.tracking_engine == "dl_object_tracker";
            // Both mode flags come from the same engine_mode.dl_object_tracker string, so at most
            // one starts true. If that string matches neither, both start false and EngineMode
            // reports "counting".
            intrusionDetection = config.engine_mode.dl_object_tracker == "intrusion_detection";
            counting = config.engine_mode.dl_object_tracker == "counting";
            dlPeopleTracker = config.tracking_engine == "dl_people_tracker";
            NeedHead = config.advanced.dl_people_tracker.need_head;
            dlFisheyeTracker = config.tracking_engine == "dl_fisheye_tracker";
            dlFaceRecognition = config.tracking_engine == "dl_face_recognition";
        }

        private async Task<bool> Validate()
        {
            // Only the tracker choice can trigger the prompt; a changed EngineMode alone passes
            // without asking.
            var ok = TrackingEngine == config.tracking_engine;

            // Any result other than OK leaves ok false, so OnOK neither sets OK nor closes.
            if (!ok)
                ok = await Prompt(VigilLocalization.GetString("IDS_CHANGE_TRACKER_ENGINE_PROMPT", "Changing the tracker will reset all VCA settings. Continue?"), null,
                    VigilMessageBox.Icon.Question, VigilMessageBox.Buttons.OC) == VigilMessageBox.Result.OK;

            return ok;
        }

        public bool DLObjectTracker
        {
            get
            {
                return dlObjectTracker;
            }
            set
            {
                // Clearing the others runs their setters with false, which skips their own
                // clearing block, so the cascade stops after one level.
                this.RaiseAndSetIfChanged(ref dlObjectTracker, value);
                if (value)
                {
                    DLPeopleTracker = false;
                    DLFisheyeTracker = false;
                    DLFaceRecognition = false;
                }
            }
        }

        public bool IntrusionDetection
        {
            get
            { 
                return intrusionDetection; 
            }
            set
            {
                this.RaiseAndSetIfChanged(ref intrusionDetection, value);
            }
        }

        public bool Counting
        {
            get
            { 
                return counting;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref counting, value);
            }
        }

        public bool DLPeopleTracker
        {
            get
            {
                return dlPeopleTracker;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref dlPeopleTracker, value);
                if (value)
                {
                    DLObjectTracker = false;
                    DLFisheyeTracker = false;
                    DLFaceRecognition = false;
                }
            }
        }

        public bool FaceSupported { get; }

        /// <summary>The engines can be chosen only on a device that supports both DL trackers.</summary>
        public bool Activation => config.support_engine.dl_object_tracker == 1 && config.support_engine.dl_people_tracker == 1;

        public bool NeedHead { get; set; }

        public bool DLFisheyeTracker
        {
            get
            {
                return dlFisheyeTracker;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref dlFisheyeTracker, value);
                if (value)
                {
                    DLObjectTracker = false;
                    DLPeopleTracker = false;
                    DLFaceRecognition = false;
                }
            }
        }

        public bool DLFaceRecognition
        {
            get
            {
                return dlFaceRecognition;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref dlFaceRecognition, value);
                if (value)
                {
                    DLObjectTracker = false;
                    DLPeopleTracker = false;
                    DLFisheyeTracker = false;
                }
            }
        }

        /// <summary>
        /// Returns void, so callers cannot wait for the prompt. When Validate returns false the
        /// method ends without closing, and the user can pick again.
        /// </summary>
        public async void OnOK()
        {
            if (await Validate())
            {
                OK = true;
                Close();
            }
        }

        public void OnCancel()
        {
            Close();
        }
    }
}
