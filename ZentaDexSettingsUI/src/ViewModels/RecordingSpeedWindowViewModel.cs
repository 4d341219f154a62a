/*
 * Edits recording speeds held in Settings, the result of cloning the passed-in speeds, where each
 * speed is stored as a string: a whole number of frames per second or, for slower rates, a
 * fraction of a frame per second. RecordSpeedItem.Data encodes the same choice as positive frames
 * per second or negative seconds per frame. GetRecordSpeedString turns an item into that string,
 * both when writing a selection and when finding the item that matches a stored value.
 * FillRecordSpeedItems builds the maximum list once and rebuilds the constant, motion and alarm
 * list whenever the maximum changes, reselecting items from Settings. With ApplyToAll on, choosing
 * any of the three speeds copies it to the other two.
 */
using System.Collections.ObjectModel;
using Vigil.Avalonia.ViewModels;
using Vigil.Avalonia;
using ReactiveUI;
using System.Reactive.Linq;
using System.Linq;
using ZentaDex.Settings.Support;
using ZentaDex.Settings.Configuration;
using ZentaDex.Settings.Configuration.CameraSetup;
using ZentaDex.Net;
using Vigil.Localization;

namespace ZentaDex.Settings.UI.ViewModels
{
    public class RecordingSpeedWindowViewModel : ViewModelBase
    {
        public VigilRecordSpeeds Settings { get; private set; }
        readonly ObservableCollection<RecordSpeedItem> recordSpeedItems = new();
        readonly ObservableCollection<RecordSpeedItem> recordSpeedMaxItems = new();
        RecordSpeedItem? selectedMaxItem;
        RecordSpeedItem? selectedConstantItem;
        RecordSpeedItem? selectedMotionItem;
        RecordSpeedItem? selectedAlarmItem;
        /// <summary>
        /// These flags pick the label of the first speed item and hide the maximum speed choice.
        /// </summary>
        readonly bool isIpCam, isV250OrV500;
        bool applyToAll;

        public RecordingSpeedWindowViewModel(VigilRecordSpeeds settings, bool isIpCam, bool isV250OrV500)
        {
            Settings = settings.Clone();
            this.isIpCam = isIpCam;
            this.isV250OrV500 = isV250OrV500;
            FillRecordSpeedItems();
        }

        void FillRecordSpeedItems()
        {
            // The maximum list is filled only on the first call, so later calls from
            // SelectedMaxItem keep its items and the current selection stays one of them.
            if (recordSpeedMaxItems.Count == 0)
            {                
                // Data equals the frame rate, so the stored strings run from "30" down to "1".
                for (int n = 30; n >= 1; n--)   // MAXIMUM RECORDING SPEED
                {                    
                    recordSpeedMaxItems.Add(new RecordSpeedItem
                    {
                        Name = $"{n} FPS",
                        Data = n                        
                    });
                }
                // There is no fallback here: a stored Max matching none of "30" to "1" leaves the
                // selection null.
                selectedMaxItem = recordSpeedMaxItems.FirstOrDefault(i => GetRecordSpeedString(i) == Settings.Max);
            }
            recordSpeedItems.Clear();
            string firstItemName;
            // The IP camera label wins when both flags are set.
            if (isIpCam)
                firstItemName = VigilLocalization.GetString("IDS_SET_BY_CAMERA", "Set by Camera");
            else if (isV250OrV500)
                firstItemName = VigilLocalization.GetString("IDS_SET_BY_ANALOG_SETTINGS_UTILITY", "Set by Analog Settings Utility");
            else
                firstItemName = VigilLocalization.GetString("IDS_CAPTURE_BOARD_SPEED", "Capture Board Speed");

            // Whatever its label, the first item writes "30", the same string a null selection
            // gives.
            recordSpeedItems.Add(new RecordSpeedItem
            {
                Name = firstItemName,
                Data = 30
            });
            recordSpeedItems.Add(new RecordSpeedItem
            {
                Name = "1 FPS",
                Data = 1
            });
            int n1;
            n1 = 2;
            // n1 doubles each pass and 16 is replaced by 15, giving 2, 4, 8, 15, 30 and 60 seconds
            // per frame, stored as Data -2 down to -60.
            for (int n = 1; n <= 6; n++)    // SECONDS PER FRAME
            {
                recordSpeedItems.Add(new RecordSpeedItem
                {
                    Name = $"{VigilLocalization.GetString("IDS_PER", "Per")} {n1} {VigilLocalization.GetString("IDS_SECONDS", "Seconds")}",
                    Data = -n1
                });
                n1 *= 2;
                if (n1 == 16) n1 = 15;
            }
            n1 = 2;
            // The same multiples in minutes give Data -120, -240, -480, -900, -1800 and -3600.
            for (int n = 1; n <= 6; n++)    // MINUTES PER FRAMES
            {
                
                recordSpeedItems.Add(new RecordSpeedItem
                {
                    Name = $"{VigilLocalization.GetString("IDS_PER", "Per")} {n1} {VigilLocalization.GetString("IDS_CAP_MINUTES", "Minutes")}",
                    Data = -n1 * 60
                });
                n1 *= 2;
                if (n1 == 16) n1 = 15;
            }
            n1 = 2;
            // Two passes give 2 and 4 hours, Data -7200 and -14400.
            for (int n = 1; n <= 2; n++)    // HOURS PER FRAMES
            {
                recordSpeedItems.Add(new RecordSpeedItem
                {
                    Name = $"{VigilLocalization.GetString("IDS_PER", "Per")} {n1} {VigilLocalization.GetString("IDS_HOURS", "Hours")}",
                    Data = -n1 * 3600
                });
                n1 *= 2;
            }

            // Stored strings must match exactly, and a value with no item falls back to the first
            // item. With ApplyToAll on, the constant assignment runs first and copies itself to
            // motion and alarm, so the two later lookups find that same item.
            SelectedConstantItem = recordSpeedItems.FirstOrDefault(i => GetRecordSpeedString(i) == Settings.Constant) ?? recordSpeedItems[0];
            SelectedMotionItem = recordSpeedItems.FirstOrDefault(i => GetRecordSpeedString(i) == Settings.Motion) ?? recordSpeedItems[0];
            SelectedAlarmItem = recordSpeedItems.FirstOrDefault(i => GetRecordSpeedString(i) == Settings.Alarm) ?? recordSpeedItems[0];
        }

        static string GetRecordSpeedString(RecordSpeedItem? item)
        {
            if (item == null) return "30";
            if (item.Data > 0) return item.Data.ToString();
            // Negative Data is seconds per frame, inverted into frames per second: -2 gives "0.5"
            // and -240 gives about 0.00417. The invariant culture keeps a period as the decimal
            // mark, so these strings compare equal to stored values in every locale.
            return (-1.0 / (double)item.Data).ToString(System.Globalization.NumberFormatInfo.InvariantInfo);
        }
        public bool MaxAvailable => !isIpCam && !isV250OrV500;
        public ObservableCollection<RecordSpeedItem> RecordSpeedMaxItems => recordSpeedMaxItems;
        public ObservableCollection<RecordSpeedItem> RecordSpeedItems => recordSpeedItems;
        public RecordSpeedItem? SelectedMaxItem
        {
            get => selectedMaxItem;
            set {
                selectedMaxItem = value;
                Settings.Max = GetRecordSpeedString(value);
                // Rebuilding replaces every speed item with a new object and reselects constant,
                // motion and alarm from Settings.
                FillRecordSpeedItems();
            }
        }
        public RecordSpeedItem? SelectedConstantItem
        {
            get => selectedConstantItem;
            set
            {
                selectedConstantItem = value;
                RefreshUI(nameof(SelectedConstantItem));
                // A null selection leaves the stored speed unchanged.
                if (value != null)
                {
                    Settings.Constant = GetRecordSpeedString(value);
                    if (applyToAll)
                    {
                        Settings.Motion = Settings.Alarm = Settings.Constant;
                        // The other two fields are assigned directly, so the copy does not
                        // re-enter the other setters' mirroring; the following refresh covers
                        // those fields because they changed without notifications.
                        selectedAlarmItem = selectedMotionItem = selectedConstantItem;
                        RefreshUI();
                    }
                }
            }
        }
        public RecordSpeedItem? SelectedMotionItem
        {
            get => selectedMotionItem;
            set
            {
                selectedMotionItem = value;
                RefreshUI(nameof(SelectedMotionItem));
                if (value != null)
                {
                    Settings.Motion = GetRecordSpeedString(value);
                    if (applyToAll)
                    {
                        Settings.Constant = Settings.Alarm = Settings.Motion;
                        selectedAlarmItem = selectedConstantItem = selectedMotionItem;
                        RefreshUI();
                    }
                }
            }
        }
        public RecordSpeedItem? SelectedAlarmItem
        {
            get => selectedAlarmItem;
            set
            {
                selectedAlarmItem = value;
                RefreshUI(nameof(SelectedAlarmItem));
                if (value != null)
                {
                    Settings.Alarm = GetRecordSpeedString(value);
                    if (applyToAll)
                    {
                        Settings.Constant = Settings.Motion = Settings.Alarm;
                        selectedConstantItem = selectedMotionItem = selectedAlarmItem;
                        RefreshUI();
                    }
                }
            }
        }

        public bool ApplyToAll
        {
            get => applyToAll;
            // Turning this on copies nothing by itself; the speeds are aligned only at the next
            // selection change.
            set => this.RaiseAndSetIfChanged(ref applyToAll, value);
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

        public class RecordSpeedItem
        {            
            /// <summary>
            /// Positive for frames per second, negative for seconds per frame.
            /// </summary>
            public int Data { get; set; }
            public string Name { get; set; } = "";            
        }
    }
}
