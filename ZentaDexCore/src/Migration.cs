using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;

using ATLVIGILLib;
using Vigil.Common.Definitions;
using Vigil.PInvoke;
using Serilog;
using ZentaDex.Core.Utils;
using ZentaDex.Core.VigilServices;

namespace ZentaDex.Core
{
    class Migration
    {
        /// <summary>
        /// Runs every step on every call. The 64-bit step goes first so later steps read settings
        /// after they have been moved. MigrateIPCams has no done-flag and re-disables the same
        /// cameras each time.
        /// </summary>
        public static void RunMigration()
        {
            MigrateVigil32To64();
            MigrateIPCams();
            MigrateGlobalMaxDaysStorage();
            MigratePermissions();
        }

        /// <summary>
        /// Migrate from x86 to x64 - migrate local/legacy Vigil settings to WOW6432Node
        /// </summary>
        private static void MigrateVigil32To64()
        {
            // The done-flag is written in the finally block only when the migration completes, so
            // a run that throws is retried on the next call.
            if (RegistryUtil.ReadBoolValue(RegistryHive.LocalMachine, Global.REG_KEY_VIGIL_DVR, "MigratedTo64Bit", false, RegistryView.Registry64))
                return;

            bool bCompleted = false;
            try
            {
                // First, check HKLM64
                string sGuid = RegistryUtil.ReadStringValue(RegistryHive.LocalMachine, Global.REG_KEY_VIGIL_DVR, "DVRGUID", "", RegistryView.Registry64);

                // Beginning with Vigil 16.12.3789.1 we can no longer use Virtual Store

                if (string.IsNullOrEmpty(sGuid))
                {
                    // FCP with old 16.12 version BUG!  Included the WOW6432 key
                    string sVsKeyRoot = RegistryUtil.FindVirtualStoreKey("SOFTWARE\\WOW6432Node\\ZENLELIX Tech\\Vigil DVR");
                    if (!string.IsNullOrEmpty(sVsKeyRoot))
                    {
                        // Scan all users in Virtual Store
                        sGuid = RegistryUtil.ReadStringValue(RegistryHive.Users, sVsKeyRoot, "DVRGUID");
                    }
                }

                // Migration happens only when a DVRGUID exists in the 64-bit view or in a user's
                // virtual store; otherwise only the done-flag is set.
                if (!string.IsNullOrEmpty(sGuid))
                {
                    Log.Information("Running settings migration...");

                    // Upon service restart, we'll see a value here, and we can migrate the x86 32-bit settings to the 64-bit.

                    // Terminate Vigil process (it will restart after we finish)

                    // Migrate Virtual Store HKCU to HKLM
                    ZentaDex.Core.VigilServices.ServiceManager.StopVigilServices();

                    // Services are stopped before any key is exported, imported or deleted, so
                    // nothing rewrites them mid-move.
                    MigrateVirtualStoreToHKLM32();

                    string tmpFileName = Path.GetTempFileName();
                    string analyticsTmpFileName = Path.GetTempFileName();

                    // Exported from the 64-bit view. Both files are then imported twice, first to
                    // a target ending in " OLD" and then to the original path, before the 64-bit
                    // keys are deleted.
                    RegistryUtil.ExportRegKeysToFile(RegistryHive.LocalMachine, Global.REG_KEY_VIGIL_DVR, tmpFileName, RegistryView.Registry64, 1, true);
                    RegistryUtil.ExportRegKeysToFile(RegistryHive.LocalMachine, @"SOFTWARE\ZENLELIX Tech\ExternalAnalytics", analyticsTmpFileName, RegistryView.Registry64, 1, true);

                    // Delete Vigil registry folder, if exists, since .reg file doesn't contain recursive folder deletion
                    RegistryUtil.ImportRegKeyFromFile(RegistryHive.LocalMachine, Global.REG_KEY_VIGIL_DVR, tmpFileName, 1, "", RegistryView.Registry64, Global.REG_KEY_VIGIL_DVR + " OLD");
                    RegistryUtil.ImportRegKeyFromFile(RegistryHive.LocalMachine, @"SOFTWARE\ZENLELIX Tech\ExternalAnalytics", analyticsTmpFileName, 1, "", RegistryView.Registry64, @"SOFTWARE\ZENLELIX Tech\ExternalAnalytics OLD");

                    RegistryUtil.ImportRegKeyFromFile(RegistryHive.LocalMachine, Global.REG_KEY_VIGIL_DVR, tmpFileName, 1);
                    RegistryUtil.ImportRegKeyFromFile(RegistryHive.LocalMachine, @"SOFTWARE\ZENLELIX Tech\ExternalAnalytics", analyticsTmpFileName, 1);

                    // LanguageModule is removed from the migrated settings.
                    RegistryUtil.DeleteValue(RegistryHive.LocalMachine, Global.REG_KEY_VIGIL_DVR, "LanguageModule");
                    RegistryUtil.DeleteKey(RegistryHive.LocalMachine, Global.REG_KEY_VIGIL_DVR, RegistryView.Registry64);
                    RegistryUtil.DeleteKey(RegistryHive.LocalMachine, @"SOFTWARE\ZENLELIX Tech\ExternalAnalytics", RegistryView.Registry64);

                    File.Delete(tmpFileName);
                    File.Delete(analyticsTmpFileName);

                    Log.Information("Settings migration completed.");
                }
                bCompleted = true;
            }
            catch (Exception ex)
            {
                Log.Error("Settings migration failed. " + ex.ToString());
            }
            finally
            {
                if (bCompleted)
                {
                    RegistryUtil.WriteBoolValue(RegistryHive.LocalMachine, Global.REG_KEY_VIGIL_DVR, "MigratedTo64Bit", true, RegistryView.Registry64, false);
                    RegistryUtil.WriteBoolValue(RegistryHive.LocalMachine, @"SOFTWARE\ZENLELIX Tech\ExternalAnalytics", "MigratedTo64Bit", true, RegistryView.Registry64, false);
                }
            }
        }

        private static void MigrateVirtualStoreToHKLM32()
        {
            const string WOW64_KEY = "SOFTWARE\\WOW6432Node\\ZENLELIX Tech";

            try
            {
                // Hive numbers as text, used to retarget the exported lines from Users to
                // LocalMachine.
                string sSearchKey = ((int)RegistryHive.Users).ToString();
                string sReplaceKey = ((int)RegistryHive.LocalMachine).ToString();

                // Only the first user with a virtual store copy is migrated, because the loop
                // breaks after it.
                foreach (string sSubKey in RegistryUtil.GetSubKeyNames(RegistryHive.Users, ""))
                {
                    string virtualStoreMachine = sSubKey + "\\SOFTWARE\\Classes\\VirtualStore\\MACHINE\\SOFTWARE\\WOW6432Node\\ZENLELIX Tech";
                    if (RegistryUtil.KeyExists(RegistryHive.Users, virtualStoreMachine))
                    {
                        // Migrate Virtual Store subkeys/values, recursively
                        string tmpFileName = Path.GetTempFileName();
                        string tmpFileName2 = Path.GetTempFileName();

                        RegistryUtil.ExportRegKeysToFile(RegistryHive.Users, virtualStoreMachine, tmpFileName, RegistryView.Default, 1, true);

                        // Replace HKEY_USERS -> HKEY_LOCAL_MACHINE and remove virtual store portion of key path
                        using (StreamReader sr = new(tmpFileName))
                        {
                            using (StreamWriter sw = new(tmpFileName2))
                            {
                                while (!sr.EndOfStream)
                                {
                                    // Swaps the hive number and replaces the per-user virtual
                                    // store path with WOW64_KEY, so the import lands under
                                    // LocalMachine.
                                    sw.WriteLine(sr.ReadLine().Replace(sSearchKey, sReplaceKey).Replace(virtualStoreMachine, WOW64_KEY));
                                }
                            }
                        }

                        RegistryUtil.ImportRegKeyFromFile(RegistryHive.LocalMachine, WOW64_KEY, tmpFileName2, 1);

                        // Remove Virtual store key, so Windows won't rebuild this again
                        RegistryUtil.DeleteKey(RegistryHive.Users, virtualStoreMachine);

                        File.Delete(tmpFileName);
                        File.Delete(tmpFileName2);

                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Warning("FixVirtualStore failed: " + ex.ToString());
            }
        }

        private static void MigrateIPCams()
        {
            // Disable any dahua SIP cams

            // There are crashes in ZentaDex and PLAY, that we could not find.  Decided to remove
            // SIP dahua integration until ONVIF is complete.

            ATLVIGILLib.Settings pSetup = new();
            // Camera slots 0 to 255. Only enabled cameras of the two SIP types are written back,
            // disabled.
            for (int i = 0; i < Global.CAMACC_CAMERAS; i++)
            {
                tagIPCameraSettings pSetting = pSetup.get_IPCameraSettings(i, false);
                if (pSetting.bEnable != 0 && (pSetting.nType == (int)VigilIpVideoServerModels.IPCAM_DAHUA_SIP || pSetting.nType == (int)VigilIpVideoServerModels.IPCAM_GENERIC_SIP))
                {
                    pSetting.bEnable = 0;
                    pSetup.set_IPCameraSettings(i, false, ref pSetting);
                }
            }
        }

        /// <summary>
        /// Global IsMaxDatesOfStorageEnabled & MaxDatesOfStorage
        /// was ported to a per camera/channel setting for Vigil 19.20
        /// </summary>
        private static void MigrateGlobalMaxDaysStorage()
        {
            // The enabled flag is deleted at the end, which stops this from running again. If an
            // exception occurs before that, the whole copy is retried on the next start.
            if (!RegistryUtil.ReadBoolValue(RegistryHive.LocalMachine, Global.REG_KEY_VIGIL_DVR, "IsMaxDatesOfStorageEnabled", false))
                return;

            //Get Old Global Settings
            int nMaxDays = RegistryUtil.ReadIntValue(RegistryHive.LocalMachine, Global.REG_KEY_VIGIL_DVR, "MaxDatesOfStorage", 90);

            //Set Values for All Video Cameras/Channels
            for (int i = 1; i <= 256; i++)
            {
                // Video channels are numbered from 1, so keys run Channel1 to Channel256.
                string key = $"{Global.REG_KEY_VIGIL_DVR}\\Channel{i}";
                RegistryUtil.WriteBoolValue(RegistryHive.LocalMachine, key, "ChannelMaxDaysStorageEnabled", true);

                RegistryUtil.WriteIntValue(RegistryHive.LocalMachine, key, "ChannelMaxDaysStorage", nMaxDays);
            }

            //Set Values for All Audio channels
            int n = 0;  
            // Audio devices are numbered from 0. The loop stops at the first missing DeviceN key,
            // so devices after a gap are not updated.
            while (true)
            {
                string key = $"{Global.REG_KEY_AUDIO}\\Device{n}";
                if (!RegistryUtil.KeyExists(RegistryHive.LocalMachine, key))
                    break;

                RegistryUtil.WriteBoolValue(RegistryHive.LocalMachine, key, "ChannelMaxDaysStorageEnabled", true);
                RegistryUtil.WriteIntValue(RegistryHive.LocalMachine, key, "ChannelMaxDaysStorage", nMaxDays);

                n++;
            }

            //Delete Old Values
            RegistryUtil.DeleteValue(RegistryHive.LocalMachine, Global.REG_KEY_VIGIL_DVR, "IsMaxDatesOfStorageEnabled");
            RegistryUtil.DeleteValue(RegistryHive.LocalMachine, Global.REG_KEY_VIGIL_DVR, "MaxDatesOfStorage");
        }

        /// <summary>
        /// The done-flag is written after the block only when no command fails, so a failed run is
        /// retried.
        /// </summary>
        private static void MigratePermissions()
        {
            /// 2026000 ViewPreAlarm
            /// 2026100 ViewPostAlarm
            /// 2026200 ExportPreAlarm 
            /// 2026300 ExportPostAlarm
            /// 2026400 Covert
            /// 2026500 AdministratePostAlarm

            if (RegistryUtil.ReadIntValue(RegistryHive.LocalMachine, Global.REG_KEY_VIGIL_DVR_MIGRATION, "MigratePermissions", 0) < 1)
            {
                // Six permissions give seven commands: one DELETE, then one INSERT per permission
                // for every group. The DELETE goes first so the INSERTs don't duplicate rows.
                string[] Permissions = { "2026000", "2026100", "2026200", "2026300", "2026400", "2026500" };
                List<string> sqlCommands = new()
                {
                    //Delete Old Stuff
                    $"DELETE FROM grouppermission WHERE permission_id in ({String.Join(",", Permissions)})"
                };

                //Add All Groups to New Permissions
                foreach (string P in Permissions)
                    sqlCommands.Add($"INSERT INTO grouppermission(groupname, permission_id) SELECT groupname, {P} FROM groups");

                // A failing command skips all the commands after it.
                try
                {
                    foreach (string SQL in sqlCommands)
                    {
                        // Each command opens its own connection, so the commands do not share a
                        // transaction.
                        using (var vigilDvrConnection = DatabaseUtil.GetVigilDvrDB())
                        {
                            using SqlCommand sqlCommand = new(SQL, vigilDvrConnection);
                            sqlCommand.ExecuteNonQuery();
                        }
                    }
                }
                catch (Exception e)
                {
                    Log.Warning($"MigratePermissions error: {e}");
                    return;
                }
            }

            //Mark Migration as completed
            RegistryUtil.WriteIntValue(RegistryHive.LocalMachine, Global.REG_KEY_VIGIL_DVR_MIGRATION, "MigratePermissions", 1);
        }
    }
}
