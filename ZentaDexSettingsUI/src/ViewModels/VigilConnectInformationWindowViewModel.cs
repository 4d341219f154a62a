/*
 * Backs a read-only window that shows a device's Vigil Connect status, fetched by MAC address.
 * RefreshCommand wraps RefreshDataAsync, which shows a busy indicator, awaits
 * VigilConnect.GetDeviceStatus, and then turns the numeric flags of the result into display
 * strings. Each status string setter also raises a change for its matching color property, because
 * those colors are computed from the strings. A relay data usage above 50 after division by 1024
 * turns on a warning whose wording depends on the relay group.
 */
using Avalonia.Media;

using ReactiveUI;

using System.Reactive;
using System.Threading.Tasks;
using System.Windows.Input;

using Vigil.Localization;
using Vigil.Avalonia.ViewModels;

using ZentaDex.Net;

namespace ZentaDex.Settings.UI.ViewModels
{
	public class VigilConnectInformationWindowViewModel : ViewModelBase
	{
		public VigilConnectInformationWindowViewModel(string aliasName, string macAddress)
		{
			// The command calls RefreshDataAsync later, so it reads MacAddress at that time, not
			// at construction.
			RefreshCommand = ReactiveCommand.CreateFromTask(RefreshDataAsync);
			AliasName = aliasName;
			MacAddress = macAddress;
		}

		private string aliasName = "";
		public string AliasName
		{
			get { return aliasName; }
			set { this.RaiseAndSetIfChanged(ref aliasName, value); }
		}

		private string macAddress = "";
		public string MacAddress
		{
			get { return macAddress; }
			set { this.RaiseAndSetIfChanged(ref macAddress, value); }
		}

		private string internalIP = "";
		public string InternalIP
		{
			get { return internalIP; }
			set { this.RaiseAndSetIfChanged(ref internalIP, value); }
		}

		private string externalIP = "";
		public string ExternalIP
		{
			get { return externalIP; }
			set { this.RaiseAndSetIfChanged(ref externalIP, value); }
		}

		private string directConnectionStatus = "";
		public string DirectConnectionStatus
		{
			get { return directConnectionStatus; }
			set
			{ 
				this.RaiseAndSetIfChanged(ref directConnectionStatus, value);
				// DirectConnectionColor has no backing field, so it is announced here; without
				// this the view would keep showing the old color.
				this.RaisePropertyChanged(nameof(DirectConnectionColor));
			}
		}

		public IBrush DirectConnectionColor
		{
			get
			{
				// Three outcomes: "Connected" gives green, any other non-empty text gives null,
				// and an empty string, the state before the first refresh, gives transparent.
				if (!string.IsNullOrEmpty(DirectConnectionStatus) && DirectConnectionStatus == "Connected")
					return Brushes.Green;
				else if (!string.IsNullOrEmpty(DirectConnectionStatus))
					return null;
				else
					return Brushes.Transparent;
			}
		}

		private string relayConnectionStatus = "";
		public string RelayConnectionStatus
		{
			get { return relayConnectionStatus; }
			set
			{ 
				this.RaiseAndSetIfChanged(ref relayConnectionStatus, value);
				this.RaisePropertyChanged(nameof(RelayConnectionColor));
			}
		}

		public IBrush RelayConnectionColor
		{
			get
			{
				// Same tests as the direct case, except a non-empty status other than "Connected"
				// gives red rather than null.
				if (!string.IsNullOrEmpty(RelayConnectionStatus) && RelayConnectionStatus == "Connected")
					return Brushes.Green;
				else if (!string.IsNullOrEmpty(RelayConnectionStatus))
					return Brushes.Red;
				else
					return Brushes.Transparent;
			}
		}

		private string httpDirectConnection = "";
		public string HTTPDirectConnection
		{
			get { return httpDirectConnection; }
			set
			{ 
				this.RaiseAndSetIfChanged(ref httpDirectConnection, value);
				this.RaisePropertyChanged(nameof(HTTPDirectConnectionColor));
			}
		}

		public IBrush HTTPDirectConnectionColor
		{
			get 
			{
				if (!string.IsNullOrEmpty(HTTPDirectConnection) && HTTPDirectConnection == "Connected")
					return Brushes.Green;
				else if (!string.IsNullOrEmpty(HTTPDirectConnection))
					return null;
				else
					return Brushes.Transparent;
			}
		}

		private string udpEnabled = "";
		public string UDPEnabled
		{
			get { return udpEnabled; }
			set { this.RaiseAndSetIfChanged(ref udpEnabled, value); }
		}

		private string udpOnline = "";
		public string UDPOnline
		{
			get { return udpOnline; }
			set { this.RaiseAndSetIfChanged(ref udpOnline, value); }
		}

		private string tryDirectConnectionFirst = "";
		public string TryDirectConnectionFirst
		{
			get { return tryDirectConnectionFirst; }
			set { this.RaiseAndSetIfChanged(ref tryDirectConnectionFirst, value); }
		}

		private string allowP2PConnection = "";
		public string AllowP2PConnection
		{
			get { return allowP2PConnection; }
			set { this.RaiseAndSetIfChanged(ref allowP2PConnection, value); }
		}

		private string maxLiveStreamMinutes = "";
		public string MaxLiveStreamMinutes
		{
			get { return maxLiveStreamMinutes; }
			set { this.RaiseAndSetIfChanged(ref maxLiveStreamMinutes, value); }
		}

		private string serverAddress = "";
		public string ServerAddress
		{
			get { return serverAddress; }
			set { this.RaiseAndSetIfChanged(ref serverAddress, value); }
		}

		private string serverPort = "";
		public string ServerPort
		{
			get { return serverPort; }
			set { this.RaiseAndSetIfChanged(ref serverPort, value); }
		}

		private string serverGroup = "";
		public string ServerGroup
		{
			get { return serverGroup; }
			set { this.RaiseAndSetIfChanged(ref serverGroup, value); }
		}

		private string relayDataUsage = "";
		public string RelayDataUsage
		{
			get { return relayDataUsage; }
			set { this.RaiseAndSetIfChanged(ref relayDataUsage, value); }
		}

		private string warningMsg = "";
		public string HighDataUsageWarningText
		{
			get { return warningMsg; }
			set { this.RaiseAndSetIfChanged(ref warningMsg, value); }
		}

		private bool highDataUsageWarningVisible = false;
		public bool HighDataUsageWarningVisible
		{
			get { return highDataUsageWarningVisible; }
			set { this.RaiseAndSetIfChanged(ref highDataUsageWarningVisible, value); }
		}
		
		public ICommand RefreshCommand { get; }
		public async Task RefreshDataAsync()
		{
			ShowBusy(VigilLocalization.GetString("IDS_PLEASE_WAIT", "Please Wait"));
			ZentaDex.Net.VigilConnect.VigilConnectDeviceStatus status = await ZentaDex.Net.VigilConnect.GetDeviceStatus(MacAddress);
			CloseBusy();

			// When no status comes back, every displayed value keeps what it held before the
			// refresh.
			if (status != null)
			{
				InternalIP = status.InternalIP;
				ExternalIP = status.ExternalIP;
				// Only a flag equal to 1 counts as on; any other value, not just 0, shows "Not
				// available" or "No".
				DirectConnectionStatus = status.DataOnline == 1 ? "Connected" : "Not available";
				RelayConnectionStatus = status.TcpOnline == 1 ? "Connected" : "Not available";
				HTTPDirectConnection = status.HttpOnline == 1 ? "Connected" : "Not available";
				UDPEnabled = status.UdpEnabled == 1 ? "Yes" : "No";
				TryDirectConnectionFirst = status.TryDirect == 1 ? "Yes" : "No";
				AllowP2PConnection = status.AllowUdt == 1 ? "Yes" : "No";
				// A limit of 0 shows "Unlimited"; any other value is shown as the number itself.
				MaxLiveStreamMinutes = status.MaxLiveMinutes == 0 ? "Unlimited" : status.MaxLiveMinutes.ToString();
				ServerAddress = status.RelayAddress;
				ServerPort = status.RelayPort.ToString();
				ServerGroup = status.RelayGroup.ToString();

				// Dividing by 1024.0 keeps the fraction. For example 53248 gives 52.000, which is
				// above 50 and shows the warning, while 51200 gives exactly 50.000 and does not.
				var usage = status.RelayDataUsage / 1024.0;
				RelayDataUsage = usage.ToString("F3");
				HighDataUsageWarningVisible = usage > 50;

				if (HighDataUsageWarningVisible)
				{
					// Relay group 4 selects the wording that says restricted mode is already in
					// effect; any other group gets the wording that warns it could be.
					var typeMsg = status.RelayGroup == 4
						? "Relay server bandwidth over usage detected! The NVR is currently operating in restricted mode."
						: "Relay server bandwidth over usage detected!";

					var instructions = status.RelayGroup == 4
						? "Please configure your NVR network settings correctly to restore normal operation."
						: "Please configure your NVR network settings to avoid the NVR being placed into restricted mode.";

					// The text is written only when the warning is visible; otherwise it keeps its
					// last value, hidden.
					HighDataUsageWarningText = typeMsg + "\r\n" + instructions;
				}
			}

		}
	}
}
