/*
 * Backs a dialog that adds or edits one VCA server entry, with the editable properties reading and
 * writing straight through to VCAServer. OnOK and OnViewLicenses both run ValidateSettings. It
 * trims and checks the fields and rejects an IP/port pair already used by another entry in
 * currentSettings. It then asks the device for its capabilities and copies RTSP port, model and
 * version into VCAServer. OnDetect opens a detection dialog and swaps in its result while keeping
 * this entry's ID. The licences dialog opens only when the capability query succeeded.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using static Vigil.Avalonia.VigilMessageBox;
using Vigil.Avalonia.ViewModels;
using ZentaDex.Settings.Configuration.VCACore;
using ZentaDex.Settings.Support;
using static Vigil.Localization.VigilLocalization;

namespace ZentaDex.Settings.UI.ViewModels
{
  public class VCAServerEditWindowViewModel : ViewModelBase
  {
    /// <summary>
    /// Existing configuration, read only by the duplicate IP/port check in ValidateSettings.
    /// </summary>
    private readonly VigilVCACoreRoot currentSettings;
    private readonly ZentaDexService server;

    public string Title { get; private set; }

    /// <summary>
    /// Name, IPAddress and Username call RefreshUI after writing; HTTPPort and Password do not.
    /// </summary>
    public string Name { get { return VCAServer.Name; } set { VCAServer.Name = value; RefreshUI(); } }

    public string IPAddress { get { return VCAServer.IPAddress; } set { VCAServer.IPAddress = value; RefreshUI(); } }

    public int HTTPPort { get { return VCAServer.HTTPPort; } set { VCAServer.HTTPPort = value; } }

    public string Username { get { return VCAServer.Username; } set { VCAServer.Username = value; RefreshUI(); } }

    public string Password { get { return VCAServer.Password; } set { VCAServer.Password = value; } }

    public VigilVCAServer VCAServer { get; private set; }


    public VCAServerEditWindowViewModel(VigilVCAServer vcaServer, VigilVCACoreRoot currentSettings, ZentaDexService server)
    {
      this.currentSettings = currentSettings;
      this.server = server;

      Title = vcaServer == null ? GetString("IDS_ADD_VCA_SERVER", "Add VCA Server") : GetString("IDS_EDIT_VCA_SERVER", "Edit VCA Server");

      // A null vcaServer means add mode and edits go to a new VigilVCAServer; otherwise they go to
      // the object returned by Clone, not the instance passed in.
      VCAServer = vcaServer?.Clone() ?? new VigilVCAServer();
    }


    private async void ViewLicenses()
    {
      // With allowContinue false there is no continue prompt, so a null VCAServerInfo after valid
      // input means the device could not be reached or authenticated.
      var result = await ValidateSettings(false);

      if (!result.InputValidated)
        return;

      if (result.VCAServerInfo == null)
      {
        await Prompt(GetString("IDS_FAIL_LOAD_LICENSES", "Failed to load licenses."), null, Icon.Error, Buttons.Ok);
        return;
      }

      // The capabilities already fetched are handed on, so the licences dialog does not need to
      // query the device when it opens.
      var vm = new VCAServerLicensesWindowViewModel(VCAServer, result.VCAServerInfo, server);
      await ShowDialog(vm);
    }

    public void OnViewLicenses()
    {
      ViewLicenses();
    }

    private async void DetectVCAServer()
    {
      var vm = new VCAServerDetectWindowViewModel(server);
      await ShowDialog(vm);

      if (vm.OK && vm.VCAServer != null)
      {
        // The detected server replaces the whole object, so the current ID is carried across;
        // without it the duplicate check would no longer recognise this entry as itself.
        var id = VCAServer.ID;
        VCAServer = vm.VCAServer;
        VCAServer.ID = id;
        RefreshUI();
      }
    }

    public void OnDetect()
    {
      DetectVCAServer();
    }

    /// <summary>
    /// InputValidated is set once the form fields pass. Validated is set only when the device query
    /// also succeeds or the user chooses to continue after it fails. Each failed field check
    /// prompts and returns early with both false.
    /// </summary>
    private async Task<ValidationResult> ValidateSettings(bool allowContinue)
    {
      var result = new ValidationResult();

      //Validate settings
      Name = Name.Trim();
      IPAddress = IPAddress.Trim();
      Username = Username.Trim();

      if (string.IsNullOrEmpty(Name))
      {
        await Prompt(GetString("IDS_ERRNONAME", "Please enter a name."));
        return result;
      }

      if (string.IsNullOrEmpty(IPAddress))
      {
        await Prompt(GetString("IDS_ENTER_IP_ADDRESS", "Please enter an IP address."));
        return result;
      }

      // The ID test skips the entry being edited, so re-saving a server on its own IP and port 80
      // passes. A different entry already on that IP with port 80 is rejected.
      if (currentSettings.VCAServers.Any(s => s.IPAddress == IPAddress && s.HTTPPort == HTTPPort && s.ID != VCAServer.ID))
      {
        await Prompt(GetString("IDS_DEVICE_SAME_IP_PORT_ALREAD_EXISTS", "A device with the same IP address and HTTP port already exists."));
        return result;
      }

      if (string.IsNullOrEmpty(Username))
      {
        await Prompt(GetString("IDS_ENTER_USERNAME", "Please enter a username."));
        return result;
      }

      result.InputValidated = true;

      //Validate that the vca server exists/can connect to.
      ShowBusy(GetString("IDS_PLEASE_WAIT", "Please Wait", false, true));

      var serverInfo = await server.GetVCAServerCaps(IPAddress, HTTPPort, Username, Password);

      if (serverInfo != null)
      {
        result.VCAServerInfo = serverInfo;
        // The RTSP port is taken from the device rather than entered by the user.
        VCAServer.RTSPPort = serverInfo.settings.rtsp_port;
      }
      else
      {
        // The busy indicator is closed before prompting. With allowContinue false, or a No answer,
        // the method returns with InputValidated true but Validated false.
        CloseBusy();

        if (!allowContinue || await Prompt(GetString("IDS_FAIL_CONNECT_OR_AUTH_DEVICE_CONTINUE", "Failed to connect to or authenticate with the device. Continue anyway?"), null, Icon.Warning, Buttons.YesNo) != Result.Yes)
          return result;
      }

      //Try to populate the rest of the settings from the server's list of VCA servers
      var vcaServer = (await server.GetVCAServers())?.FirstOrDefault(v => v.IPAddress == IPAddress && v.HTTPPort == HTTPPort);

      if (vcaServer != null)
      {
        VCAServer.DeviceType = vcaServer.ModelNumber;
        VCAServer.Version = vcaServer.Version;
      }

      CloseBusy();

      result.Validated = true;
      return result; //succeeded
    }

    public async void OnOK()
    {
      // allowContinue true lets the user save a server that could not be contacted, after
      // confirming.
      var validationResult = await ValidateSettings(true);

      if (validationResult.Validated)
      {
        OK = true;
        Close();
      }
    }

    public void OnCancel()
    {
      Close();
    }

    private class ValidationResult
    {
      public bool InputValidated { get; set; }

      public bool Validated { get; set; }

      public VCACapabilties VCAServerInfo { get; set; }
    }
  }
}
