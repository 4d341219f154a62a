/*
 * Backs the dialog that edits one network interface, held in the Clone() of the given interface.
 * Each editable property writes through to NetInterface, trimming text, and calls RefreshUI so
 * that SettingsValid is read again. That getter both answers whether the settings are acceptable
 * and stores the first problem in Error for display. DHCP and UsingCustomDNS are linked: switching
 * DHCP flips custom DNS, and leaving custom DNS clears both DNS fields. OnOK trims the name and
 * moves a lone secondary DNS into the primary slot before setting OK and closing.
 */
using ReactiveUI;

using ZentaDex.Settings.Configuration.OS;
using ZentaDex.Settings.UI.Utils;

using Vigil.Localization;

using Vigil.Avalonia.ViewModels;

namespace ZentaDex.Settings.UI.ViewModels;
public class EditNetworkInterfaceWindowViewModel: ViewModelBase
{
    public EditNetworkInterfaceWindowViewModel(NetworkInterface netInterface, bool isNameEditable = true)
    {
        NetInterface = netInterface.Clone();
        IsNameEditable = isNameEditable;
    }

    public NetworkInterface NetInterface { get; private set; }
    public bool IsNameEditable { get; }

    /// <summary>
    /// Checks run in order and stop at the first failure, so Error holds only that first message. A
    /// full pass resets Error to "".
    /// </summary>
    public bool SettingsValid
    {
        get
        {
            if (string.IsNullOrWhiteSpace(Name))
            {
                Error = VigilLocalization.GetString("IDS_NAME_IS_EMPTY", "Name is empty.");
                return false;
            }

            bool usingDNSSettings = false;

            // With DHCP, addresses come from the network, and only custom DNS needs input: at
            // least one of the two DNS servers must be filled in.
            if (DHCP)
            {
                if (UsingCustomDNS)
                {
                    if (string.IsNullOrWhiteSpace(PrimaryDNS) && string.IsNullOrWhiteSpace(SecondaryDNS))
                    {
                        Error = VigilLocalization.GetString("IDS_DNS_REQUIRED", "DNS required.");
                        return false;
                    }

                    usingDNSSettings = true;
                }
            }
            else
            {
                // Static addressing needs a valid IP and subnet mask. The gateway may be blank,
                // but if it is given it must be a valid IP.
                if (string.IsNullOrWhiteSpace(IPAddress))
                {
                    Error = VigilLocalization.GetString("IDS_IP_ADDRESS_IS_EMPTY", "IP address is empty.");
                    return false;
                }
                else if (!NetworkUtil.IsValidIP(IPAddress))
                {
                    Error = VigilLocalization.GetString("IDS_INVALID_IP_ADDRESS_SHORT", "Invalid IP address.");
                    return false;
                }

                if (string.IsNullOrWhiteSpace(SubnetMask))
                {
                    Error = VigilLocalization.GetString("IDS_SUBNET_MASK_EMPTY", "Subnet mask is empty.");
                    return false;
                }
                else if (!NetworkUtil.IsValidNetmask(SubnetMask))
                {
                    Error = VigilLocalization.GetString("IDS_INVALID_SUBNET_MASK", "Invalid subnet mask.");
                    return false;
                }

                if (!string.IsNullOrWhiteSpace(Gateway) && !NetworkUtil.IsValidIP(Gateway))
                {
                    Error = VigilLocalization.GetString("IDS_DEFAULT_GATEWAY_INVALID", "Default gateway is invalid.");
                    return false;
                }

                // A static setup may still list DNS servers, so they are validated below in the
                // same way as custom DNS.
                usingDNSSettings = true;
            }

            if (usingDNSSettings)
            {
                // Blank DNS fields pass. Only non-blank values must be valid IPs, and the primary
                // is checked before the secondary.
                if (!string.IsNullOrWhiteSpace(NetInterface.PrimaryDNS) && !NetworkUtil.IsValidIP(NetInterface.PrimaryDNS))
                {
                    Error = VigilLocalization.GetString("IDS_PREFERRED_DNS_IS_INVALID", "Preferred DNS is invalid.");
                    return false;
                }
                else if (!string.IsNullOrWhiteSpace(NetInterface.SecondaryDNS) && !NetworkUtil.IsValidIP(NetInterface.SecondaryDNS))
                {
                    Error = VigilLocalization.GetString("IDS_ALTERNATE_DNS_IS_INVALID", "Alternate DNS is invalid.");
                    return false;
                }
            }

            Error = "";
            return true;
        }
    }

    private string error = "";
    public string Error
    {
        get => error;
        set => this.RaiseAndSetIfChanged(ref error, value);
    }

    public string Description => NetInterface.Description;

    public string Name
    {
        get => NetInterface.Name;
        set
        {
            NetInterface.Name = value;
            RefreshUI("SettingsValid");
        }
    }

    public bool DHCP
    {
        get => NetInterface.DHCP;
        set
        {
            NetInterface.DHCP = value;
            // Turning DHCP on turns custom DNS off, which clears both DNS fields. Turning DHCP off
            // turns custom DNS on, so the DNS fields stay usable with a static address.
            UsingCustomDNS = !value;
            RefreshUI();
            RefreshUI("DNSAvailable");
        }
    }

    public bool Unmanaged
    {
        get => NetInterface.Unmanaged;
        set => NetInterface.Unmanaged = value;
    }

    public string IPAddress
    {
        get => NetInterface.IPAddress;
        set
        {
            NetInterface.IPAddress = value.Trim();
            RefreshUI("SettingsValid");
        }
    }

    public string SubnetMask
    {
        get => NetInterface.SubnetMask;
        set
        {
            NetInterface.SubnetMask = value.Trim();
            RefreshUI("SettingsValid");
        }
    }

    public string Gateway
    {
        get => NetInterface.Gateway;
        set
        {
            NetInterface.Gateway = value.Trim();
            RefreshUI("SettingsValid");
        }
    }

    public bool UsingCustomDNS
    {
        get => NetInterface.UsingCustomDNS;
        set
        {
            NetInterface.UsingCustomDNS = value;

            if (!value)
            {
                PrimaryDNS = "";
                SecondaryDNS = "";
            }

            RefreshUI();
            RefreshUI("DNSAvailable");
            RefreshUI("SettingsValid");
        }
    }

    /// <summary>
    /// The DNS fields are editable for a static address, or when DHCP is combined with custom DNS.
    /// </summary>
    public bool DNSAvailable => NetInterface.DHCP == false || NetInterface.UsingCustomDNS;

    public string PrimaryDNS
    {
        get => NetInterface.PrimaryDNS;
        set
        {
            NetInterface.PrimaryDNS = value.Trim();
            RefreshUI("PrimaryDNS");
            RefreshUI("SettingsValid");
        }
    }

    public string SecondaryDNS
    {
        get => NetInterface.SecondaryDNS;
        set
        {
            NetInterface.SecondaryDNS = value.Trim();
            RefreshUI("SecondaryDNS");
            RefreshUI("SettingsValid");
        }
    }

    public void OnOK()
    {
        NetInterface.Name = NetInterface.Name.Trim();

        if (string.IsNullOrWhiteSpace(NetInterface.PrimaryDNS))
        {
            NetInterface.PrimaryDNS = NetInterface.SecondaryDNS;
            NetInterface.SecondaryDNS = "";
        }

        OK = true;
        Close();
    }

    public void OnCancel()
    {
        Close();
    }
}
