/*
 * Backs the email, media-drive and OS sections of the settings window. Most properties read and
 * write the shared `settings` object directly. Each change calls SetDirty to mark unsaved edits,
 * and calls RefreshUI with property names so bindings re-read values that are computed from other
 * fields. Edit commands open a modal dialog with ShowDialog and apply its result only when the
 * dialog's OK is true. They then rebuild the bound grid collections through
 * InitializeEmailOverview, InitializeMediaDrives or InitializeOSSettings. `caps` supplies server
 * capabilities such as drives, licensing, time zones and platform, and `server` carries remote
 * calls such as TestEmail.
 */
using Avalonia.Controls;
using Avalonia.Media.Imaging;
using ReactiveUI;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reactive;
using System.Security.Cryptography;
using Vigil.Avalonia;
using Vigil.Avalonia.ViewModels;
using Vigil.Localization;
using ZentaDex.Net;
using ZentaDex.Settings.Capabilities;
using ZentaDex.Settings.Configuration;
using ZentaDex.Settings.Configuration.EmailOverview;
using ZentaDex.Settings.Configuration.MediaDrives;
using ZentaDex.Settings.Configuration.OS;
using ZentaDex.Settings.Support;
using System.Text;

namespace ZentaDex.Settings.UI.ViewModels
{
    public partial class SettingsWindowViewModel : ViewModelBase
    {
        /// <summary>
        /// Checking Google OAuth2 switches SMTPAuthType to Google and copies the stored Google
        /// client ID and secret into the SMTP user and password fields, so the same text boxes now
        /// show the OAuth credentials. Assigning false does nothing here; the mode only leaves
        /// Google when another mode's setter assigns a different SMTPAuthType.
        /// </summary>
        public bool GoogleOAuth2SMTPEnabled
        {
            get => settings.EmailOverview.SMTPAuthType == VigilEmailSMTPAuthType.OAuth2_Google;
            set 
            {
                if (value)
                {
                    settings.EmailOverview.SMTPAuthType = VigilEmailSMTPAuthType.OAuth2_Google;
                    // value is always true inside this branch, so choosing an OAuth mode always
                    // turns SMTP authentication on.
                    SMTPAuthenticationRequired = value;
                    SMTPPassword = settings.EmailOverview.GoogleClientSecret;
                    SMTPUser = settings.EmailOverview.GoogleClientID;
                    SetDirty();
                    // UserName, Password, IsVisible and the other mode flags are all computed from
                    // SMTPAuthType, so their bindings must be told to re-read after the switch.
                    RefreshOutGoingEmailConfigurationUIs();
                }
            }
        }
        /// <summary>
        /// Label for the user field, read by the view. Both OAuth2 modes show "Client ID:" and
        /// every other mode shows "User Name:". It only updates on screen when
        /// RefreshOutGoingEmailConfigurationUIs raises its name.
        /// </summary>
        public string UserName
        {
            get => (GoogleOAuth2SMTPEnabled || OutlookOAuth2SMTPEnabled) ? 
                VigilLocalization.GetString("IDS_CLIENTID", "Client ID") + ":" :
                VigilLocalization.GetString("IDS_USER_NAME", "User Name") + ":";
        }
        /// <summary>
        /// Label for the password field. Both OAuth2 modes show "Client Secret:" and every other
        /// mode shows "Password:".
        /// </summary>
        public string Password
        {
            get => (GoogleOAuth2SMTPEnabled || OutlookOAuth2SMTPEnabled) ?
                VigilLocalization.GetString("IDS_CLIENT_SECRET", "Client Secret") + ":" :
                VigilLocalization.GetString("IDS_PASSWORD", "Password") + ":";
        }

        /// <summary>
        /// Mirrors GoogleOAuth2SMTPEnabled for Outlook, copying the stored Outlook client ID and
        /// secret into the SMTP user and password fields. Assigning false is ignored.
        /// </summary>
        public bool OutlookOAuth2SMTPEnabled
        {
            get => settings.EmailOverview.SMTPAuthType == VigilEmailSMTPAuthType.OAuth2_Outlook;
            set
            {
                if (value)
                {
                    settings.EmailOverview.SMTPAuthType = VigilEmailSMTPAuthType.OAuth2_Outlook;
                    SMTPAuthenticationRequired = value;
                    SMTPPassword = settings.EmailOverview.OutlookClientSecret;
                    SMTPUser = settings.EmailOverview.OutlookClientID;
                    SetDirty();
                    RefreshOutGoingEmailConfigurationUIs();
                }
            }
        }

        /// <summary>
        /// Raises change notifications for every property that depends on the auth mode or the
        /// credential fields. A new bound property computed from SMTPAuthType must be added to this
        /// list, or it keeps showing its old value after a mode switch.
        /// </summary>
        private void RefreshOutGoingEmailConfigurationUIs()
        {
            RefreshUI("IsVisible");
            RefreshUI("UserName");
            RefreshUI("Password");
            RefreshUI("OutlookOAuth2SMTPEnabled");
            RefreshUI("GoogleOAuth2SMTPEnabled");
            RefreshUI("BasicSMTPEnabled");
            RefreshUI("SMTPPassword");
            RefreshUI("SMTPUser");
            RefreshUI("SMTPTenantID");
            RefreshUI("IsGetAccessTokenButtonVisible");
            RefreshUI("CanTestEmail");
        }

        /// <summary>
        /// True only in basic SMTP mode. For example, with Google OAuth2 selected it is false even
        /// if BasicSMTPEnabled also reads true.
        /// </summary>
        public bool IsVisible
        {
            get => (!GoogleOAuth2SMTPEnabled && !OutlookOAuth2SMTPEnabled && BasicSMTPEnabled);
        }

        #region Email Settings

        /// <summary>
        /// Read-only so bindings stay attached to the same collection instance that
        /// InitializeEmailOverview fills.
        /// </summary>
        public ObservableCollection<EmailMasterListGridItem> EmailMasterListGridItems
        {
            get => emailMasterListGridItems;
        }

        public EmailMasterListGridItem SelectedEmailMasterListItem
        {
            get => selectedEmailMasterListItem;
            set
            {
                // Setting the selection also raises EmailMasterListItemSelected, so edit and
                // delete commands bound to it enable and disable with the selection.
                this.RaiseAndSetIfChanged(ref selectedEmailMasterListItem, value);
                RefreshUI("EmailMasterListItemSelected");
            }
        }

        public bool EmailMasterListItemSelected => selectedEmailMasterListItem != null;

        public ObservableCollection<EmailRecipientGridItem> EmailRecipientGridItems
        {
            get => emailRecipientGridItems;
        }

        public EmailRecipientGridItem SelectedEmailRecipientItem
        {
            get => selectedEmailRecipientItem;
            set
            {
                // Raises EmailRecipientItemSelected for the same reason as the master-list
                // selection.
                this.RaiseAndSetIfChanged(ref selectedEmailRecipientItem, value);
                RefreshUI("EmailRecipientItemSelected");
            }
        }

        public bool EmailRecipientItemSelected => selectedEmailRecipientItem != null;

        /// <summary>
        /// Opens the address dialog with an empty address. The address is added only when the
        /// dialog returns OK and the exact string is not already in the master list. A duplicate is
        /// dropped silently, without marking the settings dirty.
        /// </summary>
        public async void OnAddMasterListItem()
        {
            EmailAddressWindowViewModel context = new EmailAddressWindowViewModel("");
            await ShowDialog(context);
            if (context.OK)
            {
                if (!settings.EmailOverview.EmailMasterList.Contains(context.Address))
                {
                    settings.EmailOverview.EmailMasterList.Add(context.Address);
                    SetDirty();
                    // Rebuilds the grid items from settings instead of inserting one row, so the
                    // displayed lists always match the model.
                    InitializeEmailOverview();
                }
            }
        }

        public void OnEditMasterListItem()
        {
            EditSelectedEmailMasterListItem();
        }

        /// <summary>
        /// Removes every recipient whose address equals the selected master entry before removing
        /// the entry itself, so no recipient is left pointing at an address missing from the master
        /// list. Matching uses plain string equality, so a recipient address that differs only in
        /// letter case is kept.
        /// </summary>
        public void OnDeleteMasterListItem()
        {
            if (selectedEmailMasterListItem != null)
            {
                settings.EmailOverview.EmailRecipients.RemoveAll(m => m.Address == selectedEmailMasterListItem.Address);
                settings.EmailOverview.EmailMasterList.Remove(selectedEmailMasterListItem.Address);

                SetDirty();
                InitializeEmailOverview();
            }
        }

        public void OnAddEmailRecipientItem()
        {
            EditEmailRecipientItem(null);
        }

        public void OnEditEmailRecipientItem()
        {
            EditSelectedEmailRecipientItem();
        }

        public void OnDeleteEmailRecipientItem()
        {
            if (selectedEmailRecipientItem != null)
            {
                // The recipient is removed by its Settings object reference, so only that exact
                // entry goes, even if another recipient has the same address.
                settings.EmailOverview.EmailRecipients.Remove(selectedEmailRecipientItem.Settings);

                SetDirty();
                InitializeEmailOverview();
            }
        }

        /// <summary>
        /// Asks for a destination address, then sends a test message through the server using the
        /// in-memory settings. Unsaved edits are therefore tested before they are saved. Cancelling
        /// the dialog skips everything.
        /// </summary>
        public async void OnTestEmail()
        {
            EmailAddressWindowViewModel context = new EmailAddressWindowViewModel("");
            await ShowDialog(context);
            if (context.OK)
            {
                ShowBusy(VigilLocalization.GetString("IDS_VESW_INTERNET_CONNECTIVITY_TESTING", "Testing", false, true));

                //Determine which UI is being used.
                string UserStr = "";
                string Password = "";
                // Chooses the credentials by auth mode. Google and Outlook send their stored
                // client ID and secret, and None sends the basic SMTP user and password. Any other
                // SMTPAuthType leaves both strings empty.
                switch (settings.EmailOverview.SMTPAuthType)
                {
                    case VigilEmailSMTPAuthType.OAuth2_Google:
                        UserStr = settings.EmailOverview.GoogleClientID;
                        Password = settings.EmailOverview.GoogleClientSecret;
                        break;
                    case VigilEmailSMTPAuthType.OAuth2_Outlook:
                        UserStr = settings.EmailOverview.OutlookClientID;
                        Password = settings.EmailOverview.OutlookClientSecret;
                        break;
                    case VigilEmailSMTPAuthType.None:
                        UserStr = settings.EmailOverview.SMTPUser;
                        Password = settings.EmailOverview.SMTPPassword;
                        break;
                }

                // The recipient typed into the dialog is context.Address. Sender name and address
                // come from the default email settings.
                ZentaDexService.TestEmailResult result = await server.TestEmail(
                    settings.EmailOverview.SMTPAuthType,
                    settings.EmailOverview.SMTPServerLocation,
                    settings.EmailOverview.SMTPPort,
                    settings.EmailOverview.SMTPSSLRequired,
                    settings.EmailOverview.SMTPTLSRequired,
                    settings.EmailOverview.SMTPAuthenticationRequired,
                    UserStr,
                    Password,
                    settings.EmailOverview.OutlookTenantID,
                    settings.EmailOverview.GoogleRefreshToken,
                    settings.EmailOverview.DefaultEmailFriendlyName,
                    settings.EmailOverview.DefaultEmailAddress,
                    context.Address,
                    "",
                    "",
                    "",
                    "");

                // Closes the busy indicator before either result prompt, so the message box is not
                // shown under it.
                CloseBusy();

                if (result.Success)
                {
                    await Prompt(VigilLocalization.GetString("IDS_TEST_EMAIL_SENT", "The test email message has been sent."),
                        null, VigilMessageBox.Icon.Information, VigilMessageBox.Buttons.OK);
                }
                else
                {
                    string error = VigilLocalization.GetString("IDS_TEST_EMAIL_SEND_ERROR", "There was an error in sending the test email message. Please check your settings and try again.");
                    // Server error details are appended only when they contain non-blank text. For
                    // example, an error "auth failed" yields the generic message, a blank line,
                    // then "Details: auth failed".
                    if (!String.IsNullOrWhiteSpace(result.Error))
                        error += Environment.NewLine + Environment.NewLine + VigilLocalization.GetString("IDS_DETAILS", "Details") +
                            ": " + result.Error;

                    await Prompt(error,
                        null, VigilMessageBox.Icon.Error, VigilMessageBox.Buttons.OK);
                }
            }
        }

        #endregion

        #region Drive Settings

        /// <summary>
        /// Returns the disk whose DriveName is the longest case-insensitive prefix of path. For
        /// example, with drives "/" and "/mnt/data", the path "/mnt/data/video" matches both, and
        /// "/mnt/data" wins with length 9 over 1. Returns null when no drive matches or
        /// caps.DiskDrives is empty.
        /// </summary>
        private VigilDiskDriveCaps FindDrive(string path)
        {
            VigilDiskDriveCaps match = null;
            int longestMatch = 0;

            foreach (VigilDiskDriveCaps cap in caps.DiskDrives)
            {
                if (path.ToLower().StartsWith(cap.DriveName.ToLower()) &&
                     cap.DriveName.Length > longestMatch)
                {
                    match = cap;
                    longestMatch = cap.DriveName.Length;
                }
            }

            return match;
        }

        /// <summary>
        /// Rebuilds the destination grids. Each destination is wrapped with its matching drive,
        /// bucketed by type, sorted by name, and then the observable collections are cleared and
        /// refilled. All three export types share one grid. A destination whose type is not listed
        /// in the switch appears in no grid.
        /// </summary>
        public void InitializeMediaDrives()
        {
            List<DestinationGridItem> videoDests = new List<DestinationGridItem>();
            List<DestinationGridItem> backupDests = new List<DestinationGridItem>();
            List<DestinationGridItem> exportDests = new List<DestinationGridItem>();
            List<DestinationGridItem> AudioDest = new List<DestinationGridItem>();

            foreach (VigilDestination dest in settings.MediaDrives.Destinations)
            {
                DestinationGridItem item = new DestinationGridItem
                {
                    Destination = dest,
                    DriveInfo = FindDrive(dest.RootPath)
                };

                switch (dest.Type)
                {
                    case EnumDestinationType.Video:

                        videoDests.Add(item);
                        break;

                    case EnumDestinationType.Backup:

                        backupDests.Add(item);
                        break;

                    case EnumDestinationType.ExportDisk:
                    case EnumDestinationType.ExportNetwork:
                    case EnumDestinationType.ExportUSB:

                        exportDests.Add(item);
                        break;
                    case EnumDestinationType.Audio:
                        AudioDest.Add(item);
                        break;
                }
            }

            // Sorting uses string.CompareTo, which compares by the current culture.
            videoDests.Sort((a, b) => a.Destination.Name.CompareTo(b.Destination.Name));
            backupDests.Sort((a, b) => a.Destination.Name.CompareTo(b.Destination.Name));
            exportDests.Sort((a, b) => a.Destination.Name.CompareTo(b.Destination.Name));
            AudioDest.Sort((a, b) => a.Destination.Name.CompareTo(b.Destination.Name));

            // The existing collections are cleared and refilled rather than replaced, so views
            // already bound to them keep working.
            videoDestItems.Clear();
            backupDestItems.Clear();
            exportDestItems.Clear();
            AudioDestItems.Clear();

            foreach (var item in videoDests) videoDestItems.Add(item);
            foreach (var item in backupDests) backupDestItems.Add(item);
            foreach (var item in exportDests) exportDestItems.Add(item);
            foreach (var item in AudioDest) audioDestItems.Add(item);
        }

        /// <summary>
        /// Opens the media dialog for an existing destination, or for a new one when dest is null.
        /// The dialog receives the full destination list, the scavenger threshold, caps and the
        /// server. On OK the old object is removed and the dialog's Destination appended, so an
        /// edit becomes a replace. Cancel changes nothing.
        /// </summary>
        private async void EditDestination(VigilDestination dest, EnumDestinationType type)
        {
            MediaControlWindowViewModel context = new MediaControlWindowViewModel(dest,
                type,
                settings.MediaDrives.Destinations,
                settings.ServerSettings.ScavengerThresholdPercentage,
                caps,
                server);
            await ShowDialog(context);
            if (context.OK)
            {
                //Remove the old instance (if there is one)
                if (dest != null)
                    settings.MediaDrives.Destinations.Remove(dest);

                //Add the new instance.
                settings.MediaDrives.Destinations.Add(context.Destination);

                SetDirty();
                // The appended destination lands at the end of the model list, but the rebuild
                // re-sorts the grids by name.
                InitializeMediaDrives();
                // PartitionPriorityEnabled depends on PosReserved across all destinations, which
                // the edit may have changed.
                RefreshUI("PartitionPriorityEnabled");
            }
        }

        public void EditSelectedVideoDestination()
        {
            if (selectedVideoDestItem != null)
                EditDestination(selectedVideoDestItem.Destination, EnumDestinationType.Video);
        }

        public void EditSelectedBackupDestination()
        {
            if (selectedBackupDestItem != null)
                EditDestination(selectedBackupDestItem.Destination, EnumDestinationType.Backup);
        }

        /// <summary>
        /// The edited type comes from the destination itself, since export rows mix three types.
        /// ExportDisk is used only when Destination is null.
        /// </summary>
        public void EditSelectedExportDestination()
        {
            if (selectedExportDestItem != null)
                EditDestination(selectedExportDestItem.Destination,
                    selectedExportDestItem.Destination?.Type ?? EnumDestinationType.ExportDisk);
        }

        public bool CanEditVideoDest => selectedVideoDestItem != null;
        public bool CanEditBackupDest => selectedBackupDestItem != null;
        public bool CanEditExportDest => selectedExportDestItem != null;

        public ObservableCollection<DestinationGridItem> VideoDestItems
        {
            get => videoDestItems;
        }

        public ObservableCollection<DestinationGridItem> BackupDestItems
        {
            get => backupDestItems;
        }

        public ObservableCollection<DestinationGridItem> ExportDestItems
        {
            get => exportDestItems;
        }

        /// <summary>
        /// Each selection setter raises the matching CanEdit property so the edit command's state
        /// follows the selection.
        /// </summary>
        public DestinationGridItem SelectedVideoDestItem
        {
            get => selectedVideoDestItem;
            set
            {
                this.RaiseAndSetIfChanged(ref selectedVideoDestItem, value);
                RefreshUI("CanEditVideoDest");
            }
        }

        public DestinationGridItem SelectedBackupDestItem
        {
            get => selectedBackupDestItem;
            set
            {
                this.RaiseAndSetIfChanged(ref selectedBackupDestItem, value);
                RefreshUI("CanEditBackupDest");
            }
        }

        public DestinationGridItem SelectedExportDestItem
        {
            get => selectedExportDestItem;
            set
            {
                this.RaiseAndSetIfChanged(ref selectedExportDestItem, value);
                RefreshUI("CanEditExportDest");
            }
        }

        /// <summary>
        /// True as soon as any destination has PosReserved above zero. The value is re-evaluated
        /// only when its name is raised after an edit or delete.
        /// </summary>
        public bool PartitionPriorityEnabled
        {
            get => settings.MediaDrives.Destinations.Any(d => d.PosReserved > 0);
        }

        /// <summary>
        /// Shown only when the server's reported version compares lower than 13.10.0.
        /// </summary>
        public bool PartitionPriorityVisible => new VigilVersion(caps.ServerVersion).CompareTo("13.10.0") < 0;

        public bool PartitionPriorityPOS
        {
            get => settings.MediaDrives.PartitionPriorityPOS;
            set
            {
                settings.MediaDrives.PartitionPriorityPOS = value;
                SetDirty();

            }
        }

        /// <summary>
        /// Allows adding a video destination when the licensed instance count is -1, when the
        /// current count is below it, or when a trial exists. For example, a count of 4 with 4
        /// video rows and no trial shows the limit message instead of the dialog.
        /// </summary>
        public void OnAddVideoDest()
        {
            int LicensedCount = caps.Licensing.GetLicenseCount(EnumLicenseModule.Instances);
            if (LicensedCount == -1 || videoDestItems.Count < LicensedCount || caps.Licensing.HasTrial(EnumLicenseModule.Instances))
            {

                EditDestination(null, EnumDestinationType.Video);
            }
            else
            {
                Prompt(VigilLocalization.GetString("IDS_DRIVE_REACH_LIMIT", "The Media Drive limit allowed by the license has been reached. To add media drive to the system, please contact your vendor to extend the license."),
                   null, VigilMessageBox.Icon.Information, VigilMessageBox.Buttons.OK);
            }         
        }

        public void OnEditVideoDest()
        {
            EditSelectedVideoDestination();
        }

        /// <summary>
        /// Refuses to delete the last video destination. Otherwise it asks for confirmation and
        /// removes the item from both the model and the grid collection, without a full rebuild.
        /// </summary>
        public async void OnDeleteVideoDest()
        {
            if (selectedVideoDestItem != null)
            {
                if (videoDestItems.Count == 1)
                {
                    await Prompt(VigilLocalization.GetString("IDS_CANT_DELETE_ONLY_VIDEO_DESTINATION",
                            "Cannot delete the only video storage drive. The Server requires at least one video storage drive to be defined."),
                        null, VigilMessageBox.Icon.Information, VigilMessageBox.Buttons.OK);
                }
                else if (await Prompt(VigilLocalization.GetString("IDS_DELETE_DESTINATION", "Do you really want to delete this destination?"),
                        null, VigilMessageBox.Icon.Warning, VigilMessageBox.Buttons.YesNo) == VigilMessageBox.Result.Yes)
                {
                    settings.MediaDrives.Destinations.Remove(selectedVideoDestItem.Destination);
                    videoDestItems.Remove(selectedVideoDestItem);

                    SetDirty();
                    // Deleting a destination can drop the last PosReserved value, so the partition
                    // flag is re-read.
                    RefreshUI("PartitionPriorityEnabled");
                }
            }
        }

        public void OnAddBackupDest()
        {
            EditDestination(null, EnumDestinationType.Backup);
        }

        public void OnEditBackupDest()
        {
            EditSelectedBackupDestination();
        }

        /// <summary>
        /// Backup deletion has no minimum count, only a Yes/No confirmation.
        /// </summary>
        public async void OnDeleteBackupDest()
        {
            if (selectedBackupDestItem != null)
            {
                if (await Prompt(VigilLocalization.GetString("IDS_DELETE_DESTINATION", "Do you really want to delete this destination?"),
                        null, VigilMessageBox.Icon.Warning, VigilMessageBox.Buttons.YesNo) == VigilMessageBox.Result.Yes)
                {
                    settings.MediaDrives.Destinations.Remove(selectedBackupDestItem.Destination);
                    backupDestItems.Remove(selectedBackupDestItem);

                    SetDirty();
                }
            }
        }

        public void OnAddExportDest()
        {
            EditDestination(null, EnumDestinationType.ExportDisk);
        }

        public void OnEditExportDest()
        {
            EditSelectedExportDestination();
        }

        /// <summary>
        /// The flag goes false if nothing is selected, or if the user answers anything but Yes. The
        /// removal then runs only when both checks passed.
        /// </summary>
        public async void OnDeleteExportDest()
        {
            bool DeleteOkay = selectedExportDestItem != null;

            if (DeleteOkay)
                DeleteOkay = await Prompt(VigilLocalization.GetString("IDS_DELETE_DESTINATION", "Do you really want to delete this destination?"),
                    null, VigilMessageBox.Icon.Warning, VigilMessageBox.Buttons.YesNo) == VigilMessageBox.Result.Yes;

            if (DeleteOkay)
            {
                settings.MediaDrives.Destinations.Remove(selectedExportDestItem.Destination);
                exportDestItems.Remove(selectedExportDestItem);

                SetDirty();
            }
        }

        #endregion

        #region OS Settings

        /// <summary>
        /// Rebuilds the network interface and time zone lists and re-selects the time zone whose ID
        /// matches the settings. The selection field is assigned directly, so no setter side
        /// effects run. It ends up null when no available zone matches. The remaining refreshes
        /// update the DHCP, SSH and RDP toggles from settings.
        /// </summary>
        private void InitializeOSSettings()
        {
            networkInterfaceItems.Clear();
            foreach (var i in settings.OSSettings.NetworkInterfaceSettings)
            {
                networkInterfaceItems.Add(new NetworkInterfaceItem(i));
            }
            RefreshUI("NetworkInterfaceItems");

            timeZoneItems.Clear();
            foreach (VigilTimeZone timeZone in caps.AvailableTimeZones)
            {
                timeZoneItems.Add(new VigilTimeZoneItem(timeZone));
            }
            selectedTimeZoneItem = timeZoneItems.FirstOrDefault(t => t.TimeZone.ID == settings.OSSettings.TimeZoneID);
            RefreshUI("TimeZoneItems");
            RefreshUI("SelectedTimeZoneItem");
            RefreshUI("TimeZoneSupportsDaylightSaving");

            RefreshUI("DHCPFactoryConfig");
            RefreshUI("IsDHCPServerEnabled");
            RefreshUI("IsSSHServerEnabled");
            RefreshUI("IsRDPServerEnabled");
        }

        /// <summary>
        /// Unmanaged interfaces only get an explanation and cannot be edited. For a non-local
        /// server, a connection-loss warning is shown once, and
        /// displayedEditNetworkInterfaceWarning keeps it from repeating on later edits.
        /// </summary>
        public async void EditNetworkInterfaceItem()
        {
            if (CanEditNetworkInterface && selectedNetworkInterfaceItem != null)
            {
                if (selectedNetworkInterfaceItem.Unmanaged)
                {
                    await Prompt(VigilLocalization.GetString("IDS_NIC_NOT_REMOTELY_CONFIGURABLE", 
                        "This interface cannot be remotely configured for one of the following reasons:\n\n" +
                        "- DHCP Server is enabled and it is serving this interface. To enable modification of this interface, disable the DHCP server. " +
                            "This application must be relaunched after enabling or disabling the DHCP server to modify interfaces.\n\n" +
                        "- The interface has been configured in /etc/network/interfaces and is not manageable via Network Manager or is unavailable (down).\n\n" +
                        "Note: when DHCP is re-enabled the POE interface will acquire the predefined 10.17.1.100 static IP."),
                        null, VigilMessageBox.Icon.Exclamation, VigilMessageBox.Buttons.OK);
                }
                else
                {
                    if (!server.IsLocal && !displayedEditNetworkInterfaceWarning)
                    {
                        string message = VigilLocalization.GetString("IDS_CHANGE_NIC_SETTINGS_WARNING", "WARNING: Changing interface settings to parameters incompatible with the network may result " +
                            "in losing connection to this server. Please use caution when making changes.");
                        await Prompt(message, null, VigilMessageBox.Icon.Exclamation, VigilMessageBox.Buttons.OK);
                        displayedEditNetworkInterfaceWarning = true;
                    }

                    // The second argument is true when the server is not Linux.
                    EditNetworkInterfaceWindowViewModel context = new EditNetworkInterfaceWindowViewModel(selectedNetworkInterfaceItem.Interface, !server.IsLinux);

                    await ShowDialog(context);

                    if (context.OK)
                    {
                        // The edited interface replaces the original at the same index. If the
                        // original object is no longer in the list, nothing is replaced, but the
                        // settings are still marked dirty and rebuilt.
                        int index = settings.OSSettings.NetworkInterfaceSettings.IndexOf(selectedNetworkInterfaceItem.Interface);
                        if (index >= 0)
                            settings.OSSettings.NetworkInterfaceSettings[index] = context.NetInterface;

                        SetDirty();
                        InitializeOSSettings();
                    }
                }
            }
        }

        public ObservableCollection<NetworkInterfaceItem> NetworkInterfaceItems
        {
            get => networkInterfaceItems;
        }

        public NetworkInterfaceItem SelectedNetworkInterfaceItem
        {
            get => selectedNetworkInterfaceItem;
            set
            {
                this.RaiseAndSetIfChanged(ref selectedNetworkInterfaceItem, value);
                RefreshUI("CanEditNetworkInterface");
            }
        }

        /// <summary>
        /// Checks only for a selection. Unmanaged interfaces are handled inside
        /// EditNetworkInterfaceItem instead.
        /// </summary>
        public bool CanEditNetworkInterface => selectedNetworkInterfaceItem != null;

        /// <summary>
        /// RDP is offered on non-Linux servers, SSH on Linux, and the DHCP server only on Linux
        /// servers that have PoE.
        /// </summary>
        public bool IsRDPServerAvailable => !caps.IsLinux;

        public bool IsRDPServerEnabled
        {
            get => settings.OSSettings.IsRDPServerEnabled;
            set
            {
                settings.OSSettings.IsRDPServerEnabled = value;
                SetDirty();
            }
        }

        public bool IsSSHServerAvailable => caps.IsLinux;

        public bool IsDHCPServerAvailable => caps.IsLinux && caps.HasPoE;

        /// <summary>
        /// UpdateDHCPChange is async void and is not awaited. It returns at its first prompt, so
        /// the refresh and SetDirty below run before the user answers the lease question.
        /// </summary>
        public bool IsDHCPServerEnabled
        {
            get => settings.OSSettings.IsDHCPServerEnabled;
            set
            {
                settings.OSSettings.IsDHCPServerEnabled = value;
                UpdateDHCPChange(value);
                RefreshUI("CanEditNetworkInterface");
                SetDirty();
            }
        }

        /// <summary>
        /// Default DHCP server state that OnFactoryConfig restores.
        /// </summary>
        public bool IsDHCPServerEnabledByDefault
        {
            get => settings.OSSettings.IsDHCPServerEnabledByDefault;
        }

        /// <summary>
        /// Only an answer of Yes requests factory configuration. No and Cancel both set
        /// DHCPFactoryConfig to false.
        /// </summary>
        public async void OnFactoryConfig()
        {
            string message = VigilLocalization.GetString("IDS_DHCP_FACTORY", "You are about to request factory configuration for the DHCP Server.\n\n" + 
                "Do you want to proceed with it?");

            VigilMessageBox.Result result = await Prompt(message, null, VigilMessageBox.Icon.Exclamation, VigilMessageBox.Buttons.YesNoCancel);

            // DHCPFactoryConfig is set before IsDHCPServerEnabled on purpose. UpdateDHCPChange
            // sees it as true and skips the lease clean-up question.
            DHCPFactoryConfig = (result == VigilMessageBox.Result.Yes);
            if (DHCPFactoryConfig)
            {
                IsDHCPServerEnabled = IsDHCPServerEnabledByDefault;
                RefreshUI("DHCPFactoryConfig");
                SetDirty();
            }
        }

        /// <summary>
        /// Asks about clearing old reservations only when DHCP is being turned on outside a factory
        /// configuration. Yes sets DHCPClearLeases, while No and Cancel clear it. Turning DHCP off
        /// leaves the previous value unchanged.
        /// </summary>
        private async void UpdateDHCPChange(bool on)
        {
            if (on && DHCPFactoryConfig == false)
            {
                string message = VigilLocalization.GetString("IDS_DHCP_SWITCH", "You are about to turn on DHCP Server.\n\n"+
                    "Do you want to clean up all older reserved IP's?\n\n(Yes to clean up, No to preserve)?");

                VigilMessageBox.Result result = await Prompt(message, null, VigilMessageBox.Icon.Exclamation, VigilMessageBox.Buttons.YesNoCancel);
                DHCPClearLeases = (result == VigilMessageBox.Result.Yes);
            }
        }

        /// <summary>
        /// Keeps a view-model copy in _DHCPFactoryConfig and mirrors each assignment into settings.
        /// The getter reads only the local copy.
        /// </summary>
        public bool DHCPFactoryConfig
        {
            get => _DHCPFactoryConfig;
            set
            {
                _DHCPFactoryConfig = value;
                settings.OSSettings.DHCPFactoryConfig = value;
                SetDirty();
            }
        }

        /// <summary>
        /// Stored the same way as DHCPFactoryConfig, as a local field mirrored into settings.
        /// </summary>
        public bool DHCPClearLeases
        {
            get => _DHCPClearLeases;
            set
            {
                _DHCPClearLeases = value;
                settings.OSSettings.DHCPClearLeases = value;
                SetDirty();
            }
        }

        public bool IsSSHServerEnabled
        {
            get => settings.OSSettings.IsSSHServerEnabled;
            set
            {
                settings.OSSettings.IsSSHServerEnabled = value;
                SetDirty();
            }
        }

        /// <summary>
        /// Reads true when either NTP or NetTime sync is on. Turning sync on from off enables NTP
        /// as the default method. Any other assignment clears both flags.
        /// </summary>
        public bool TimeSyncEnabled
        {
            get => settings.ServerSettings.NTPTimeSyncEnabled || settings.ServerSettings.NetTimeSyncEnabled;
            set
            {
                if (value && TimeSyncEnabled == false)
                {
                    settings.ServerSettings.NTPTimeSyncEnabled = true;
                }
                else
                {
                    settings.ServerSettings.NTPTimeSyncEnabled = false;
                    settings.ServerSettings.NetTimeSyncEnabled = false;
                }
                SetDirty();
                RefreshUI("TimeSyncEnabled");
                RefreshUI("TimeSyncIndex");
                RefreshUI("NTPOptionsVisible");
                RefreshUI("NetTimeOptionsVisible");
            }
        }

        /// <summary>
        /// Index 0 selects NTP and 1 selects NetTime. The getter also returns 0 when both are off.
        /// In the setter, any value other than 0 or 1 turns both methods off.
        /// </summary>
        public int TimeSyncIndex
        {
            get => (settings.ServerSettings.NetTimeSyncEnabled == true) ? 1 : 0;
            set
            {
                settings.ServerSettings.NTPTimeSyncEnabled = (value == 0);
                settings.ServerSettings.NetTimeSyncEnabled = (value == 1);
                SetDirty();
                RefreshUI("TimeSyncIndex");
                RefreshUI("NTPOptionsVisible");
                RefreshUI("NetTimeOptionsVisible");
            }
        }

        public bool NTPOptionsVisible => settings.ServerSettings.NTPTimeSyncEnabled;

        public bool NetTimeOptionsVisible => settings.ServerSettings.NetTimeSyncEnabled;

        public string NTPServer
        {
            get => settings.ServerSettings.NTPServer;
            set
            {
                // Trims surrounding whitespace and stores an empty string for null.
                settings.ServerSettings.NTPServer = value?.Trim() ?? "";
                SetDirty();
            }
        }

        public int NTPSyncInterval
        {
            get => settings.ServerSettings.NTPSyncInterval;
            set
            {
                settings.ServerSettings.NTPSyncInterval = value;
                SetDirty();
            }
        }

        /// <summary>
        /// Shown as "HH:mm" from the stored hour and minute. The setter reads fixed positions:
        /// characters 0–1 give the hour and 3–4 the minute, so "07:30" stores 7 and 30. Input
        /// shorter than five characters or with non-digits there throws from Substring or
        /// Int32.Parse.
        /// </summary>
        public string NTPSyncTime
        {
            get => $"{settings.ServerSettings.NTPSyncHour:00}:{settings.ServerSettings.NTPSyncMinute:00}";
            set
            {
                settings.ServerSettings.NTPSyncHour = Int32.Parse(value.Substring(0, 2));
                settings.ServerSettings.NTPSyncMinute = Int32.Parse(value.Substring(3, 2));
                SetDirty();
            }
        }

        public string NetTimeServer
        {
            get => settings.ServerSettings.NetTimeServer;
            set
            {
                // Whitespace around the server name is trimmed before storing.
                settings.ServerSettings.NetTimeServer = value.Trim();
                SetDirty();
            }
        }

        /// <summary>
        /// NetTimeSyncTime is stored as minutes since midnight. For example, 90 displays as
        /// "01:30", and setting "13:05" stores 13*60+5 = 785. Parsing uses the same fixed "HH:mm"
        /// positions as NTPSyncTime.
        /// </summary>
        public string NetTimeSyncTime
        {
            get => $"{settings.ServerSettings.NetTimeSyncTime / 60:00}:{settings.ServerSettings.NetTimeSyncTime % 60:00}";
            set
            {
                settings.ServerSettings.NetTimeSyncTime = Int32.Parse(value.Substring(0, 2)) * 60 + Int32.Parse(value.Substring(3, 2));
                SetDirty();
            }
        }

        #endregion

        #region TimeZone

        /// <summary>
        /// Filled by InitializeOSSettings from caps.AvailableTimeZones. The collection is cleared
        /// and refilled in place on each rebuild.
        /// </summary>
        public ObservableCollection<VigilTimeZoneItem> TimeZoneItems
        {
            get => timeZoneItems;
        }

        #endregion
    }
}
