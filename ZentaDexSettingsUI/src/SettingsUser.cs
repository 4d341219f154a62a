/*
 * Turns a user's admin flag and list of granted integer codes into yes/no answers the settings UI
 * can query. Every Can property and RestrictAddUsersToOwnGroup go through HasPermission, which
 * passes any admin and otherwise looks the enum's value up in the list. CanChangeSettings needs
 * the base Settings code plus at least one tab code: a non-admin holding only 50 gets false, while
 * one holding 50 and 58 gets true.
 */
using System.Collections.Generic;

namespace ZentaDex.Settings.UI
{
    public class SettingsUser
    {
        /// <summary>
        /// Only the numeric values matter: each is the integer searched for in the permissions
        /// list, so changing a value changes which granted code unlocks the property.
        /// </summary>
        public enum SettingsPerms
        {   
            Settings = 50,
            CameraSetupTab = 58,
            ServerSettingsTab = 52,
            MediaDrivesTab = 53,
            UsersTab = 51,
            RelaysAlarmsTab = 56,
            PosDataTab = 57,
            AudioTab = 62,
            EmailOverviewTab = 12100,
            OSSettingsTab = 12200,
            CodecSettings = 59,
            PTZ = 90,
            CameraReordering = 2026700,
            UserAuditSettings = 10800,
            AnalogOutConfig = 91,
            ComPortsTab = 54,
            AddRemoveUsers = 2025800,
            AddRemoveGroups = 2026600,
            ModifyPermissions = 2025700,
            RestrictAddUsersToOwnGroup = 2025900,
            AudioRecorder = 64,
            AudioLive = 3500,
        }

        public string UserName { get; private set; }
        public string GroupName { get; private set; }
        private readonly bool isAdmin;
        /// <summary>
        /// Stored by reference as passed in, so later changes the caller makes to the list change
        /// the answers; it must be non-null for a non-admin, since HasPermission calls Contains on
        /// it.
        /// </summary>
        private readonly List<int> permissions;

        public SettingsUser(string username, string groupname, bool isAdmin, List<int> permissions)
        {
            this.isAdmin = isAdmin;
            this.permissions = permissions;
            UserName = username;
            GroupName = groupname;
        }

        //Admin User or Settings enabled
        public bool CanChangeSettings => HasPermission(SettingsPerms.Settings) && (CanCameraSetupTab || CanServerSettingsTab || CanMediaDrivesTab || CanUsersTab || CanRelaysAlarmsTab || CanPosDataTab || CanAudioTab || CanEmailOverviewTab || CanOSSettingsTab);
        //Admin User or Camera Setup Tab enabled
        public bool CanCameraSetupTab => HasPermission(SettingsPerms.CameraSetupTab);
        //Admin User or Server Settings Tab enabled
        public bool CanServerSettingsTab => HasPermission(SettingsPerms.ServerSettingsTab);
        //Admin User or Media Drives Tab enabled
        public bool CanMediaDrivesTab => HasPermission(SettingsPerms.MediaDrivesTab);
        //Admin User or Users Tab enabled
        public bool CanUsersTab => HasPermission(SettingsPerms.UsersTab);
        //Admin User or Relays/Alarms Tab enabled
        public bool CanRelaysAlarmsTab => HasPermission(SettingsPerms.RelaysAlarmsTab);
        /// <summary>
        /// These four tab checks, with the ones above, feed the any-tab test inside
        /// CanChangeSettings.
        /// </summary>
        public bool CanPosDataTab => HasPermission(SettingsPerms.PosDataTab);
        public bool CanAudioTab => HasPermission(SettingsPerms.AudioTab);
        public bool CanEmailOverviewTab => HasPermission(SettingsPerms.EmailOverviewTab);
        public bool CanOSSettingsTab => HasPermission(SettingsPerms.OSSettingsTab);
        //VCA Core Tab will be tied to Camera Setup Settings
        public bool CanVCACoreTab => HasPermission(SettingsPerms.CameraSetupTab);

        //Admin User or Codec Settings
        public bool CanCodecSettings => HasPermission(SettingsPerms.CodecSettings);
        public bool CanPTZ => HasPermission(SettingsPerms.PTZ);
        public bool CanReorderCameras => HasPermission(SettingsPerms.CameraReordering);

        public bool CanUserAuditSettings => HasPermission(SettingsPerms.UserAuditSettings);
        public bool CanAnalogOutConfig => HasPermission(SettingsPerms.AnalogOutConfig);
        public bool CanComPortsTab => HasPermission(SettingsPerms.ComPortsTab);

        //Admin User or Can Add/Remove Users
        public bool CanAddRemoveUsers => HasPermission(SettingsPerms.AddRemoveUsers);
        public bool CanAddRemoveGroups => HasPermission(SettingsPerms.AddRemoveGroups);
        public bool CanModifyPermissions => HasPermission(SettingsPerms.ModifyPermissions);
        /// <summary>
        /// Inverts the usual admin shortcut: an admin always gets false here, while a non-admin
        /// gets true only when code 2025900 is in the list.
        /// </summary>
        public bool RestrictAddUsersToOwnGroup => !isAdmin && HasPermission(SettingsPerms.RestrictAddUsersToOwnGroup);//is not admin so all other checks pass

        public bool CanAudioRecorder => HasPermission(SettingsPerms.AudioRecorder);

        private bool HasPermission(SettingsPerms perm)
        {
            // The admin check runs first, so for an admin the list is never read; otherwise
            // Contains does a linear search over the codes.
            return isAdmin || permissions.Contains((int)perm);
        }
    }
}
