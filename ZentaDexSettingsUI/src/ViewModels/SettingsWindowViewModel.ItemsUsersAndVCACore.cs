/*
 * Backs the users, groups, permissions and VCA server sections of the settings window, and
 * declares small row types that wrap settings objects for display in lists and combo boxes. Edits
 * go through modal dialog view models. Each accepted dialog writes its result into the shared
 * settings object, calls SetDirty, and then rebuilds or refreshes the bound collections. VCA
 * server and channel changes always rebuild both observable collections from settings through
 * InitializeVCACore. Edits and deletes also run UpdateVCAServerAnalyticsDevices, which reads those
 * rebuilt collections, so InitializeVCACore must run first.
 */
using Avalonia.Controls;
using System.Xml.Serialization;
using ZentaDex.Settings.Capabilities;
using ZentaDex.Settings.Configuration;
using ZentaDex.Settings.Configuration.Audio;
using ZentaDex.Settings.Configuration.CameraSetup;
using ZentaDex.Settings.Configuration.COMPorts;
using ZentaDex.Settings.Configuration.Data;
using ZentaDex.Settings.Configuration.ExternalAnalytics;
using ZentaDex.Settings.Configuration.Users;
using ZentaDex.Settings.Configuration.VCACore;
using System;
using System.Collections.Generic;
using System.Linq;
using Google.Apis.Auth.OAuth2;
using Google.Apis.Auth.OAuth2.Responses;
using Google.Apis.Services;
using System.ComponentModel;
using ReactiveUI;
using System.Reactive;
using System.Threading.Tasks;
using Vigil.Avalonia;
using Vigil.Avalonia.ViewModels;
using System.Collections.ObjectModel;
using Vigil.Localization;
using Avalonia.Controls.Shapes;

namespace ZentaDex.Settings.UI.ViewModels;

public partial class SettingsWindowViewModel : ViewModelBase
{
    public ObservableCollection<VCAServerItem> VCAServerItems => vcaServerItems;

    public ObservableCollection<VCAServerChannelItem> VCAServerChannelItems => vcaServerChannelItems;

    public class ComboItem
    {
        public int ID { get; set; }
        public string Name { get; set; } = "";
    }

    public class AudioRecordingDeviceItem
    {
        public int ID { get; set; }
        public VigilAudioRecordingDevice Device { get; set; } = new();
        public string Name { get; set; } = "";
    }

    public class AudioTalkDeviceItem
    {
        public int ID { get; set; }
        public VigilAudioTalkDevice Device { get; set; } = new();
        public string Name { get; set; } = "";
        public string Description { get; set; } = "";
    }

    public class CameraItem
    {
        public VigilCameraSettings Settings { get; set; } = new();
        public string DisplayName { get; set; } = "";
        public string Icon { get; set; } = "";
        public string ToolTipText { get; set; } = "";
        /// <summary>
        /// Two items match only when the wrapped camera settings match and all three display
        /// strings are equal. A null argument counts as different.
        /// </summary>
        public bool SameAs(CameraItem? cam)
        {
            if (cam == null)
                return false;

            return cam.Settings.SameAs(Settings) &&
                cam.DisplayName == DisplayName &&
                cam.Icon == Icon &&
                cam.ToolTipText == ToolTipText;
        }
    }
    public class VigilAnalyticRuleItem
    {
        public VigilAnalyticRule Rule { get; set; } = new();
        public bool Enabled
        {
            get => Rule.Enabled;
            // Writing the flag goes straight to the wrapped rule and then raises Updated, so a
            // listener can react to the checkbox toggle.
            set
            {
                Rule.Enabled = value;
                Updated?.Invoke(this, EventArgs.Empty);
            }
        }

        public event EventHandler Updated;
    }

    public class VideoMaxFPSItem
    {
        public int FPS { get; set; }
        /// <summary>
        /// A positive rate shows as the number plus the localized unit, so 15 gives "15 fps" with
        /// the default text. Zero or a negative value shows the localized "Off".
        /// </summary>
        public override string ToString()
        {
            return FPS > 0 ?
                $"{FPS} {VigilLocalization.GetString("IDS_FPS", "fps")}" :
                VigilLocalization.GetString("IDS_OFF", "Off");
        }
    }

    public class POSTypeItem
    {
        public int ID { get; set; }
        public string Name { get; set; } = "";
    }

    public class POSCOMPortItem
    {
        public VigilCOMPort COMPort { get; set; } = new();
        public override string ToString()
        {
            return COMPort.Name;
        }
    }

    public class POSIgnoreFieldItem
    {
        public VigilPOSIgnoreText POSIgnoreText { get; set; } = new();
        /// <summary>
        /// Exposes the wrapped entry's Field value as text for display.
        /// </summary>
        public string Field => POSIgnoreText.Field.ToString();
    }

    public class POSCurrencySymbolItem
    {
        public string Name { get; set; } = "";
        public string Symbol { get; set; } = "";
        public override string ToString()
        {
            return Name;
        }
    }

    public partial class POSAlarmRelayItem
    {
        public int Index { get; set; }
        /// <summary>
        /// The list shows the relay by its Name, while Index is kept alongside for lookups.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>
    /// Users are matched by name ignoring case. SingleOrDefault throws if two stored users differ
    /// only by case, so the name must stay unique ignoring case, which OnAddUser checks.
    /// </summary>
    public async void EditSelectedUser(bool updatePasswordOnly = false)
    {
        if (!CanEditUser)
            return;

        VigilUser? user = settings.Users.Users.SingleOrDefault(u => u.Username.ToLower() == selectedUserItem?.Username.ToLower());
        if (user == null)
            return;

        settings.Users.UserGroups.TryGetValue(user.Username, out var groups);
        // A user with no group entry gets a new empty list here, and that list is only stored back
        // if a group is chosen.
        groups ??= [];

        // The dialog only handles one group, so only the first stored group is passed in.
        var groupName = groups.Count > 0 ? groups[0] : "";

        UserWindowViewModel context = new(user, groupName, settings.Users, !settingsUser.RestrictAddUsersToOwnGroup, false, updatePasswordOnly, 
            !settings.ServerSettings.IsDisableComplexPassword);
        await base.ShowDialog(context);

        if (context.OK)
        {
            // Accepting replaces all of the user's groups with at most the one chosen group. If
            // the list ends up empty, the user's group entry is removed rather than kept empty.
            groups.Clear();

            if (!string.IsNullOrWhiteSpace(context.UserGroup))
                groups.Add(context.UserGroup);

            if (groups.Count > 0)
                settings.Users.UserGroups[user.Username] = groups;
            else
                settings.Users.UserGroups.Remove(user.Username);

            // The password is copied only when the dialog reports it as not hashed, and it is then
            // marked for hashing. A hashed result leaves the stored password unchanged.
            if (!context.User.PasswordHashed)
            {
                user.Password = context.Password;
                user.PasswordHashed = false;
            }

            SetDirty();
            RefreshUI("UserItems");
        }
    }

    public bool ManagedByVCM
    {
        get => settings.Users.UsersManagedByVCM;
        // CanAddUser and CanEditUser both read this flag, so they are refreshed along with it.
        set
        {
            settings.Users.UsersManagedByVCM = value;

            SetDirty();

            RefreshUI("ManagedByVCM");
            RefreshUI("CanAddUser");
            RefreshUI("CanEditUser");
        }
    }

    public bool CanToggleManagedByVCM => canToggleManagedByVCM && settingsUser.CanAddRemoveUsers;

    /// <summary>
    /// A new list is built on every read. Each row shows the first non-blank group name, or an
    /// empty string when the user has none.
    /// </summary>
    public List<UserDataGridItem> UserItems
    {
        get
        {
            List<UserDataGridItem> result = [];
            foreach (VigilUser user in settings.Users.Users)
            {
                string groupName = "";
                if (settings.Users.UserGroups.ContainsKey(user.Username))
                    groupName = settings.Users.UserGroups[user.Username]
                        .FirstOrDefault(g => !string.IsNullOrWhiteSpace(g)) ?? "";

                result.Add(new()
                {
                    Username = user.Username,
                    Groupname = groupName
                });
            }
            return result;
        }
    }

    public UserDataGridItem? SelectedUserItem
    {
        get => selectedUserItem;
        set
        {
            // Selecting a row changes whether editing is allowed, so both permission flags are
            // re-announced.
            this.RaiseAndSetIfChanged(ref selectedUserItem, value);

            RefreshUI("CanAddUser");
            RefreshUI("CanEditUser");
        }
    }

    public bool CanAddUser => !ManagedByVCM && settingsUser.CanAddRemoveUsers;
    public bool CanEditUser => CanAddUser && selectedUserItem != null && settingsUser.CanAddRemoveUsers;

    public bool CanAddRemoveGroups => settingsUser.CanAddRemoveGroups;
    public ObservableCollection<GroupItem> Groups => groupItems;
    public GroupItem? SelectedGroupItem
    {
        get => selectedGroupItem;
        set
        {
            // Changing the group reloads the permission rows and refreshes the title and read-only
            // state, which both depend on the selected group.
            this.RaiseAndSetIfChanged(ref selectedGroupItem, value);
            UpdateCurrentGroupPermissionItems();
            RefreshUI("PermissionForGroupTitle");
            RefreshUI("PermissionsReadOnly");
        }
    }
    /// <summary>
    /// Only "[XXX]" is replaced, so the outer brackets of "[[XXX]]" stay. For a group named Ops,
    /// the title becomes "Permissions for Group [Ops]".
    /// </summary>
    public string PermissionForGroupTitle => VigilLocalization.GetString("IDS_PERMS_FOR_GROUP_X", "Permissions for Group [[XXX]]").Replace("[XXX]", selectedGroupItem?.Name ?? "");

    public ObservableCollection<PermissionDataGridItem> GroupPermissionItems => currentPermissionItems;
    public PermissionDataGridItem? SelectedGroupPermissionItem
    {
        get => selectedGroupPermissionItem;
        set
        {
            this.RaiseAndSetIfChanged(ref selectedGroupPermissionItem, value);
        }
    }

    public string PermissionSearchTerm
    {
        get => permissionSearchTerm;
        set
        {
            this.RaiseAndSetIfChanged(ref permissionSearchTerm, value);
            // Each change to the search text rebuilds the visible permission rows.
            UpdateCurrentGroupPermissionItems();
        }
    }
    /// <summary>
    /// The group literally named "Administrators" is always read-only, and every group is read-only
    /// for a user without permission to modify permissions.
    /// </summary>
    public bool PermissionsReadOnly => selectedGroupItem?.Name == "Administrators" || !settingsUser.CanModifyPermissions;

    public async void OnAddUser()
    {
        // A user limited to their own group can only create users in that group, and the group
        // choice is locked in the dialog.
        string g = "";
        if (settingsUser.RestrictAddUsersToOwnGroup)
            g = settingsUser.GroupName;

        UserWindowViewModel context = new (null, g, settings.Users, !settingsUser.RestrictAddUsersToOwnGroup, true, false, !settings.ServerSettings.IsDisableComplexPassword);
        await base.ShowDialog(context);
        if (context.OK)
        {
            // The duplicate check ignores case, so "Admin" and "admin" count as the same user.
            foreach (VigilUser user in settings.Users.Users)
            {
                if (context.User.Username.ToLower() == user.Username.ToLower())
                {
                    await base.Prompt(VigilLocalization.GetString("IDS_ERRUSEREXIST", "The specified user already exists."));
                    return;
                }
            }
            settings.Users.Users.Add(context.User);
            // A new user always gets a group entry, even an empty one. EditSelectedUser removes
            // empty entries instead.
            settings.Users.UserGroups[context.User.Username] = [];
            if (!String.IsNullOrEmpty(context.UserGroup))
                settings.Users.UserGroups[context.User.Username].Add(context.UserGroup);
            SetDirty();

            RefreshUI("UserItems");
        }
    }

    public void OnEditUser()
    {
        EditSelectedUser();
    }

    public async void OnDeleteUser()
    {
        if (selectedUserItem != null && CanEditUser)
        {
            var prompt = VigilLocalization.GetString("IDS_DELETEUSERPROMPT", "You are about to delete the selected user. Do you wish to continue?");

            // The delete is confirmed first, then checked against the last-administrator rule, so
            // a refused delete still shows the confirmation.
            if (await Prompt(prompt, VigilLocalization.GetString("IDS_DELETEUSER", "Delete Selected User"), VigilMessageBox.Icon.Question, VigilMessageBox.Buttons.YesNo) == VigilMessageBox.Result.No)
                return;

            // Deleting the only remaining member of the Administrators group is refused.
            if (settings.Users.IsAdministrator(selectedUserItem.Username) && settings.Users.AdministratorCount == 1)
            {
                prompt = VigilLocalization.GetString("IDS_CANTDELETELASTADMIN", "You must have at least one user who belongs to the Administrators group.");
                await Prompt(prompt);
                return;
            }

            // Removal matches the username exactly, case included.
            settings.Users.Users.RemoveAll(u => u.Username == selectedUserItem.Username);
            settings.Users.UserGroups.Remove(selectedUserItem.Username);

            SetDirty();
            RefreshUI("UserItems");
        }
    }

    public async void OnAddGroup()
    {
        GroupWindowViewModel context = new();
        await base.ShowDialog(context);
        if (context.OK)
        {
            // Group names must be unique ignoring case.
            foreach (string group in settings.Users.Groups)
            {
                if (context.Name.ToLower() == group.ToLower())
                {
                    await base.Prompt(VigilLocalization.GetString("IDS_ERRGROUPEXISTS", "A group with that name already exists."));
                    return;
                }
            }

            settings.Users.Groups.Add(context.Name);
            SetDirty();
            // The group list is rebuilt before selecting the new group by exact name, so its
            // permissions load at once.
            SetupGroupsItems();

            SelectedGroupItem = groupItems.SingleOrDefault(g => g.Name == context.Name);
        }
    }

    public async void OnDeleteGroup()
    {
        var doDelete = selectedGroupItem != null;
        if (doDelete)
            doDelete = await Prompt(VigilLocalization.GetString("IDS_CONFIRM_DELETE_ENTIRE_GROUP", "You are about to delete an entire group. Continue?"), VigilLocalization.GetString("IDS_DELETESELGROUP", "Delete Selected Group"), VigilMessageBox.Icon.Question, VigilMessageBox.Buttons.YesNo) == VigilMessageBox.Result.Yes;

        if (doDelete)
        {
            // Deleting a group also removes it from every user's group list and drops its
            // permission entry. Users who only had that group keep an empty list.
            settings.Users.Groups.Remove(selectedGroupItem.Name);
            foreach (var ug in settings.Users.UserGroups.Values)
                ug.Remove(selectedGroupItem.Name);
            settings.Users.GroupPermissions.Remove(selectedGroupItem.Name);
            SetDirty();
            SetupGroupsItems();
        }
    }

    public void PermissionSelectAll()
    {
        // The loop toggles each row in a copy of the current, possibly filtered, rows. Afterwards
        // the rows are rebuilt from the updated state.
        foreach (var i in currentPermissionItems.ToList())
            i.Enabled = true;

        UpdateCurrentGroupPermissionItems();
    }

    public void PermissionSelectNone()
    {
        foreach (var i in currentPermissionItems.ToList())
            i.Enabled = false;

        UpdateCurrentGroupPermissionItems();
    }

    public void PermissionSearchClear()
    {
        // Setting the property rather than the field runs the rebuild of the permission rows.
        PermissionSearchTerm = "";
    }

    public async void OnFailsafeAdministrator()
    {
        // The dialog starts from the stored fail-safe username and no group. Only its username and
        // password are saved back.
        VigilUser user = new()
        {
            Username = settings.Users.FailSafeAdministratorUsername
        };

        UserWindowViewModel context = new(user, "", settings.Users, false, true, false, !settings.ServerSettings.IsDisableComplexPassword);
        await base.ShowDialog(context);

        if (context.OK)
        {
            settings.Users.FailSafeAdministratorUsername = context.User.Username;
            settings.Users.FailSafeAdministratorPassword = context.User.Password;
            SetDirty();
        }
    }

    public void InitializeVCACore()
    {
        // Both collections are cleared and filled again from settings, so items built earlier are
        // dropped along with their event hooks.
        vcaServerItems.Clear();
        vcaServerChannelItems.Clear();

        foreach (VigilVCAServer s in settings.VCACoreSettings.VCAServers)
        {
            VCAServerItem i = new()
            {
                VCAServer = s
            };
            // Any edit made inside a server or channel row marks the settings as changed.
            i.Updated += (_, _) => { SetDirty(); };
            vcaServerItems.Add(i);

            foreach (var sc in s.Channels)
            {
                // The channel's VigilChannel value indexes the camera list directly.
                var camSettings = settings.CameraSetup.CameraSettings[sc.VigilChannel];

                VCAServerChannelItem ci = new()
                {
                    VCAServerChannel = sc,
                    VCAServer = s.Name,
                    CameraName = camSettings.Name,
                    RTSPUrl = sc.UseMainStream ? camSettings.NetworkCameraSettings.URL : camSettings.NetworkCameraSettings.SubstreamURL
                };
                ci.Updated += (_, _) => { SetDirty(); };
                vcaServerChannelItems.Add(ci);
            }
        }

        // Adding channels depends on the server count, which has just changed.
        RefreshUI("CanAddVCAServerChannel");
    }

    private async void AddVCAServerItem()
    {
        VCAServerEditWindowViewModel context = new(null, settings.VCACoreSettings, server);
        await base.ShowDialog(context);

        if (context.OK && context.VCAServer != null)
        {
            settings.VCACoreSettings.VCAServers.RemoveAll(s => 
                s.IPAddress.ToLower() == context.VCAServer.IPAddress.ToLower() && 
                s.HTTPPort == context.VCAServer.HTTPPort);
            settings.VCACoreSettings.VCAServers.Add(context.VCAServer);
            SetDirty();
            InitializeVCACore();
            await PromptVCAServerApplySettings();
        }
    }

    public async void EditSelectedVCAServer()
    {
        if (selectedVCAServerItem == null)
            return;

        VCAServerEditWindowViewModel context = new(selectedVCAServerItem.VCAServer, settings.VCACoreSettings, server);
        await base.ShowDialog(context);

        if (context.OK && context.VCAServer != null)
        {
            // The edited server replaces the old one by ID, and ends up last in the list.
            settings.VCACoreSettings.VCAServers.RemoveAll(s => s.ID == selectedVCAServerItem.VCAServer.ID);
            settings.VCACoreSettings.VCAServers.Add(context.VCAServer);
            SetDirty();
            InitializeVCACore();
            UpdateVCAServerAnalyticsDevices();
            await PromptVCAServerApplySettings();
        }
    }

    public async void DeleteSelectedVCAServer()
    {
        if (selectedVCAServerItem == null ||
            await Prompt(VigilLocalization.GetString("IDS_DELETE_SELECTED_DEVICE_PROMPT", "Are you sure you want to delete the selected device?"), null, VigilMessageBox.Icon.Question, VigilMessageBox.Buttons.OKCancel) != VigilMessageBox.Result.OK)
            return;

        // Removing a server also removes its channels from the rebuilt channel list. The analytics
        // update that follows then drops devices that pointed at them.
        settings.VCACoreSettings.VCAServers.Remove(selectedVCAServerItem.VCAServer);
        SetDirty();
        InitializeVCACore();
        UpdateVCAServerAnalyticsDevices();
    }

    public void EditSelectedVCAServerChannel()
    {
        if (selectedVCAServerChannelItem != null)
            EditVCAServerChannel(selectedVCAServerChannelItem.VCAServerChannel);
    }

    public async void EditVCAServerChannel(VigilVCAServerChannel? vcaChannel)
    {
        // A null channel opens the dialog to create one. The same path handles both new and edited
        // channels.
        VCAServerChannelEditWindowViewModel context = new(vcaChannel, settings, caps, server);
        await base.ShowDialog(context);

        if (context.OK)
        {
            // The result is saved only if its server ID matches an existing server. Otherwise
            // nothing is stored and no prompt is shown.
            VigilVCAServer? parent = settings.VCACoreSettings.VCAServers
                .FirstOrDefault(s => s.ID == context.VCAServerChannel.VCAServerID);

            if (parent != null)
            {
                // Removing any channel with the same ID first means an edit replaces the old entry
                // and a new channel is simply appended.
                parent.Channels.RemoveAll(c => c.ID == context.VCAServerChannel.ID);
                parent.Channels.Add(context.VCAServerChannel);

                SetDirty();
                InitializeVCACore();
                UpdateVCAServerAnalyticsDevices();
                await PromptVCAServerApplySettings();
            }
        }
    }

    public async void DeleteSelectedVCAServerChannel()
    {
        if (selectedVCAServerChannelItem == null ||
            await Prompt(VigilLocalization.GetString("IDS_PROMPT_DELETE_VIDEO_SOURCE", "Are you sure you want to delete the selected video source?"), null, VigilMessageBox.Icon.Question, VigilMessageBox.Buttons.OKCancel) != VigilMessageBox.Result.OK)
            return;

        var parent = settings.VCACoreSettings.VCAServers
            .FirstOrDefault(s => s.ID == selectedVCAServerChannelItem.VCAServerChannel.VCAServerID);
        if (parent != null)
        {
            parent.Channels.Remove(selectedVCAServerChannelItem.VCAServerChannel);

            SetDirty();
            InitializeVCACore();
            UpdateVCAServerAnalyticsDevices();
            await PromptVCAServerApplySettings();
        }
    }

    /// <summary>
    /// This method reads vcaServerChannelItems, so it must run after InitializeVCACore has rebuilt
    /// that collection from the current settings.
    /// </summary>
    private void UpdateVCAServerAnalyticsDevices()
    {
        List<VigilAnalyticsDevice> devicesToRemove = [];
        foreach (var dev in settings.ExternalAnalytics.Devices)
        {
            // Camera numbers on devices are one higher than channel indexes. A device with camera
            // number 3 matches the channel whose VigilChannel is 2.
            var vcaChannel = vcaServerChannelItems.FirstOrDefault(i => i.VCAServerChannel.VigilChannel == (dev.VigilCameraNumber - 1))?.VCAServerChannel;
            if (vcaChannel != null)
            {
                // A type 9 device on a VCA channel takes that channel's number and its server's
                // address, port and login. A device of any other type on that camera is removed.
                if (dev.DeviceTypeID == 9)
                {
                    dev.DataChannel = vcaChannel.VCAChannel;

                    var parent = settings.VCACoreSettings.VCAServers
                        .FirstOrDefault(s => s.ID == vcaChannel.VCAServerID);
                    if (parent != null)
                    {
                        dev.DataURL = parent.IPAddress;
                        dev.HTTPPort = parent.HTTPPort;
                        dev.Username = parent.Username;
                        dev.Password = parent.Password;
                    }
                }
                else
                {
                    devicesToRemove.Add(dev);
                }
            }
            else if (dev.DeviceTypeID == 9)
            {
                devicesToRemove.Add(dev);
            }
        }
        // Removals are collected and applied after the loop, because a List cannot be changed
        // while foreach walks it.
        foreach (var dev in devicesToRemove)
            settings.ExternalAnalytics.Devices.Remove(dev);
    }

    private async Task PromptVCAServerApplySettings()
    {
        await Prompt(VigilLocalization.GetString("IDS_VCA_ANALYTICS_SAVE_SETTINGS_FIRST", "Please apply server settings before configuring VCA Server analytics for individual network cameras."));
    }

    public bool CanEditVCAServer => selectedVCAServerItem != null;
    /// <summary>
    /// Channels can only be added once at least one server exists.
    /// </summary>
    public bool CanAddVCAServerChannel => vcaServerItems.Count > 0;
    public bool CanEditVCAServerChannel => selectedVCAServerChannelItem != null;

    public VCAServerItem? SelectedVCAServerItem
    {
        get => selectedVCAServerItem;
        set
        {
            // The edit and delete commands depend on the selection, so the flag is refreshed with
            // it.
            this.RaiseAndSetIfChanged(ref selectedVCAServerItem, value);
            RefreshUI("CanEditVCAServer");
        }
    }

    public VCAServerChannelItem? SelectedVCAServerChannelItem
    {
        get => selectedVCAServerChannelItem;
        set
        {
            this.RaiseAndSetIfChanged(ref selectedVCAServerChannelItem, value);
            RefreshUI("CanEditVCAServerChannel");
        }
    }

    /// <summary>
    /// Command handlers start the async work and return without waiting for it.
    /// </summary>
    public void OnAddVCAServer()
    {
        AddVCAServerItem();
    }

    public void OnEditVCAServer()
    {
        EditSelectedVCAServer();
    }

    public void OnDeleteVCAServer()
    {
        DeleteSelectedVCAServer();
    }

    public void OnAddVCAServerChannel()
    {
        // Passing null opens the channel dialog in create mode.
        EditVCAServerChannel(null);
    }

    public void OnEditVCAServerChannel()
    {
        EditSelectedVCAServerChannel();
    }

    public void OnDeleteVCAServerChannel()
    {
        DeleteSelectedVCAServerChannel();
    }
}
