/*
 * Command handlers and permission-grid logic for the settings window view model. Each handler
 * either opens a dialog view model or calls the server. Remote calls sit between ShowBusy and
 * CloseBusy, and a Prompt reports the outcome after the busy indicator is closed. Dialog results
 * are copied back into the shared settings object only when the dialog returns OK, and SetDirty
 * then marks unsaved changes. The lower half builds the group permission rows from
 * caps.UserPermissions, where NestingLevel encodes a tree in a flat list, and cascades a toggled
 * row to its descendants and ancestors before rebuilding the affected rows.
 */
using Avalonia.Media;

using DynamicData;

using System;
using System.Collections.Generic;
using System.Linq;

using ZentaDex.Settings.Configuration.COMPorts;
using ZentaDex.Settings.Capabilities;
using ZentaDex.Settings.Support;

using Vigil.Avalonia;

using Vigil.Localization;
using ZentaDex.Settings.UI.Views;
using System.Windows.Input;
using Avalonia.Controls.Shapes;
using ZentaDex.Settings.Configuration.EmailOverview;

namespace ZentaDex.Settings.UI.ViewModels
{
    public partial class SettingsWindowViewModel
    {
        /// <summary>
        /// The alias is validated first, and nothing runs if that fails. The server's Result string
        /// is lowercased before matching, so "Success" and "success" both count as success. Any
        /// code that is not listed falls to the unknown-error message. Only the success case gets
        /// the Info icon; every other message uses Error.
        /// </summary>
        public async void OnVigilConnectTest()
        {
            if (await ValidateVigilConnectAlias(false))
            {
                ShowBusy(VigilLocalization.GetString("IDS_TESTING_VIGIL_CONNECT", "Testing VIGIL Connect", false, true));

                ZentaDexService.TestVigilConnectResult res = await server.TestVigilConnect(VigilConnectAlias);
                CloseBusy();

                bool success = false;
                // Result is read only when the request was actually sent; otherwise a single
                // generic failure prompt is shown instead.
                if (res.RequestSent)
                {
                    string msg;
                    switch (res.Result.ToLower())
                    {
                        case "success":
                            msg = VigilLocalization.GetString("IDS_TEST_VIGIL_CONNECT_SUCCESS", "The VIGIL Connect test has completed successfully.");
                            success = true;
                            break;
                        case "streamserverservicenotrunning":
                            msg = VigilLocalization.GetString("IDS_STREAM_SERVER_SERVICE_IS_NOT_RUNNING", "VIGIL Stream Server Service is not running.");
                            break;
                        case "failedtogetrelayserver":
                            msg = VigilLocalization.GetString("IDS_FAILED_TO_GET_RELAY_SERVER", "Failed to get the relay server address. The Stream server or VIGIL Connect server may be too busy. Please try again.");
                            break;
                        case "nattraversalsucceedcannotaccessdvr":
                            msg = VigilLocalization.GetString("IDS_NAT_TRAVERSAL_SUCCEED_CANT_ACCESS_DVR", "Successfully connected to VIGIL Connect but the Relay Server failed to establish a connection with ZentaDex.");
                            break;
                        case "failedtoconnectdvr":
                            msg = VigilLocalization.GetString("IDS_CONNECT_ZENTADEX_FAILED", "The Relay Server failed to establish a connection with ZentaDex.");
                            break;
                        default:
                            msg = VigilLocalization.GetString("IDS_VIGIL_CONNECT_TEST_FAIL_UNKNOWN", "The VIGIL Connect test failed on an unknown error.");
                            break;
                    }

                    await Prompt(msg, icon: success ? VigilMessageBox.Icon.Info : VigilMessageBox.Icon.Error, buttons: VigilMessageBox.Buttons.OK);
                }
                else
                {
                    await Prompt(VigilLocalization.GetString("IDS_FAIL_RUN_VIGIL_CONNECT_TEST", "Failed to run VIGIL Connect test."), icon: VigilMessageBox.Icon.Error, buttons: VigilMessageBox.Buttons.OK);
                }
            }
        }

        /// <summary>
        /// The region list is loaded first, and the current region is fetched only if that list
        /// arrived. So a null currentRegion covers both a failed fetch and a skipped one. The
        /// server is written only when the dialog returns OK with a non-empty selection that
        /// differs from the current region.
        /// </summary>
        public async void OnVigilConnectRegionSettings()
        {
            ShowBusy(VigilLocalization.GetString("IDS_LOADING_REGION_SETTINGS", "Loading Region Settings", false, true));

            string currentRegion = null;
            var availableRegions = await ZentaDex.Settings.Support.VigilConnect.GetVigilConnectRegionList();
            if (availableRegions != null)
            {
                currentRegion = await ZentaDex.Settings.Support.VigilConnect.GetServerRegion(ServerSerialNumber);
            }
 
            // The busy indicator is closed on both the failure and success paths before any prompt
            // or dialog is shown.
            CloseBusy();

            if (availableRegions == null || currentRegion == null)
            {
                await Prompt(VigilLocalization.GetString("IDS_FAIL_LOAD_REGION_SETTINGS", "Failed to load VIGIL Connect Region settings."), icon: VigilMessageBox.Icon.Error, buttons: VigilMessageBox.Buttons.OK);
                return;
            }

            VigilConnectRegionWindowViewModel context = new VigilConnectRegionWindowViewModel(availableRegions, currentRegion);
            await ShowDialog(context);

            if ((context.OK) && (!string.IsNullOrEmpty(context.SelectedRegionItem)))
            {
                if (currentRegion != context.SelectedRegionItem)
                {
                    ShowBusy(VigilLocalization.GetString("IDS_SAVING_REGION_SETTINGS", "Saving Region Settings", false, true));
                    var updated = await ZentaDex.Settings.Support.VigilConnect.SetServerRegion(ServerSerialNumber, context.SelectedRegionItem);
                    CloseBusy();

                    if (updated)
                    {
                        // The reboot notice appears only on the first successful region change.
                        // Later changes find ServerRebootOnExit already set and stay silent.
                        if (!ServerRebootOnExit)
                        {
                            ServerRebootOnExit = true;
                            await Prompt(VigilLocalization.GetString("IDS_REGION_SETTINGS_REQUIRE_REBOOT", "A server reboot is required for new region settings to take effect. The server reboot will be triggered after exit."), icon: VigilMessageBox.Icon.Info, buttons: VigilMessageBox.Buttons.OK);
                        }
                    }
                    else
                    {
                        await Prompt(VigilLocalization.GetString("IDS_FAIL_SAVE_REGON_SETTINGS", "Failed to save VIGIL Connect Region settings."), icon: VigilMessageBox.Icon.Error, buttons: VigilMessageBox.Buttons.OK);
                    }
                }
            }
        }

        /// <summary>
        /// The alias and serial number are passed into the dialog, but nothing is read back from it
        /// here. OK only marks the settings dirty.
        /// </summary>
        public async void OnVigilConnectVIGILConnectInfo()
        {
            VigilConnectInformationWindowViewModel context = new VigilConnectInformationWindowViewModel(settings.ServerSettings.VigilConnectSettings.Alias, caps.SerialNumber);
            await ShowDialog(context);
            if (context.OK)
            {
                SetDirty();
            }
        }

        /// <summary>
        /// On OK, the whole VigilConnectSettings object is replaced by the dialog's ConnectSettings
        /// rather than merged field by field.
        /// </summary>
        public async void OnVigilConnectUserSettings()
        {
            VigilConnectUserWindowViewModel context = new VigilConnectUserWindowViewModel(settings.ServerSettings.VigilConnectSettings);
            await ShowDialog(context);
            if (context.OK)
            {
                settings.ServerSettings.VigilConnectSettings = context.ConnectSettings;
                SetDirty();
            }
        }

        /// <summary>
        /// The dialog gets the serial number, the IP port settings and the Linux flag, and nothing
        /// is written back after it closes.
        /// </summary>
        public async void OnVigilConnectTestConnection()
        {
            VigilConnectTestConnectionWindowViewModel context = new VigilConnectTestConnectionWindowViewModel(ServerSerialNumber, settings.ServerSettings.IPPortSettings, caps.IsLinux);
            await ShowDialog(context);
        }

        public async void OnKeyboardSettings()
        {
            // The dialog also receives the COM port list, but on OK only the ServerSettings root
            // is replaced.
            KeyboardSettingsWindowViewModel context = new KeyboardSettingsWindowViewModel(settings.ServerSettings, caps, settings.COMPorts);
            await ShowDialog(context);
            if (context.OK)
            {
                settings.ServerSettings = context.Settings;
                // The tab's sequence and VIGIL Connect lists hold objects of the replaced root.
                InitializeServerSettings();
                SetDirty();
            }
        }

        public async void OnHardDriveInfo()
        {
            // Only the server connection is passed in; this is a view-only dialog with no
            // write-back.
            var context = new HardDriveInfoWindowViewModel(server);
            await ShowDialog(context);
        }

        public async void OnScheduledStillShotsSettings()
        {
            // Only recipients of the ScheduledStillShot type go to the dialog. ToList builds a new
            // list, but the recipient objects are the same ones held in settings.
            var emails = settings.EmailOverview.EmailRecipients.Where(r => r.NotificationType == EnumEmailNotificationType.ScheduledStillShot).ToList();

            ScheduledStillShotsWindowViewModel context = new ScheduledStillShotsWindowViewModel(settings.ServerSettings.ScheduledStillShotsSettings, emails, settings.CameraSetup, settings.EmailOverview);
            await ShowDialog(context);
            if (context.OK)
            {
                settings.ServerSettings.ScheduledStillShotsSettings = context.Settings;

                // All existing still-shot recipients are removed and the dialog's list is added in
                // their place, so recipients deleted in the dialog disappear and kept ones are not
                // duplicated. Other notification types are untouched.
                settings.EmailOverview.EmailRecipients.RemoveAll(r => r.NotificationType == EnumEmailNotificationType.ScheduledStillShot);

                foreach (var recipient in context.EmailRecipients)
                {
                    // New addresses are added to the master list if they are absent; the master
                    // list is never pruned here. Example: master [a], dialog returns [b, a] gives
                    // master [a, b].
                    if (!settings.EmailOverview.EmailMasterList.Contains(recipient.Address))
                    {
                        settings.EmailOverview.EmailMasterList.Add(recipient.Address);
                    }

                    settings.EmailOverview.EmailRecipients.Add(recipient);
                }

                SetDirty();
            }
        }

        /// <summary>
        /// The server call returns a bool that only selects which message is shown; no local
        /// settings change.
        /// </summary>
        public async void OnResetLogonLimit()
        {
            ShowBusy(VigilLocalization.GetString("IDS_PLEASE_WAIT", "Please Wait", false, true));

            var res = await server.ResetInvalidLogins();
            CloseBusy();

            if (res)
            {
                await Prompt(VigilLocalization.GetString("IDS_INVALID_LOGINS_RESET", "Invalid logins have been reset."), icon: VigilMessageBox.Icon.Info, buttons: VigilMessageBox.Buttons.OK);
            }
            else
            {
                await Prompt(VigilLocalization.GetString("IDS_FAIL_RESET_INVALID_LOGINS", "Failed to reset invalid logins."), icon: VigilMessageBox.Icon.Error, buttons: VigilMessageBox.Buttons.OK);
            }
        }

        public async void OnResetInitialFootageDate()
        {
            var result = await Prompt(VigilLocalization.GetString("IDS_CONFIRM_RESET_INITIAL_FOOTAGE", "Are you sure you want to reset the initial footage date?"),
                                      icon: VigilMessageBox.Icon.Warning,
                                      buttons: VigilMessageBox.Buttons.YesNo);

            // Any answer other than Yes, including closing the box, cancels before the server is
            // called.
            if (result != VigilMessageBox.Result.Yes)
            {
                return;
            }

            ShowBusy(VigilLocalization.GetString("IDS_PLEASE_WAIT", "Please Wait", false, true));

            var res = await server.ResetInitialFootageDate();
            CloseBusy();

            if (res)
            {
                await Prompt(VigilLocalization.GetString("IDS_INITIAL_FOOTAGE_DATE_RESET", "Initial footage date has been reset."), icon: VigilMessageBox.Icon.Info, buttons: VigilMessageBox.Buttons.OK);
            }
            else
            {
                await Prompt(VigilLocalization.GetString("IDS_FAIL_RESET_INITIAL_FOOTAGE_DATE", "Failed to reset initial footage date."), icon: VigilMessageBox.Icon.Error, buttons: VigilMessageBox.Buttons.OK);
            }
        }

        public async void OnSubStreamSettings()
        {
            SubStreamWindowViewModel context = new SubStreamWindowViewModel(settings.ServerSettings.SubStreamSettings, caps);
            await ShowDialog(context);
            if (context.OK)
            {
                settings.ServerSettings.SubStreamSettings = context.Settings;
                SetDirty();
            }
        }

        public async void OnPoePower()
        {
            var result = await Prompt(VigilLocalization.GetString("IDS_CONFIRM_RESET_POWER_POE", "Are you sure you want to reset the PoE power?"),
                                      icon: VigilMessageBox.Icon.Warning,
                                      buttons: VigilMessageBox.Buttons.YesNo);

            // Same confirm-then-call pattern as the footage reset: anything but Yes leaves without
            // contacting the server.
            if (result != VigilMessageBox.Result.Yes)
            {
                return;
            }

            ShowBusy(VigilLocalization.GetString("IDS_PLEASE_WAIT", "Please Wait", false, true));

            var res = await server.ResetPoePower();
            CloseBusy();

            if (res)
            {
                await Prompt(VigilLocalization.GetString("IDS_POWER_POE_RESTED", "PoE power has been reset."), icon: VigilMessageBox.Icon.Info, buttons: VigilMessageBox.Buttons.OK);
            }
            else
            {
                await Prompt(VigilLocalization.GetString("IDS_FAIL_RESET_POE_POWER", "Failed to reset PoE power."), icon: VigilMessageBox.Icon.Error, buttons: VigilMessageBox.Buttons.OK);
            }
        }

        /// <summary>
        /// No busy indicator is shown, and only a false result is reported; a true result produces
        /// no message.
        /// </summary>
        public async void OnTestWatchdog()
        {
            var result = await Prompt(VigilLocalization.GetString("IDS_INFTESTWATCHDOG", "This will test the watchdog functionality of the software and hardware. Pressing 'Yes' now will reboot the computer immediately."),
                                      icon: VigilMessageBox.Icon.Info,
                                      buttons: VigilMessageBox.Buttons.YesNo);

            if (result == VigilMessageBox.Result.Yes)
            {
                var res = await server.TestWatchdog();

                if (!res)
                {
                    await Prompt(VigilLocalization.GetString("IDS_FAIL_TEST_WATCHDOG", "Failed to test watchdog."), icon: VigilMessageBox.Icon.Stop, buttons: VigilMessageBox.Buttons.OK);
                }
            }
        }

        public async void OnOSDCaptionSettings()
        {
            // On OK, the caption settings object is replaced by the one the dialog returns.
            OSDCaptionSettingsWindowViewModel context = new OSDCaptionSettingsWindowViewModel(settings.ServerSettings.CaptionSettings);
            await ShowDialog(context);
            if (context.OK)
            {
                settings.ServerSettings.CaptionSettings = context.Settings;
                SetDirty();
            }
        }

        public void OnAddSequence()
        {
            // Passes null instead of an existing sequence camera to EditSequenceCamera.
            EditSequenceCamera(null);
        }

        public void OnEditSequence()
        {
            EditSelectedSequenceCamera();
        }

        public void OnDeleteSequence()
        {
            // Nothing happens without a selected camera. If no monitor is selected, the ?. skips
            // the removal, but SetDirty and the list reload still run.
            if (selectedSequenceCameraItem != null)
            {
                selectedSequenceMonitorItem?.Settings.Cameras.Remove(selectedSequenceCameraItem.SequenceCam);
                SetDirty();
                LoadSequenceCameraItems();
            }
        }

        public void OnMoveSequenceUp()
        {
            // The two move handlers differ only in the bool they pass to MoveSelectedSequence.
            MoveSelectedSequence(true);
        }

        public void OnMoveSequenceDown()
        {
            MoveSelectedSequence(false);
        }

        public async void OnSequenceControl()
        {
            SequenceControlWindowViewModel context = new SequenceControlWindowViewModel(caps, server);
            await ShowDialog(context);
        }

        public async void OnAnalogMultiplexer()
        {
            ShowBusy(VigilLocalization.GetString("IDS_PLEASE_WAIT", "Please Wait", false, true));

            // This local named settings hides the settings field, which is why the dialog below
            // reaches the camera setup through this.settings.
            var settings = await server.GetAnalogMultiplexerSettings();
            CloseBusy();

            // A null result from the server aborts with a Stop prompt, and no dialog is opened.
            if (settings == null)
            {
                await Prompt(VigilLocalization.GetString("IDS_FAIL_LOAD_MULTIPLEXER_SETTINGS", "Failed to load Analog Out Multiplexer settings."), icon: VigilMessageBox.Icon.Stop, buttons: VigilMessageBox.Buttons.OK);
                return;
            }

            AnalogMultiplexerWindowViewModel context = new AnalogMultiplexerWindowViewModel(settings, this.settings.CameraSetup, caps, server);
            await ShowDialog(context);
        }

        public async void OnOffsiteBackupFolder()
        {
            FileSystemBrowserWindowViewModel context = new FileSystemBrowserWindowViewModel(false, OffsiteBackupPath, "", "", caps, server, false);
            // IsExportForLinux is set from the server before the dialog opens; the audit folder
            // browser below does not set it.
            context.IsExportForLinux = server.IsLinux;
            await ShowDialog(context);
            if (context.OK)
            {
                OffsiteBackupPath = context.SelectedPath;
            }
        }

        public async void OnExportAuditingFolder()
        {
            FileSystemBrowserWindowViewModel context = new FileSystemBrowserWindowViewModel(false, ExportAuditFileDir, "", "", caps, server, false);
            await ShowDialog(context);
            if (context.OK)
            {
                ExportAuditFileDir = context.SelectedPath;
            }
        }

        /// <summary>
        /// The getter has a side effect: if the selected group has no entry, an empty list is
        /// stored for it. That makes Add and Remove on the returned list persist in settings. With
        /// no group selected, a fresh unstored list is returned, so changes made to it are lost.
        /// Each access repeats the dictionary lookup.
        /// </summary>
        private List<int> CurrentGroupPermissions
        {
            get
            {
                if (selectedGroupItem != null)
                {
                    if (!settings.Users.GroupPermissions.ContainsKey(selectedGroupItem.Name))
                    {
                        settings.Users.GroupPermissions[selectedGroupItem.Name] = new List<int>();
                    }

                    return settings.Users.GroupPermissions[selectedGroupItem.Name];
                }

                return new List<int>();
            }
        }

        private void InitializeUsers()
        {
            canToggleManagedByVCM = settings.Users.UsersManagedByVCM;

            SetupGroupsItems();
        }

        private void SetupGroupsItems()
        {
            // The group list is rebuilt from settings.Users.Groups, and the first group, or null
            // when there are none, becomes the selection.
            groupItems.Clear();

            foreach (string name in settings.Users.Groups)
            {
                groupItems.Add(new GroupItem() { Name = name });
            }

            SelectedGroupItem = groupItems.Count > 0 ? groupItems[0] : null;
        }

        /// <summary>
        /// caps.UserPermissions is a flat list in tree order, with NestingLevel as depth. The
        /// result holds the permission's ancestors, then the permission, then every following entry
        /// deeper than it, stopping at the first entry at the same or a shallower level. Example
        /// with levels A0 B1 C2 D2 E1: for C it returns [A, B, C]; for B it returns [A, B, C, D].
        /// An unknown ID gives an empty list, and SingleOrDefault throws if two entries share the
        /// ID.
        /// </summary>
        private List<VigilPermissionCaps> GetPermissionGroup(int permID)
        {
            List<VigilPermissionCaps> group = new List<VigilPermissionCaps>();
            List<VigilPermissionCaps> permissions = caps.UserPermissions;

            VigilPermissionCaps selected = permissions.SingleOrDefault(i => i.ID == permID);
            if (selected != null)
            {
                group.Add(selected);

                if (selected.NestingLevel > 0)
                {
                    VigilPermissionCaps parent = selected;
                    // Walking backward, each entry strictly shallower than the last accepted
                    // parent becomes the new parent and is inserted at the front, which keeps the
                    // ancestors in root-first order.
                    for (int i = permissions.IndexOf(selected) - 1; i >= 0; i--)
                    {
                        if (permissions[i].NestingLevel < parent.NestingLevel)
                        {
                            group.Insert(0, permissions[i]);

                            parent = permissions[i];
                        }
                    }
                }

                // The forward scan collects descendants until depth returns to the selected level
                // or above.
                for (int i = permissions.IndexOf(selected) + 1; i < permissions.Count; i++)
                {
                    if (permissions[i].NestingLevel <= selected.NestingLevel)
                    {
                        break;
                    }

                    group.Add(permissions[i]);
                }
            }

            return group;
        }

        /// <summary>
        /// This handles the Updated event of every permission row. The groupPermissionsUpdating
        /// flag makes Updated events raised while the cascade runs return immediately instead of
        /// starting another cascade.
        /// </summary>
        private void GroupPermissionUpdated(object sender, EventArgs e)
        {
            PermissionDataGridItem item = sender as PermissionDataGridItem;
            if (item != null)
            {
                if (groupPermissionsUpdating)
                {
                    return;
                }

                groupPermissionsUpdating = true;

                VigilPermissionCaps updated = item.Permission;
                bool value = item.Enabled;

                List<VigilPermissionCaps> permissions = caps.UserPermissions;

                List<VigilPermissionCaps> overrideGrant = new List<VigilPermissionCaps>();
                List<VigilPermissionCaps> overrideRevoke = new List<VigilPermissionCaps>();

                if (item.Enabled)
                {
                    overrideGrant.Add(updated);
                }
                else
                {
                    overrideRevoke.Add(updated);
                }

                // The group holds the ancestors, the item and its descendants. The check below
                // treats the item as a parent only when the next entry in caps is deeper; in that
                // case every deeper member of the group follows the new value.
                List<VigilPermissionCaps> group = GetPermissionGroup(item.Permission.ID);

                // Apply to group below
                if ((updated != permissions.Last()) && (permissions[permissions.IndexOf(updated) + 1].NestingLevel > updated.NestingLevel))
                {
                    // Parent
                    foreach (VigilPermissionCaps below in group.Where(i => i.NestingLevel > updated.NestingLevel))
                    {
                        if (value)
                        {
                            overrideGrant.Add(below);
                        }
                        else
                        {
                            overrideRevoke.Add(below);
                        }
                    }
                }

                // Apply to group above
                if (value)
                {
                    // Only enabling walks upward. Each strictly shallower entry before the item in
                    // the group is granted. Example: enabling C in [A, B, C] grants B and then A.
                    // Disabling a child leaves its ancestors as they are.
                    int level = updated.NestingLevel;
                    for (int i = group.IndexOf(updated) - 1; i >= 0; i--)
                    {
                        if (group[i].NestingLevel < level)
                        {
                            overrideGrant.Add(group[i]);
                            level = group[i].NestingLevel;
                        }
                    }
                }

                // Change rights
                foreach (VigilPermissionCaps perm in overrideGrant)
                {
                    // CurrentGroupPermissions is evaluated on each access and returns the stored
                    // list. The Contains check keeps IDs unique.
                    if (!CurrentGroupPermissions.Contains(perm.ID))
                    {
                        CurrentGroupPermissions.Add(perm.ID);
                    }
                }

                foreach (VigilPermissionCaps perm in overrideRevoke)
                {
                    // List.Remove deletes the first matching ID, which covers the stored entry
                    // because grants never add duplicates.
                    CurrentGroupPermissions.Remove(perm.ID);
                }

                // Check first group
                bool revokeFirstGroup = true;
                // The first group is permissions[0] and its descendants. If none of its level-1
                // members is still granted, permissions[0] joins the revoke list.
                List<VigilPermissionCaps> firstGroup = GetPermissionGroup(permissions[0].ID);
                foreach (VigilPermissionCaps perm in firstGroup.Where(i => i.NestingLevel == 1))
                {
                    if (CurrentGroupPermissions.Contains(perm.ID))
                    {
                        revokeFirstGroup = false;
                        break;
                    }
                }

                if (revokeFirstGroup)
                {
                    overrideRevoke.Add(permissions[0]);
                }

                // Update permissions items
                int selectedPermId = (selectedGroupPermissionItem != null) ? selectedGroupPermissionItem.Permission.ID : 0;

                // Only rows present in currentPermissionItems are rebuilt; permissions hidden by
                // the search filter have no row and are skipped.
                foreach (VigilPermissionCaps perm in overrideGrant.Union(overrideRevoke))
                {
                    PermissionDataGridItem dataItem = currentPermissionItems.SingleOrDefault(i => i.Permission.ID == perm.ID);
                    if (dataItem != null)
                    {
                        // A new row replaces the old one rather than mutating it. It copies Name
                        // and ReadOnly, takes Enabled from the stored list and re-subscribes this
                        // handler.
                        PermissionDataGridItem newItem = new PermissionDataGridItem()
                        {
                            Permission = perm,
                            Name = dataItem.Name,
                            Enabled = CurrentGroupPermissions.Contains(perm.ID),
                            ReadOnly = dataItem.ReadOnly,
                        };
                        newItem.Updated += GroupPermissionUpdated;

                        currentPermissionItems.Replace(dataItem, newItem);
                    }
                }

                // The selection is restored by ID and becomes null if that permission no longer
                // has a row.
                SelectedGroupPermissionItem = currentPermissionItems.SingleOrDefault(i => i.Permission.ID == selectedPermId);

                SetDirty();

                groupPermissionsUpdating = false;
            }
        }

        private void UpdateCurrentGroupPermissionItems()
        {
            // Rows are rebuilt from caps for the selected group. The group named "Administrators"
            // always shows every permission enabled and read-only; for other groups, Enabled comes
            // from the stored list.
            string selectedGroup = selectedGroupItem?.Name ?? "";
            bool isAdminGroup = selectedGroup == "Administrators";

            List<VigilPermissionCaps> generalPerms = new List<VigilPermissionCaps>();
            Dictionary<int, VigilPermissionCaps> cameraPerms = new Dictionary<int, VigilPermissionCaps>();
            List<VigilPermissionCaps> audioPerms = new List<VigilPermissionCaps>();

            foreach (VigilPermissionCaps perm in caps.UserPermissions)
            {
                // When chat is unsupported, the two chat permission IDs are left out of the grid
                // entirely.
                if (!ChatSupported)
                {
                    if (perm.ID == Global.CHAT_PERMISSION_ID)
                    {
                        continue;
                    }
                    if (perm.ID == Global.CHAT_AUTO_REPLY_PERMISSION_ID)
                    {
                        continue;
                    }
                }

                if (perm.IsCameraChannel)
                {
                    // Camera permissions are keyed by their camera's DisplayOrder, so two cameras
                    // with the same order keep only the later permission. Channels outside the
                    // camera list are dropped.
                    if ((perm.CameraChannel >= 0) && (perm.CameraChannel < settings.CameraSetup.CameraSettings.Count))
                    {
                        cameraPerms[settings.CameraSetup.CameraSettings[perm.CameraChannel].DisplayOrder] = perm;
                    }
                }
                else if (perm.IsAudioChannel)
                {
                    // Audio permissions whose channel is outside the recording device list are
                    // dropped; the rest keep their order from caps.
                    if ((perm.AudioChannel >= 0) && (perm.AudioChannel < settings.Audio.RecordingDevices.Count))
                    {
                        audioPerms.Add(perm);
                    }
                }
                else
                {
                    generalPerms.Add(perm);
                }
            }

            List<VigilPermissionCaps> audioPermsInOrder = audioPerms.ToList();

            List<VigilPermissionCaps> presentationOrderPerms = new List<VigilPermissionCaps>(generalPerms);
            // Rows are ordered as general permissions, then cameras sorted by display order, then
            // audio. Example: cameras with display orders 2 and 0 list the order-0 camera first.
            presentationOrderPerms.AddRange(
                cameraPerms
                    .OrderBy(c => c.Key)
                    .ToDictionary(c => c.Key, c => c.Value)
                    .Values
                    .ToList());
            presentationOrderPerms.AddRange(audioPermsInOrder);

            currentPermissionItems.Clear();

            foreach (VigilPermissionCaps perm in presentationOrderPerms)
            {
                string name;
                if (perm.IsCameraChannel)
                {
                    name = $"{VigilLocalization.GetString("IDS_CAMERA", "Camera", true)} {settings.CameraSetup.CameraSettings[perm.CameraChannel].Name}";
                }
                else if (perm.IsAudioChannel)
                {
                    name = $"{VigilLocalization.GetString("IDS_AUDIO_CHANNEL_FULL", "Audio Channel", true)} {settings.Audio.RecordingDevices[perm.AudioChannel].ChannelName}";
                }
                else
                {
                    name = VigilLocalization.GetString(perm.LanguageID, perm.Description);
                }

                // The search is case-insensitive through ToLower on both sides, and it runs before
                // indentation is added, so the tabs and bullets never affect matching.
                if (string.IsNullOrEmpty(permissionSearchTerm) || name.ToLower().Contains(permissionSearchTerm.ToLower()))
                {
                    if (perm.NestingLevel > 0)
                    {
                        // Indentation is two tabs per level: level 1 gets two tabs and '•', level
                        // 2 gets four tabs and '○', and deeper levels use '-'.
                        char subItemChar = perm.NestingLevel == 1 ? '•' : perm.NestingLevel == 2 ? '○' : '-';

                        name = $"{new string('\t', perm.NestingLevel * 2)}{subItemChar} {name}";
                    }

                    currentPermissionItems.Add(new PermissionDataGridItem()
                    {
                        Permission = perm,
                        Name = name,
                        Enabled = isAdminGroup || ((settings.Users.GroupPermissions.ContainsKey(selectedGroup) && settings.Users.GroupPermissions[selectedGroup].Contains(perm.ID))),
                        ReadOnly = isAdminGroup || !settingsUser.CanModifyPermissions,
                    });
                    // The handler is attached to the row just added, so toggling it starts the
                    // cascade in GroupPermissionUpdated.
                    currentPermissionItems[currentPermissionItems.Count - 1].Updated += GroupPermissionUpdated;
                }
            }
        }
    }
}
