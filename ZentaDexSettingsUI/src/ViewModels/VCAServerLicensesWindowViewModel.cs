/*
 * Shows and manages the licences on one VCA device. The list starts from licences the caller
 * supplies. After that, each apply or delete calls ZentaDexService with the stored server's
 * address and credentials, then reloads the list from a fresh capability query. Each LicenseItem
 * wraps one entry of the device's licence dictionary and keeps its key, which deletion sends back
 * to identify the licence. ActivationKey is normalised on every write, and CanApply depends on it
 * being non-blank.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using ReactiveUI;
using static Vigil.Avalonia.VigilMessageBox;
using Vigil.Avalonia.ViewModels;
using ZentaDex.Settings.Configuration.VCACore;
using ZentaDex.Settings.Support;
using static Vigil.Localization.VigilLocalization;

namespace ZentaDex.Settings.UI.ViewModels
{
  public class VCAServerLicensesWindowViewModel : ViewModelBase
  {
    public class LicenseItem
    {
      public VCALicense VCALicense { get; set; } = new VCALicense();

      public string LicenseIndex { get; set; } = string.Empty;

      public string Name => VCALicense.name;

      public string Channels => VCALicense.channels.ToString();

      /// <summary>
      /// Expired wins over suspended; otherwise the remaining count is channels minus
      /// used_channels, e.g. 8 and 3 give "5 channels remaining" by replacing the [XXX]
      /// placeholder.
      /// </summary>
      public string Status
      {
        get
        {
          if (VCALicense.expired)
            return GetString("IDS_EXPIRED", "Expired");
          else if (VCALicense.suspended)
            return GetString("IDS_SUSPENDED", "Suspended");
          else
            return GetString("IDS_X_CHANNELS_REMAINING", "[XXX] channels remaining").Replace("[XXX]", (VCALicense.channels - VCALicense.used_channels).ToString());
        }
      }
    }


    private readonly ZentaDexService serverService;
    private readonly VigilVCAServer vcaServer;
    private ObservableCollection<LicenseItem> licenseItems = new ObservableCollection<LicenseItem>();
    private LicenseItem? selectedLicenseItem;
    private string activationKey = string.Empty;

    public string HardwareGUID { get; private set; }

    public ObservableCollection<LicenseItem> LicenseItems => licenseItems;

    public LicenseItem? SelectedLicenseItem { get => selectedLicenseItem; set => this.RaiseAndSetIfChanged(ref selectedLicenseItem, value); }

    /// <summary>
    /// Trimmed and upper-cased on each write, so CanApply and the duplicate check in ApplyLicense
    /// see the normalised text.
    /// </summary>
    public string ActivationKey { get => activationKey; set { activationKey = value.Trim().ToUpper(); RefreshUI(); } }

    public bool CanApply => !string.IsNullOrWhiteSpace(activationKey);


    public VCAServerLicensesWindowViewModel(VigilVCAServer vcaServer, VCACapabilties vcaConfigRoot, ZentaDexService serverService)
    {
      this.vcaServer = vcaServer;
      this.serverService = serverService;

      HardwareGUID = vcaConfigRoot.hardware.guid;

      // Uses the licences from the capabilities passed in, so opening the dialog needs no device
      // query.
      UpdateLicenses(vcaConfigRoot.licenses);
    }


    /// <summary>
    /// With no argument, the licences are fetched through GetVCAServerCaps. The list is cleared
    /// first, so if the fetch fails it stays empty and an error prompt follows.
    /// </summary>
    private async void UpdateLicenses(VCALicenses? licenses = null)
    {
      licenseItems.Clear();

      if (licenses == null)
      {
        ShowBusy(GetString("IDS_PLEASE_WAIT", "Please Wait", false, true));

        var caps = await serverService.GetVCAServerCaps(vcaServer.IPAddress, vcaServer.HTTPPort, vcaServer.Username, vcaServer.Password);
        licenses = caps?.licenses;

        CloseBusy();
      }

      if (licenses == null)
      {
        await Prompt(GetString("IDS_FAIL_LOAD_LICENSES", "Failed to load licenses."), null, Icon.Error, Buttons.Ok);
        return;
      }

      // Each dictionary key is stored as LicenseIndex for later deletion.
      foreach (var key in licenses.vca.Keys)
      {
        licenseItems.Add(new LicenseItem()
        {
          VCALicense = licenses.vca[key],
          LicenseIndex = key
        });
      }
    }

    private async void ApplyLicense()
    {
      // Both sides are upper-cased, so the match ignores case: an installed "abc-1" matches a
      // typed "Abc-1", stored as "ABC-1".
      if (licenseItems.Any(l => l.VCALicense.license.ToUpper() == activationKey))
      {
        await Prompt(GetString("IDS_LICENSE_ALREADY_ACTIVE", "The license is already active."));
        return;
      }

      ShowBusy(GetString("IDS_PLEASE_WAIT", "Please Wait", false, true));

      var result = await serverService.ApplyVCAServerLicense(vcaServer.IPAddress, vcaServer.HTTPPort, vcaServer.Username, vcaServer.Password, activationKey);

      CloseBusy();

      if (!result)
      {
        await Prompt(GetString("IDS_FAIL_APPLY_LICENSE_KEY", "Failed to apply license key."), null, Icon.Error, Buttons.Ok);
        return;
      }
      else
        ActivationKey = string.Empty;

      // Called without arguments so the list reflects the device's state after the change.
      UpdateLicenses();
    }

    public async void DeleteSelectedLicense()
    {
      // Nothing happens when no row is selected.
      if (selectedLicenseItem == null)
        return;

      if (await Prompt(GetString("IDS_DELETE_SELECTED_LICENSE", "Are you sure you want to delete the selected license?"), null, Icon.Question, Buttons.YesNo) != Result.Yes)
        return;

      ShowBusy(GetString("IDS_PLEASE_WAIT", "Please Wait", false, true));

      // The licence is identified to the device by its dictionary key, not by its licence text.
      var result = await serverService.DeleteVCAServerLicense(vcaServer.IPAddress, vcaServer.HTTPPort, vcaServer.Username, vcaServer.Password, selectedLicenseItem.LicenseIndex);

      CloseBusy();

      if (!result)
      {
        await Prompt(GetString("IDS_FAIL_DELETE_LICENSE", "Failed to delete license."), null, Icon.Error, Buttons.Ok);
        return;
      }

      UpdateLicenses();
    }

    public void OnApply()
    {
      ApplyLicense();
    }

    public void OnClose()
    {
      Close();
    }
  }
}
