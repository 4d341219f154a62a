/*
 * Lets the user edit a clone of one channel's network-camera settings as a list of rows, each
 * holding an ordered list of cameras with a row height and per-camera column widths. The
 * constructor clones the settings, then builds the row list, the current row's camera items and
 * the pool of cameras that can still be added. Every edit changes the clone first; the camera list
 * and the available pool are then rebuilt from it. Camera numbers stored in a row are 1-based,
 * while indexes into the full camera list and each camera's Channel are 0-based.
 */
using ReactiveUI;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Vigil.Avalonia;
using Vigil.Avalonia.ViewModels;
using ZentaDex.Settings.Configuration.CameraSetup;

namespace ZentaDex.Settings.UI.ViewModels
{
    class MultipleCamerasSetupWindowViewModel : ViewModelBase
    {
        private readonly int channel;
        private readonly NetworkCameraSettings settings;
        private readonly VigilCameraSetupRoot allCameraSettings;

        public NetworkCameraSettings Settings { get { return settings; } }

        private int selectedRowIndex = 0;

        /// <summary>
        /// Falls back to a new row that is not in the list when the index is out of range, so
        /// writes through it, such as setting RowHeight, are not kept.
        /// </summary>
        private VigilMultipleCameraRow CurrentRowSettings
        {
            get
            {
                if (selectedRowIndex >= 0 && selectedRowIndex < settings.MultipleCameraSettings.Count)
                {
                    return settings.MultipleCameraSettings[selectedRowIndex];
                }

                return new VigilMultipleCameraRow();
            }
        }

        /// <summary>
        /// One entry in the camera list of the selected row. Index is its position in that row's
        /// Channels and is how the other methods find the channel again.
        /// </summary>
        public class CameraItem
        {
            public VigilMultipleCameraChannel Settings { get; set; } = new VigilMultipleCameraChannel();
            public string CameraName { get; set; } = "";
            public int Index { get; set; }

            public event EventHandler? Reset;

            public void OnReset()
            {
                Reset?.Invoke(this, EventArgs.Empty);
            }
        }

        public MultipleCamerasSetupWindowViewModel(int channel, NetworkCameraSettings settings, VigilCameraSetupRoot allCameraSettings)
        {
            this.channel = channel;
            // Edits go to a copy, so closing without OK leaves the caller's object as it was.
            this.settings = settings.Clone();
            this.allCameraSettings = allCameraSettings;

            LoadRows();
            LoadRowCameras();
            RefreshAvailableCams();
        }

        /// <summary>
        /// Ensures there is always at least one row, then fills RowItems with 1-based row numbers
        /// (3 rows give 1, 2, 3). It sets the backing field to row 0 without raising a change.
        /// </summary>
        private void LoadRows()
        {
            if (settings.MultipleCameraSettings.Count == 0)
            {
                settings.MultipleCameraSettings.Add(new VigilMultipleCameraRow());
            }

            rowItems.Clear();
            for (int i = 1; i <= settings.MultipleCameraSettings.Count; rowItems.Add(i), i++) ;
            selectedRowIndex = 0;
        }

        /// <summary>
        /// Rebuilds the items from the current row's channels. A Camera value of 3 reads its name
        /// from CameraSettings[2], giving "3 - " followed by that name. A selectedIndex outside the
        /// new list, including the default -1, leaves SelectedCameraItem unchanged.
        /// </summary>
        private void LoadRowCameras(int selectedIndex = -1)
        {
            cameraItems.Clear();

            int index = 0;
            foreach (var i in CurrentRowSettings.Channels)
            {
                CameraItem item = new CameraItem {
                    Settings = i,
                    CameraName = $"{i.Camera} - {allCameraSettings.CameraSettings[i.Camera-1].Name}",
                    Index = index++
                };
                item.Reset += Item_Reset;
                cameraItems.Add(item);
            }

            if (selectedIndex >= 0 && selectedIndex < cameraItems.Count)
            {
                SelectedCameraItem = cameraItems[selectedIndex];
            }
        }

        /// <summary>
        /// A camera can be added only if it is recording, is not this window's own channel, and is
        /// not already used in any row. For example, with channel 0 and a row holding camera 2,
        /// channels 0 and 1 are left out.
        /// </summary>
        private void RefreshAvailableCams()
        {
            List<int> activeCams = new List<int> { channel };

            foreach (var row in settings.MultipleCameraSettings)
            {
                foreach (var cam in row.Channels)
                {
                    // Converts the stored 1-based number to the 0-based Channel used in the
                    // comparison below.
                    activeCams.Add(cam.Camera - 1);
                }
            }

            availableCams.Clear();
            foreach (var cam in allCameraSettings.CameraSettings)
            {
                if (cam.IsRecording)
                {
                    if (!activeCams.Contains(cam.Channel))
                    {
                        availableCams.Add(cam);
                    }
                }
            }

            RefreshUI(nameof(CanAddCamera));
        }

        /// <summary>
        /// Restores the column width to the default of a new channel, then rebuilds the list with
        /// the same index so the reset item stays selected.
        /// </summary>
        private void Item_Reset(object? sender, EventArgs e)
        {
            var item = sender as CameraItem;
            if (item != null)
            {
                CurrentRowSettings.Channels[item.Index].ColumnWidth = new VigilMultipleCameraChannel().ColumnWidth;
                LoadRowCameras(item.Index);
            }
        }

        private readonly ObservableCollection<int> rowItems = new ObservableCollection<int>();

        /// <summary>
        /// Stops at the first row with no cameras, shows the warning with its 1-based number, and
        /// selects that row so the user sees it.
        /// </summary>
        private async Task<bool> ValidateSettings()
        {
            for (int i = 0; i < settings.MultipleCameraSettings.Count; i++)
            {
                if (settings.MultipleCameraSettings[i].Channels.Count == 0)
                {
                    string text = Vigil.Localization.VigilLocalization.GetString("IDS_MULTICAM_ROW_X_EMPTY", "Row [XXX] is empty. Please add cameras to this row or remove it.", false, false, false, false).Replace("[XXX]", (i + 1).ToString());
                    await Prompt(text, null, VigilMessageBox.Icon.Warning, VigilMessageBox.Buttons.OK);
                    SelectedRowIndex = i;
                    return false;
                }
            }

            return true;
        }

        public ObservableCollection<int> RowItems { get { return rowItems; } }

        public int SelectedRowIndex
        {
            get { return selectedRowIndex; }
            set
            {
                this.RaiseAndSetIfChanged(ref selectedRowIndex, value);
                // A negative index from the view skips reloading, so the camera list keeps showing
                // the last valid row.
                if (value >=0)
                {
                    RefreshUI(nameof(RowHeight));

                    LoadRowCameras();
                }
            }
        }

        private readonly ObservableCollection<CameraItem> cameraItems = new ObservableCollection<CameraItem>();
        private CameraItem? selectedCameraItem;

        public ObservableCollection<CameraItem> CameraItems { get { return cameraItems; } }

        public CameraItem? SelectedCameraItem
        {
            get { return selectedCameraItem; }
            set
            {
                // The three command flags depend on the selection, so they are raised again after
                // every change.
                this.RaiseAndSetIfChanged(ref selectedCameraItem, value);
                RefreshUI(nameof(CanDeleteCamera));
                RefreshUI(nameof(CanMoveCameraUp));
                RefreshUI(nameof(CanMoveCameraDown));
            }
        }

        public bool CanDeleteRow { get {  return settings.MultipleCameraSettings.Count > 1; } }

        public int RowHeight
        {
            get { return CurrentRowSettings.RowHeight; }
            set { CurrentRowSettings.RowHeight = value; }
        }

        private readonly List<VigilCameraSettings> availableCams = new List<VigilCameraSettings>();
        
        public bool CanAddCamera { get { return availableCams.Count > 0; } }

        public bool CanDeleteCamera { get { return selectedCameraItem != null;  } }

        public bool CanMoveCameraUp { get { return selectedCameraItem != null && selectedCameraItem.Index > 0; } }
        /// <summary>
        /// Compares against the current row's channel count, so the last camera cannot move down.
        /// </summary>
        public bool CanMoveCameraDown { get { return selectedCameraItem != null && selectedCameraItem.Index < (CurrentRowSettings.Channels.Count - 1); } }

        public void OnAddRow()
        {
            settings.MultipleCameraSettings.Add(new VigilMultipleCameraRow());

            // LoadRows resets the selection to row 0, so the new last row is selected afterwards.
            LoadRows();

            RefreshUI(nameof(CanDeleteRow));

            SelectedRowIndex = settings.MultipleCameraSettings.Count - 1;
        }

        public void OnDeleteRow()
        {
            if (CanDeleteRow)
            {
                // Removes the selected row, and RefreshAvailableCams then returns its cameras to
                // the pool.
                settings.MultipleCameraSettings.RemoveAt(selectedRowIndex);

                LoadRows();

                RefreshAvailableCams();

                RefreshUI(nameof(CanDeleteRow));

                // The field is already 0 after LoadRows, so this set may raise no change; the
                // setter still reloads the cameras, and the explicit refresh below updates the
                // view.
                SelectedRowIndex = 0;

                RefreshUI(nameof(SelectedRowIndex));
            }
        }

        public async void OnAddCamera()
        {
            // Names are added in the order of availableCams, so the index picked in the dialog
            // maps straight back to that list.
            List<string> availableCamNames = new List<string>();

            foreach (var i in availableCams)
            {
                availableCamNames.Add(i.Name);
            }

            var context = new CameraSelectionWindowViewModel(availableCamNames);

            await ShowDialog(context);

            if (context.OK)
            {
                // Stores Channel + 1 to keep the 1-based numbering used in rows.
                CurrentRowSettings.Channels.Add(new VigilMultipleCameraChannel() { Camera = availableCams[context.SelectedItemIndex].Channel+1 });
            }

            LoadRowCameras();

            RefreshAvailableCams();
        }

        /// <summary>
        /// Removes the camera by its position and puts it back into the pool of available cameras.
        /// </summary>
        public void OnDeleteCamera()
        {
            if (selectedCameraItem != null)
            {
                CurrentRowSettings.Channels.RemoveAt(selectedCameraItem.Index);
                LoadRowCameras();
                RefreshAvailableCams();
            }
        }

        /// <summary>
        /// Moves the channel by removing and reinserting it, then reloads with index - 1 so the
        /// moved camera stays selected.
        /// </summary>
        public void OnMoveCameraUp()
        {
            if (CanMoveCameraUp)
            {
                int index = selectedCameraItem?.Index ?? 1;
                var tmp = CurrentRowSettings.Channels[index];
                CurrentRowSettings.Channels.RemoveAt(index);
                CurrentRowSettings.Channels.Insert(index - 1, tmp);
                LoadRowCameras(index - 1);
            }
        }

        /// <summary>
        /// Same as moving up but inserts one place later, then selects the moved camera at index +
        /// 1.
        /// </summary>
        public void OnMoveCameraDown()
        {
            if (CanMoveCameraDown)
            {
                int index = selectedCameraItem?.Index ?? 0;
                var tmp = CurrentRowSettings.Channels[index];
                CurrentRowSettings.Channels.RemoveAt(index);
                CurrentRowSettings.Channels.Insert(index + 1, tmp);
                LoadRowCameras(index + 1);

                SelectedCameraItem = cameraItems[index + 1];
            }
        }

        /// <summary>
        /// If validation fails, the window stays open with the empty row selected, and OK stays
        /// unset.
        /// </summary>
        public async void OnOK()
        {
            if (await ValidateSettings())
            {
                OK = true;
                Close();
            }
        }

        /// <summary>
        /// Closes without setting OK, so the cloned edits are dropped.
        /// </summary>
        public void OnCancel()
        {
            Close();
        }
    }
}
