/*
 * Shows per-drive health read from the server. Refresh asks the service for drive statuses and
 * rebuilds the observable list the view binds through DriveItems, wrapping each status in a
 * DriveStatusItem that formats it for display. Nothing loads in the constructor, so the list stays
 * empty until Refresh or OnRefresh runs.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Vigil.Avalonia.ViewModels;
using Vigil.Localization;

namespace ZentaDex.Settings.UI.ViewModels
{
    public class HardDriveInfoWindowViewModel : ViewModelBase
    {
        private readonly ZentaDexService server;
        private readonly ObservableCollection<DriveStatusItem> driveItems = new();

        /// <summary>
        /// Display wrapper: each text field shows N/A when blank or whitespace and is trimmed
        /// otherwise.
        /// </summary>
        public class DriveStatusItem
        {
            public VigilHardDriveStatus Status { get; set; } = new();
            public string Model
            {
                get
                {
                    if (string.IsNullOrWhiteSpace(Status.Model)) return "N/A";
                    return Status.Model.Trim();
                }
            }
            public string Serial
            {
                get
                {
                    if (string.IsNullOrWhiteSpace(Status.Serial)) return "N/A";
                    return Status.Serial.Trim();
                }
            }
            public string Firmware
            {
                get
                {
                    if (string.IsNullOrWhiteSpace(Status.Firmware)) return "N/A";
                    return Status.Firmware.Trim();
                }
            }
            public string Description
            {
                get
                {
                    // The drive index is followed by an (NVMe) suffix only for NVMe drives.
                    return $"{VigilLocalization.GetString("IDS_DRIVE")} {Status.Index}{(Status.IsNvme ? " (NVMe)" : "")}";
                }
            }
            public string Temperature
            {
                get
                {
                    // Zero or negative readings show N/A; for example, 0 gives N/A and 41 gives 41
                    // °C.
                    if (Status.Temperature <= 0) return "N/A";
                    return $"{Status.Temperature} °C";
                }
            }
            public string MediaWearout
            {
                get
                {
                    // The wear percentage is shown only for NVMe drives; every other drive shows
                    // N/A whatever the value.
                    if (!Status.IsNvme) return "N/A";
                    return $"{Status.NvmePercentageUsed}%";
                }
            }
        }

        public HardDriveInfoWindowViewModel(ZentaDexService server)
        {
            this.server = server;
        }

        public async Task Refresh()
        {
            ShowBusy(VigilLocalization.GetString("IDS_REFRESHING"));
            var result = await server.GetHardDriveStatus();
            // A null result keeps the previous list instead of clearing it; the busy indicator is
            // closed in either case.
            if (result != null)
            {
                driveItems.Clear();
                foreach (var d in result)
                {
                    driveItems.Add(new DriveStatusItem()
                    {
                        Status = d
                    });
                }
            }
            CloseBusy();
        }

        public ObservableCollection<DriveStatusItem> DriveItems
        {
            get
            {
                return driveItems;
            }
        }

        public async void OnRefresh()
        {
            await Refresh();
        }

        public void OnClose()
        {
            Close();
        }
    }
}
