/*
 * A view model for a dialog that edits the customer token in a VigilConnectConfiguration instance
 * passed in by the caller. The CustomerToken property reads and writes straight through to that
 * instance, so the window's edits land in the caller's settings object. OnOK trims the token,
 * rejects an empty one, and asks VigilConnect.ValidateCustomerLogin to check it while a busy
 * indicator is shown. Only a non-empty reply sets OK and closes the window; OnCancel closes
 * without setting OK.
 */
using System;
using System.Reactive;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using ReactiveUI;
using Vigil.Avalonia;
using Vigil.Avalonia.Controls;
using Vigil.Avalonia.ViewModels;
using Vigil.Localization;
using ZentaDex.Settings.Configuration.ServerSettings;
using ZentaDex.Settings.UI;
using ZentaDex.Net;

namespace ZentaDex.Settings.UI.ViewModels;

public class VigilConnectUserWindowViewModel : ViewModelBase
{
	public VigilConnectUserWindowViewModel(VigilConnectConfiguration serverSettingsVigilConnectSettings)
	{
		ConnectSettings = serverSettingsVigilConnectSettings;
	}
	/// <summary>
	/// Gets the datasource that the UI will bind to for server config information.
	/// </summary>
	public VigilConnectConfiguration ConnectSettings { get; private set; }

	/// <summary>
	/// Gets datasource that the UI will bind to for window title.
	/// </summary>
	override public string WindowTitle
	{
		get { return "VIGIL Connect Customer Account"; }
	}

	public string CustomerToken
	{
		get { return ConnectSettings.CustomerToken; }
		set { ConnectSettings.CustomerToken = value; }
	}

	private static string EncryptPasswordDES(string plainText, string key)
	{
		using (var des = DES.Create())
		{
			des.Mode = CipherMode.ECB;
			des.Padding = PaddingMode.PKCS7;
			des.Key = Encoding.ASCII.GetBytes(key.PadRight(8, '\0').Substring(0, 8));
			var plainBytes = Encoding.UTF8.GetBytes(plainText);
			using (var encryptor = des.CreateEncryptor())
			{
				return Convert.ToBase64String(encryptor.TransformFinalBlock(plainBytes, 0, plainBytes.Length));
			}
		}
	}

	private async Task<bool> Validate()
	{
		// Trimming writes back through the setter into ConnectSettings. A null token stays null
		// and is caught by the empty check below.
		CustomerToken = CustomerToken?.Trim();
		// The setter raises no change notification itself, so the bound field is refreshed here to
		// show the trimmed value.
		RefreshUI(nameof(CustomerToken));

		if (string.IsNullOrEmpty(CustomerToken))
		{
			await Prompt(
				VigilLocalization.GetString("IDS_ERRNONAME", "Please enter a name."),
				null, VigilMessageBox.Icon.Warning, VigilMessageBox.Buttons.Ok);
			return false;
		}

		ShowBusy(VigilLocalization.GetString("IDS_PLEASE_WAIT", "Please Wait", false, true));
		var result = await ZentaDex.Net.VigilConnect.ValidateCustomerLogin(CustomerToken);
		CloseBusy();

		// A null or empty reply counts as a failed login. Any other string is accepted without its
		// contents being inspected.
		if (string.IsNullOrEmpty(result))
		{
			var errorMessage = "Incorrect Account Username or Password. Please check the settings and try again.";
			await Prompt(errorMessage, null, VigilMessageBox.Icon.Warning, VigilMessageBox.Buttons.Ok);
			return false;
		}
		return true;
	}

	public async void OnOK()
	{
		if (await Validate())
		{
			// OK is set only after validation succeeds, so it stays unset when the window closes
			// through OnCancel.
			OK = true;
			Close();
		}
	}

	public void OnCancel()
	{
		Close();
	}
}
