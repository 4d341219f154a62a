/*
 * Shows the licenses installed on one VCA channel and lets the user add one by activation key or
 * delete the selected one. The constructor fills the list from the capabilities it is given. After
 * a successful apply or delete, UpdateLicenses is called with no data, so it asks serverService
 * for fresh capabilities while a busy indicator shows. Every server call identifies the device by
 * the ip, username, password and channel stored at construction. LicensesChanged turns true after
 * any successful change so the caller can refresh what depends on the license count.
 */
using ReactiveUI;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Vigil.Avalonia.ViewModels;
using static Vigil.Avalonia.VigilMessageBox;
using Vigil.Localization;
using ZentaDex.Settings.Support;

namespace ZentaDex.Settings.UI.ViewModels;

public class VCALicensesWindowViewModel : ViewModelBase
{
    public VCALicensesWindowViewModel(string ip, string username, string password, int channel, VCACapabilties vcaCaps, ZentaDexService serverService)
    {
        this.ip = ip;
        this.username = username;
        this.password = password;
        this.channel = channel;
        this.serverService = serverService;
        HardwareGUID = vcaCaps.hardware.guid;
        UpdateLicenses(vcaCaps.licenses);
    }

    public class LicenseItem
    {
        public VCALicense VCALicense { get; set; } = new VCALicense();
        public string LicenseIndex { get; set; } = string.Empty;

        public string Name => VCALicense.name;
        public string Channels => VCALicense.channels.ToString();
        /// <summary>
        /// Expired is tested before suspended, so a license that is both shows Expired. Otherwise
        /// the text gives channels minus used_channels: 8 channels with 3 used gives "5 channels
        /// remaining" with the default text.
        /// </summary>
        public string Status
        {
            get
            {
                if (VCALicense.expired)
                    return VigilLocalization.GetString("IDS_EXPIRED", "Expired");
                else if (VCALicense.suspended)
                    return VigilLocalization.GetString("IDS_SUSPENDED", "Suspended");
                return VigilLocalization.GetString("IDS_X_CHANNELS_REMAINING", "[XXX] channels remaining").Replace("[XXX]", (VCALicense.channels - VCALicense.used_channels).ToString());
            }
        }
    }

    private readonly string ip;
    private readonly string username;
    private readonly string password;
    private readonly int channel;
    private readonly ZentaDexService serverService;

    public bool LicensesChanged { get; private set; }

    private ObservableCollection<LicenseItem> licenseItems = new ObservableCollection<LicenseItem>();
    private LicenseItem? selectedLicenseItem;
    private string activationKey = String.Empty;

    public string HardwareGUID { get; private set; }
    public ObservableCollection<LicenseItem> LicenseItems => licenseItems;
    public LicenseItem SelectedLicenseItem
    {
        get => selectedLicenseItem!;
        set => this.RaiseAndSetIfChanged(ref selectedLicenseItem, value);
    }
    public string ActivationKey
    {
        get => activationKey;
        // A typed " abcd-1234 " is stored as "ABCD-1234", the form ApplyLicense compares and
        // sends. CanApply stays false while the result is blank.
        set
        {
            activationKey = value.Trim().ToUpper();    // Case insensitive, license keys are uppercase for reader friendliness.
            this.RefreshUI();
        }
    }
    public bool CanApply => !String.IsNullOrWhiteSpace(activationKey);

    private async void UpdateLicenses(VCALicenses? licenses = null)
    {
        // The list is cleared first, so if loading fails it stays empty rather than showing the
        // old entries.
        licenseItems.Clear();
        if (licenses == null) {
            // We need to query the server for the license data.
            ShowBusy(VigilLocalization.GetString("IDS_PLEASE_WAIT", "Please Wait", false, true));
            var vcaCaps = await serverService.GetVCACapabilities(ip, username, password, channel);
            licenses = vcaCaps?.licenses;
            CloseBusy();
        }

        if (licenses == null) {
            await Prompt(VigilLocalization.GetString("IDS_FAIL_LOAD_LICENSES", "Failed to load licenses."), null, Icon.Error);
            return;
        }

        // Each key of licenses.vca becomes the item's LicenseIndex, the value
        // DeleteSelectedLicense later sends to name the license on the server.
        foreach (var key in licenses.vca.Keys)
        {
            licenseItems.Add(new LicenseItem
            {
                VCALicense = licenses.vca[key] as VCALicense,
                LicenseIndex = key
            });
        }
    }

    /// <summary>
    /// Each stored license string is uppercased before it is compared with activationKey, which the
    /// setter already uppercased, so a key typed in any case still matches an installed one.
    /// </summary>
    private async void ApplyLicense()
    {
        // Check to see if the license is already active based upon its activation key. If it is, skip the request.
        if (licenseItems.Any(l => l.VCALicense.license.ToUpper() == activationKey))
        {
            await Prompt(VigilLocalization.GetString("IDS_LICENSE_ALREADY_ACTIVE", "The license is already active."), null, Icon.Info, Buttons.OK);
            return;
        }

        ShowBusy(VigilLocalization.GetString("IDS_PLEASE_WAIT", "Please Wait", false, true));
        bool ok = await serverService.ApplyVCALicense(ip, username, password, channel, activationKey);
        CloseBusy();

        if (!ok)
        {
            await Prompt(VigilLocalization.GetString("IDS_FAIL_APPLY_LICENSE_KEY", "Failed to apply license key."), null, Icon.Error);
            return;
        }

        // Update for new data, reset the activation key entry, and mark that we need to reload the expected license count on the parent VCA license check view for warning.
        LicensesChanged = true;
        // Assigning through the property rather than the field also runs RefreshUI, so CanApply is
        // re-evaluated and turns false.
        ActivationKey = String.Empty;
        UpdateLicenses();
    }

    public async void DeleteSelectedLicense()
    {
        // With no selection there is nothing to delete, so no confirmation prompt is shown.
        if (selectedLicenseItem == null)
            return;

        var res = await Prompt(VigilLocalization.GetString("IDS_DELETE_SELECTED_LICENSE", "Are you sure you want to delete the selected license?"), null, Icon.Question, Buttons.YesNo);
        if (res != Result.Yes)
            return;

        ShowBusy(VigilLocalization.GetString("IDS_PLEASE_WAIT", "Please Wait", false, true));
        // The license is addressed by LicenseIndex, the dictionary key it was listed under, not by
        // its activation key.
        bool ok = await serverService.DeleteVCALicense(ip, username, password, channel, selectedLicenseItem.LicenseIndex);
        CloseBusy();

        if (!ok)
        {
            await Prompt(VigilLocalization.GetString("IDS_FAIL_DELETE_LICENSE", "Failed to delete license."), null, Icon.Error);
            return;
        }

        LicensesChanged = true;
        UpdateLicenses();
    }

    public void OnApply() => ApplyLicense();
    public void OnClose() => Close();

}
