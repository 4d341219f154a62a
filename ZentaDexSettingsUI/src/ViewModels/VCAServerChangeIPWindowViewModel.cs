/*
 * Edits the IPv4 settings of one network device on a VCA server and sends the network
 * configuration back when the user confirms. The constructor picks the device's ipv4 entry out of
 * vcaNetwork by netDeviceId and keeps its current address in originalIP. The editable properties
 * read and write that entry and raise SettingsValid, whose getter also fills Error with the first
 * failing check. OnOK closes the window only when SaveNetworkSettings passes validation and the
 * optional network warning, and the server call succeeds.
 */
using Avalonia.Media;
using ReactiveUI;
using System;
using System.Threading.Tasks;
using Vigil.Avalonia.ViewModels;
using static Vigil.Avalonia.VigilMessageBox;
using Vigil.Localization;
using ZentaDex.Settings.Support;
using ZentaDex.Settings.UI.Utils;

namespace ZentaDex.Settings.UI.ViewModels;

/// <summary>
/// Server change IP address window.
/// </summary>
public class VCAServerChangeIPWindowViewModel : ViewModelBase
{
    public VCAServerChangeIPWindowViewModel(VCANetwork vcaNetwork, string netDeviceId, int port, string username, string password, string? vigilIP, string? vigilSubnet, ZentaDexService serverService)
    {
        this.vcaNetwork = vcaNetwork;
        this.netDeviceId = netDeviceId;
        this.port = port;
        this.username = username;
        this.password = password;
        ZentaDexIP = vigilIP!;
        ZentaDexSubnetMask = vigilSubnet!;
        this.serverService = serverService;

        vcaIPV4 = vcaNetwork.devices[netDeviceId].ipv4;
        originalIP = vcaIPV4.address;
        // Padding dns_servers to two entries keeps the DNS1 and DNS2 indexes valid when the device
        // reports fewer servers. The blank entries pass validation.
        while (vcaIPV4.dns_servers.Count < 2)
            vcaIPV4.dns_servers.Add("");
    }

    private readonly string netDeviceId;
    private readonly VCANetwork vcaNetwork;
    private readonly int port;
    private readonly string username;
    private readonly string password;
    private readonly ZentaDexService serverService;
    private readonly VCAIPv4 vcaIPV4;
    private readonly string originalIP;

    private string error = "";

    /// <summary>
    /// Returns false and leaves the window open when validation fails, the user declines the
    /// network warning, or the server update fails.
    /// </summary>
    private async Task<bool> SaveNetworkSettings()
    {
        if (!SettingsValid)
            return false;

        // Check to see if the new network settings will be the same as ZentaDex; it isn't a necessity, but it's a good warning.
        if (Netmask != ZentaDexSubnetMask || !NetworkUtil.IsSameNetwork(vcaIPV4.address, ZentaDexIP, Netmask))
        {
            // The warning appears when the mask differs from ZentaDexSubnetMask, or when
            // NetworkUtil.IsSameNetwork reports the address and ZentaDexIP on different networks
            // under that mask. Answering Yes continues with the save.
            string msg = VigilLocalization.GetString("IDS_DEVICE_CONFIG_NOT_SERVER_NETWORK", "This configuration will not place the device on the same network as ZentaDex. Continue anyway?");
            if (await Prompt(msg, null, Icon.Warning, Buttons.YesNo) != Result.Yes)
                return false;
        }

        ShowBusy(VigilLocalization.GetString("IDS_PLEASE_WAIT", "Please Wait", false, true));
        // The request is addressed to originalIP, captured in the constructor before any edits,
        // rather than to the address being entered.
        bool ok = await serverService.UpdateVCAServerNetwork(originalIP, port, username, password, vcaNetwork);
        CloseBusy();
        if (!ok)
        {
            await Prompt(VigilLocalization.GetString("IDS_FAIL_UPDATE_DEVICE_NET_SETTINGS", "Failed to update network settings on the device."), null, Icon.Error);
            return false;
        }
        return true;
    }

    public bool SettingsValid
    {
        get
        {
            // Validate the settings, all fields. Allow blank fields for some items (DNS servers are allowed to be empty).
            if (!DHCP)
            {
                // With DHCP on, none of these checks run and the settings count as valid. The
                // setters trim input, so a blank entry reaches these checks as an empty string.
                // Checks stop at the first failure, so Error names one problem at a time.
                if (String.IsNullOrWhiteSpace(IPAddress))
                {
                    Error = VigilLocalization.GetString("IDS_IP_ADDRESS_IS_EMPTY", "IP address is empty.");
                    return false;
                }

                if (!NetworkUtil.IsValidIP(IPAddress))
                {
                    Error = VigilLocalization.GetString("IDS_INVALID_IP_ADDRESS_SHORT", "Invalid IP address.");
                    return false;
                }

                if (String.IsNullOrEmpty(Netmask))
                {
                    Error = VigilLocalization.GetString("IDS_SUBNET_MASK_EMPTY", "Subnet mask is empty.");
                    return false;
                }

                if (!NetworkUtil.IsValidNetmask(Netmask))
                {
                    Error = VigilLocalization.GetString("IDS_INVALID_SUBNET_MASK", "Invalid subnet mask.");
                    return false;
                }

                if (String.IsNullOrWhiteSpace(Gateway))
                {
                    Error = VigilLocalization.GetString("IDS_DEFAULT_GATEWAY_EMPTY", "Default gateway is empty.");
                    return false;
                }

                if (!NetworkUtil.IsValidIP(Gateway))
                {
                    Error = VigilLocalization.GetString("IDS_DEFAULT_GATEWAY_INVALID", "Default gateway is invalid.");
                    return false;
                }
                // DNS entries are optional: a blank one passes, and only a non-blank one must be a
                // valid IP. Both entries share one message.
                if (!String.IsNullOrWhiteSpace(DNS1) && !NetworkUtil.IsValidIP(DNS1))
                {
                    Error = VigilLocalization.GetString("IDS_DNS_SERVER_INVALID", "DNS server is invalid.");
                    return false;
                }

                if (!String.IsNullOrWhiteSpace(DNS2) && !NetworkUtil.IsValidIP(DNS2))
                {
                    Error = VigilLocalization.GetString("IDS_DNS_SERVER_INVALID", "DNS server is invalid.");
                    return false;
                }
            }
            // Clearing Error on success removes the message left by an earlier failing check.
            Error = "";
            return true;
        }
    }

    /// <summary>Gateway and DNS are always validated for a VCA server, so they are always shown.</summary>
    public bool IsCpro => true;
    public String ZentaDexIP { get; private set; }
    public String ZentaDexSubnetMask { get; private set; }
    public string IPAddress
    {
        get => vcaIPV4.address;
        set
        {
            vcaIPV4.address = value.Trim();
            this.RefreshUI(nameof(SettingsValid));
        }
    }
    public string Netmask
    {
        get => vcaIPV4.subnet;
        set
        {
            vcaIPV4.subnet = value.Trim();
            this.RefreshUI(nameof(SettingsValid));
        }
    }
    public string Gateway
    {
        get => vcaIPV4.gateway;
        set
        {
            vcaIPV4.gateway = value.Trim();
            this.RefreshUI(nameof(SettingsValid));
        }
    }
    public string DNS1
    {
        get => vcaIPV4.dns_servers[0];
        set
        {
            vcaIPV4.dns_servers[0] = value.Trim();
            this.RefreshUI(nameof(SettingsValid));
        }
    }
    public string DNS2
    {
        get => vcaIPV4.dns_servers[1];
        set
        {
            vcaIPV4.dns_servers[1] = value.Trim();
            this.RefreshUI(nameof(SettingsValid));
        }
    }
    public bool DHCP
    {
        get => vcaIPV4.method == "auto";
        set
        {
            vcaIPV4.method = (value) ? "auto" : "manual";
            // RefreshUI is called here without a property name, unlike the field setters, because
            // toggling DHCP changes which checks SettingsValid applies.
            this.RefreshUI();
        }
    }
    public string Error
    {
        get => error;
        set => this.RaiseAndSetIfChanged(ref error, value);
    }

    public async void OnOK()
    {
        if (await SaveNetworkSettings())
        {
            // OK is set only after the save succeeded, so a caller reading it knows the server
            // update reported success.
            OK = true;
            Close();
        }
    }
    public void OnCancel() => Close();
}
