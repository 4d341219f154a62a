/*
 * Edits a discovered camera's network settings. The constructor fills the fields from the current
 * settings, every field setter reruns SettingsValid, and that getter writes the first problem into
 * Error. OnOK skips unchanged settings, and for a static address it scans for cameras already
 * using the IP and warns if the result leaves ZentaDex's network. CPro cameras then prompt for
 * login through CameraLoginWindowViewModel before SetOnvifCameraNetworkInfo applies the change.
 * Its integer result is read differently for CPro and other cameras, and only success sets OK
 * before closing.
 */
using ReactiveUI;
using System;
using System.Linq;
using Vigil.Avalonia;
using Vigil.Avalonia.ViewModels;
using Vigil.Localization;
using ZentaDex.Settings.Support;
using ZentaDex.Settings.Support.Onvif;
using ZentaDex.Settings.UI.Utils;

namespace ZentaDex.Settings.UI.ViewModels
{
	public class ChangeCameraIPWindowViewModel : ViewModelBase
	{
		#region Variables

		readonly OnvifCamera camera;
		readonly OnvifCameraNetworkInfo originalNetInfo;
		readonly ZentaDexService serverService;

		string username;
		string password;

		string ip;
		string netmask;
		string gateway;
		string dns;

		bool dhcp;

		string error = "";

		#endregion

		#region Init

		/// <summary>
		/// detectSubnetMask is kept as ZentaDexNetmask for the network warning in OnOK. The
		/// username and password are used as given unless a CPro login prompt replaces them.
		/// </summary>
		public ChangeCameraIPWindowViewModel(OnvifCamera camera, OnvifCameraNetworkInfo originalNetInfo, string detectSubnetMask, string username, string password, ZentaDexService serverService)
		{
			this.camera = camera;
			this.originalNetInfo = originalNetInfo;

			this.username = username;
			this.password = password;

			this.serverService = serverService;

			// The fields start from the camera's current settings, so the form opens pre-filled
			// and OnOK can tell whether anything changed.
			ip = originalNetInfo.IP;
			netmask = originalNetInfo.SubnetMask;
			gateway = originalNetInfo.Gateway;
			dns = originalNetInfo.DNS;

			dhcp = originalNetInfo.DHCP;

			ZentaDexNetmask = detectSubnetMask;
		}

		#endregion

		#region View Methods

		/// <summary>
		/// Returns true at once when DHCP is on, because no static field is then checked. Otherwise
		/// the checks run in order, the first failure's message goes into Error, and Error is
		/// cleared on success.
		/// </summary>
		public bool SettingsValid
		{
			get
			{
				if (!DHCP)
				{
					if (string.IsNullOrWhiteSpace(ip))
					{
						Error = VigilLocalization.GetString("IDS_IP_ADDRESS_IS_EMPTY", "IP address is empty.");
						return false;
					}

					if (!NetworkUtil.IsValidIP(ip))
					{
						Error = VigilLocalization.GetString("IDS_INVALID_IP_ADDRESS_SHORT", "Invalid IP address.");
						return false;
					}

					// The camera may not take DiscoveryIP, which is also the address shown as
					// ZentaDexIP.
					if (ip == camera.DiscoveryIP)
					{
						Error = VigilLocalization.GetString("IDS_IP_ADDRESS_NOT_SAME_AS_VIGIL", "IP address cannot be the same as ZentaDex.");
						return false;
					}

					if (string.IsNullOrEmpty(netmask))
					{
						Error = VigilLocalization.GetString("IDS_SUBNET_MASK_EMPTY", "Subnet mask is empty.");
						return false;
					}

					if (!NetworkUtil.IsValidNetmask(netmask))
					{
						Error = VigilLocalization.GetString("IDS_INVALID_SUBNET_MASK", "Invalid subnet mask.");
						return false;
					}

					// Seems to not work with non-CPros, so for non-CPros we will display the settings but not actually allow configuration of the values
					if (IsCpro)
					{
						if (string.IsNullOrWhiteSpace(gateway))
						{
							Error = VigilLocalization.GetString("IDS_DEFAULT_GATEWAY_EMPTY", "Default gateway is empty.");
							return false;
						}

						if (!NetworkUtil.IsValidIP(gateway))
						{
							Error = VigilLocalization.GetString("IDS_DEFAULT_GATEWAY_INVALID", "Default gateway is invalid.");
							return false;
						}

						if (string.IsNullOrWhiteSpace(dns))
						{
							Error = VigilLocalization.GetString("IDS_DNS_SERVER_EMPTY", "DNS server is empty.");
							return false;
						}

						if (!NetworkUtil.IsValidIP(dns))
						{
							Error = VigilLocalization.GetString("IDS_DNS_SERVER_INVALID", "DNS server is invalid.");
							return false;
						}
					}
				}

				Error = "";
				return true;
			}
		}

		public bool IsCpro => Hardware.IsCproCamera(camera.VigilIPCamType);

		public string ZentaDexIP => camera.DiscoveryIP;
		public string ZentaDexNetmask { get; private set; } = "";

		public string IPAddress
		{
			get => ip;
			set
			{
				ip = value.Trim();
				RefreshUI("SettingsValid");
			}
		}

		public string Netmask
		{
			get => netmask;
			set
			{
				netmask = value.Trim();
				RefreshUI("SettingsValid");
			}
		}

		public string Gateway
		{
			get => gateway;
			set
			{
				gateway = value.Trim();
				RefreshUI("SettingsValid");
			}
		}

		public string DNS
		{
			get => dns;
			set
			{
				dns = value.Trim();
				RefreshUI("SettingsValid");
			}
		}

		public bool DHCP
		{
			get => dhcp;
			set
			{
				// DHCP is raised for its own bindings, and then SettingsValid is refreshed because
				// turning DHCP on skips every static check.
				this.RaiseAndSetIfChanged(ref dhcp, value);
				RefreshUI("SettingsValid");
			}
		}

		public string Error
		{
			get => error;
			set => this.RaiseAndSetIfChanged(ref error, value);
		}

		#endregion

		#region Commands

		public async void OnOK()
		{
			// Copies the camera's current MAC and takes every other value from the edited fields.
			OnvifCameraNetworkInfo newNetInfo = new()
			{
				MAC = camera.NetworkInfo.MAC,

				IP = ip,
				SubnetMask = netmask,
				Gateway = gateway,
				DNS = dns,

				DHCP = dhcp
			};
			// Closes without applying when nothing relevant changed. Gateway and DNS count only
			// for CPro cameras, so on any other camera a changed gateway alone closes here with no
			// update and OK left unset.
			if (newNetInfo.IP == originalNetInfo.IP && newNetInfo.SubnetMask == originalNetInfo.SubnetMask && newNetInfo.DHCP == originalNetInfo.DHCP && (!IsCpro || (newNetInfo.Gateway == originalNetInfo.Gateway && newNetInfo.DNS == originalNetInfo.DNS)))
			{
				Close();
				return;
			}

			// Confirm settings
			//
			if (!dhcp)
			{
				// Both warnings below apply only to a static address. The busy indicator covers
				// the camera scan and is closed before any prompt appears.
				ShowBusy(VigilLocalization.GetString("IDS_PLEASE_WAIT", "Please Wait", false, true));

				// Check for duplicate IP address conflict
				//
				bool dupeIP = false;
				// A null result from the scan counts as no duplicate, so the save proceeds without
				// a warning.
				var cams = await serverService.DetectOnvifCameras();
				if (cams != null)
				{
					dupeIP = cams.Any(c => c.NetworkInfo.IP == newNetInfo.IP);
				}

				CloseBusy();

				if (dupeIP)
				{
					// Inform and ask
					var message = VigilLocalization.GetString("IDS_DUPE_CAM_IP_WARNING_CONTINUE", "A camera with this IP address already exists. Continue anyway?");
					if (await Prompt(message, null, VigilMessageBox.Icon.Warning, VigilMessageBox.Buttons.YesNo) != VigilMessageBox.Result.Yes)
					{
						return;
					}
				}

				// Warns if the netmask differs from the one detected for ZentaDex, or if the new
				// IP falls outside ZentaDex's network. Declining either prompt returns and leaves
				// this dialog open.
				if (netmask != ZentaDexNetmask || !NetworkUtil.IsSameNetwork(ip, camera.DiscoveryIP, ZentaDexNetmask))
				{
					// Inform and ask
					var message = VigilLocalization.GetString("IDS_BAD_CAM_NET_CONFIG_WARNING_CONTINUE", "This configuration will not place this camera on the same network as ZentaDex. Continue anyway?");
					if (await Prompt(message, null, VigilMessageBox.Icon.Warning, VigilMessageBox.Buttons.YesNo) != VigilMessageBox.Result.Yes)
					{
						return;
					}
				}
			}

			if (IsCpro)
			{
				// Ask for login credentials
				//
				CameraLoginWindowViewModel loginContext = new();
				await ShowDialog(loginContext);
				if (!loginContext.OK)
				{
					return;
				}

				username = loginContext.Username;
				password = loginContext.Password;
			}

			// Apply camera settings
			//
			ShowBusy(VigilLocalization.GetString("IDS_PLEASE_WAIT", "Please Wait", false, true));

			// Reaches the camera at its current address, not the new one, using the HTTPS or plain
			// web port to match camera.HTTPS.
			var port = camera.HTTPS ? camera.WebPortHTTPS : camera.WebPort;
			int result = await serverService.SetOnvifCameraNetworkInfo(camera.NetworkInfo.IP, port, camera.HTTPS, username, password, newNetInfo, Hardware.IsCproCamera(camera.VigilIPCamType));

			CloseBusy();

			if (IsCpro)
			{
				// For CPro cameras, 0 and -3 both close with OK set, and -1 gets a message about
				// credentials. Any other value gets a generic failure message, and the dialog
				// stays open so the user can retry.
				if (result == 0)
				{
					await Prompt(VigilLocalization.GetString("IDS_SETTINGS_HAVE_BEEN_UPDATED", "Settings have been updated."));
					OK = true;
					Close();
				}
				else if (result == -1) // Bad login credentials
				{
					await Prompt(VigilLocalization.GetString("IDS_FAIL_UPDATE_SETTINGS_CHECK_CREDS", "Failed to update settings. Please check login credentials."), null, VigilMessageBox.Icon.Error);
				}
				else if (result == -3) // Success - Camera now rebooting
				{
					await Prompt(VigilLocalization.GetString("IDS_SETTINGS_HAVE_BEEN_UPDATED_REBOOT", "Settings have been updated. Camera is now rebooting."), null, VigilMessageBox.Icon.Warning);
					OK = true;
					Close();
				}
				else
				{
					await Prompt(VigilLocalization.GetString("IDS_FAILED_TO_UPDATE_SETTINGS", "Failed to update settings."), null, VigilMessageBox.Icon.Error);
				}
			}
			else
			{
				// For other cameras, only -1 is treated as success, and every other result is
				// reported as a failure.
				if (result == -1)
				{
					await Prompt(VigilLocalization.GetString("IDS_SETTINGS_HAVE_BEEN_UPDATED", "Settings have been updated."));
					OK = true;
					Close();
				}
				else
				{
					await Prompt(VigilLocalization.GetString("IDS_FAILED_TO_UPDATE_SETTINGS", "Failed to update settings."), null, VigilMessageBox.Icon.Error);
				}
			}
		}

		public void OnCancel()
		{
			Close();
		}

		#endregion
	}
}
