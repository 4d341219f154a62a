/*
 * Backs the advanced Vigil Connect port dialog, where ports are either mapped through UPnP or
 * given external mappings by hand. The view model edits the object returned by settings.Clone(),
 * exposed as Settings, and takes the device's port numbers and enabled states from the
 * VigilIPPortSettings it is given. UPnP and Manual are two views of the one ManualPorts flag. Each
 * *PortAvailable property combines that flag with the port's enabled state, so a field is editable
 * only in manual mode and only for an enabled port. OnOK sets OK before closing, and OnCancel
 * closes without it.
 */
using Vigil.Avalonia.ViewModels;
using Vigil.Localization;
using ZentaDex.Settings.Configuration;
using ZentaDex.Settings.Configuration.ServerSettings;

namespace ZentaDex.Settings.UI.ViewModels
{
    public class VigilConnectAdvancedSettingsWindowViewModel : ViewModelBase
    {
        /// <summary>
        /// Assigned once in the constructor through the private setter; every edit made through
        /// this view model lands in this object.
        /// </summary>
        public ZentaDex.Settings.Configuration.ServerSettings.VigilConnectConfiguration Settings { get; private set; }
        /// <summary>
        /// Read-only source for the *PortEnabled and *Port properties; nothing in this class writes
        /// to it.
        /// </summary>
        private readonly VigilIPPortSettings ipPortSettings;


        public VigilConnectAdvancedSettingsWindowViewModel(ZentaDex.Settings.Configuration.ServerSettings.VigilConnectConfiguration settings, VigilIPPortSettings ipPortSettings, 
			bool uPnPSupported, bool chatSupported)
        {
			// Settings holds the clone, not the caller's object, and the ManualPorts override
			// below is applied to the clone.
			Settings = settings.Clone();
            this.ipPortSettings = ipPortSettings;
			UPnPSupported = uPnPSupported;
            ChatPortSupported = chatSupported;

            // If uPnP is not supported then it MUST be manually configured
            if (!uPnPSupported)
            {
                Settings.ManualPorts = true;
            }
		}

        /// <summary>
        /// Return the text that describes whether or not uPnP is supported.
        /// </summary>
        public string UPnPSupportText
        {
            get
            {
                var text = "";
                // Chooses between two localized strings by UPnPSupported alone.
                if (UPnPSupported)
                {
                    text = VigilLocalization.GetString("IDS_UPNP_SUPPORTED", "UPnP supported. You can use UPnP to Configure your router or manually enter the port mapping into your router settings.");
                }
                else
                {
                    text = VigilLocalization.GetString("IDS_UPNP_NOT_SUPPORTED", "UPnP not supported. You must manually enter the port mapping into your router settings.");
                }

                return text;
            }
        }

        /// <summary>
        /// Checks to see if uPnP is supported.
        /// </summary>
        public bool UPnPSupported { get; private set; }

        /// <summary>
        /// Return true if the ports should be mapped using uPnP.
        /// </summary>
        public bool UPnP
        {
            get
            {
                return !Settings.ManualPorts;
            }
            set
            {
                // Writes the inverted value into the same flag Manual uses, so UPnP and Manual
                // always read as opposites.
                Settings.ManualPorts = !value;
            }
        }

        /// <summary>
        /// Return true if the manual port fields should be enabled.
        /// </summary>
        public bool Manual
        {
            get
            {
                return Settings.ManualPorts;
            }
            set
            {
                Settings.ManualPorts = value;
                // The *PortAvailable getters derive from ManualPorts, so RefreshUI follows the
                // change to update fields that depend on the mode.
                RefreshUI();
            }
        }

        /// <summary>
        /// If this is true, the chat port should be editable
        /// </summary>
        public bool ChatPortSupported { get; private set; }

        public bool DataPortEnabled
        {
            get
            {
                // The *PortEnabled group passes through the device's enabled state whatever the
                // mapping mode; the *PortAvailable group below adds the mode.
                return (ipPortSettings.DataPortEnabled);
            }
        }

        public bool LivePortEnabled
        {
            get
            {
                return (ipPortSettings.LivePortEnabled);
            }
        }

        public bool PlaybackPortEnabled
        {
            get
            {
                return (ipPortSettings.PlaybackPortEnabled);
            }
        }

        public bool RemoteUpdatePortEnabled
        {
            get
            {
                return (ipPortSettings.RemoteUpdatePortEnabled);
            }
        }

        public bool CameraControlPortEnabled
        {
            get
            {
                return (ipPortSettings.CameraControlPortEnabled);
            }
        }

        public bool RemoteRegisterPortEnabled
        {
            get
            {
                return (ipPortSettings.RemoteRegisterPortEnabled);
            }
        }

        public bool SmartSearchPortEnabled
        {
            get
            {
                return (ipPortSettings.SmartSearchPortEnabled);
            }
        }

        public bool ChatPortEnabled
        {
            get
            {
                return (ipPortSettings.ChatPortEnabled);
            }
        }

        public bool HTTPPortEnabled
        {
            get
            {
                return (ipPortSettings.HTTPPortEnabled);
            }
        }

        public bool DataPortAvailable
        {
            get
            {
                // Both must hold. For example, with ManualPorts true but DataPortEnabled false the
                // data field stays disabled, and with UPnP selected every field is disabled
                // whatever the device reports.
                return Settings.ManualPorts && ipPortSettings.DataPortEnabled;
            }
        }

        public bool LivePortAvailable
        {
            get
            {
                return Settings.ManualPorts && ipPortSettings.LivePortEnabled;
            }
        }

        public bool PlaybackPortAvailable
        {
            get
            {
                return Settings.ManualPorts && ipPortSettings.PlaybackPortEnabled;
            }
        }

        public bool RemoteUpdatePortAvailable
        {
            get
            {
                return Settings.ManualPorts && ipPortSettings.RemoteUpdatePortEnabled;
            }
        }

        public bool CameraControlPortAvailable
        {
            get
            {
                return Settings.ManualPorts && ipPortSettings.CameraControlPortEnabled;
            }
        }

        public bool RemoteRegisterPortAvailable
        {
            get
            {
                return Settings.ManualPorts && ipPortSettings.RemoteRegisterPortEnabled;
            }
        }

        public bool SmartSearchPortAvailable
        {
            get
            {
                return Settings.ManualPorts && ipPortSettings.SmartSearchPortEnabled;
            }
        }

        public bool ChatPortAvailable
        {
            get
            {
                return Settings.ManualPorts && ipPortSettings.ChatPortEnabled;
            }
        }

        public bool HTTPPortAvailable
        {
            get
            {
                return Settings.ManualPorts && ipPortSettings.HTTPPortEnabled;
            }
        }

        public int DataPort
        {
            get
            {
                // Internal port numbers come straight from ipPortSettings and cannot be set here;
                // only the external mappings below are editable.
                return (ipPortSettings.DataPort);
            }
        }

        public int LivePort
        {
            get
            {
                return (ipPortSettings.LivePort);
            }
        }

        public int PlaybackPort
        {
            get
            {
                return (ipPortSettings.PlaybackPort);
            }
        }

        public int RemoteUpdatePort
        {
            get
            {
                return (ipPortSettings.RemoteUpdatePort);
            }
        }

        public int CameraControlPort
        {
            get
            {
                return (ipPortSettings.CameraControlPort);
            }
        }

        public int RemoteRegisterPort
        {
            get
            {
                return (ipPortSettings.RemoteRegisterPort);
            }
        }

        public int SmartSearchPort
        {
            get
            {
                return (ipPortSettings.SmartSearchPort);
            }
        }

        public int ChatPort
        {
            get
            {
                return (ipPortSettings.ChatPort);
            }
        }

        public int HTTPPort
        {
            get
            {
                return (ipPortSettings.HTTPPort);
            }
        }

        public int DataPortMap
        {
            // Each mapping property reads and writes one fixed key of ManualPortMappings in the
            // cloned Settings. The nine keys used, from "Data" to "HTTP", are the names the
            // mapping entries are stored under.
            get { return Settings.ManualPortMappings["Data"]; }
            set { Settings.ManualPortMappings["Data"] = value; }
        }

        public int LivePortMap
        {
            get { return Settings.ManualPortMappings["Live"]; }
            set { Settings.ManualPortMappings["Live"] = value; }
        }

        public int PlaybackPortMap
        {
            get { return Settings.ManualPortMappings["Playback"]; }
            set { Settings.ManualPortMappings["Playback"] = value; }
        }

        public int RemoteUpdatePortMap
        {
            get { return Settings.ManualPortMappings["RemoteUpdate"]; }
            set { Settings.ManualPortMappings["RemoteUpdate"] = value; }
        }

        public int CameraControlPortMap
        {
            get { return Settings.ManualPortMappings["CameraControl"]; }
            set { Settings.ManualPortMappings["CameraControl"] = value; }
        }

        public int RemoteRegisterPortMap
        {
            get { return Settings.ManualPortMappings["RemoteRegister"]; }
            set { Settings.ManualPortMappings["RemoteRegister"] = value; }
        }

        public int SmartSearchPortMap
        {
            get { return Settings.ManualPortMappings["SmartSearch"]; }
            set { Settings.ManualPortMappings["SmartSearch"] = value; }
        }

        public int ChatPortMap
        {
            get { return Settings.ManualPortMappings["Chat"]; }
            set { Settings.ManualPortMappings["Chat"] = value; }
        }

        public int HTTPPortMap
        {
            get { return Settings.ManualPortMappings["HTTP"]; }
            set { Settings.ManualPortMappings["HTTP"] = value; }
        }

        public void OnOK()
        {
            // OK is set before Close so the result is already in place when the window closes;
            // OnCancel leaves it unset.
            OK = true;
            Close();
        }

        public void OnCancel()
        {
            Close();
        }
	}
}
