/*
 * Asks for credentials for a VCA device at a fixed IP and port and tests them by requesting the
 * device's capabilities. On success the result is kept in VCAServerCaps and the dialog closes with
 * OK set; on failure a warning is shown and the dialog stays open for another try.
 */
using System.Threading.Tasks;
using static Vigil.Avalonia.VigilMessageBox;
using Vigil.Avalonia.ViewModels;
using ZentaDex.Settings.Support;
using static Vigil.Localization.VigilLocalization;

namespace ZentaDex.Settings.UI.ViewModels
{
  public class VCAServerLoginWindowViewModel : ViewModelBase
  {
    private readonly ZentaDexService server;
    private readonly string ip;
    private readonly int port;
    private bool loginInProgress = false;

    /// <summary>
    /// Stays null until a login succeeds, so callers should read it only when OK is set.
    /// </summary>
    public VCACapabilties VCAServerCaps { get; private set; } = null!;

    public string Username { get; set; } = string.Empty;

    public string Password { get; set; } = string.Empty;


    public VCAServerLoginWindowViewModel(ZentaDexService server, string ip, int port)
    {
      this.server = server;
      this.ip = ip;
      this.port = port;
    }


    private async Task<bool> DoLogin()
    {
      ShowBusy(GetString("IDS_PLEASE_WAIT", "Please Wait", false, true));

      var serverInfo = await server.GetVCAServerCaps(ip, port, Username, Password);

      CloseBusy();

      if (serverInfo == null)
      {
        await Prompt(GetString("IDS_AUTH_FAILED", "Authentication failed."), null, Icon.Warning, Buttons.Ok);
        return false;
      }

      VCAServerCaps = serverInfo;

      return true;
    }

    public async void OnOK()
    {
      // Stops a second OK press from starting another request while the first is awaiting. The
      // finally block clears the flag so a failed attempt can be retried.
      if (loginInProgress)
        return;

      loginInProgress = true;

      try
      {
        if (await DoLogin())
        {
          OK = true;
          Close();
        }
      }
      finally
      {
        loginInProgress = false;
      }
    }

    public void OnCancel()
    {
      Close();
    }
  }
}
