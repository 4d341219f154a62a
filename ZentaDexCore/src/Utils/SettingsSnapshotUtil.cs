/*
 * Moves server settings to and from a file payload carried inside an ATLREQUESTLib Request. Export
 * writes either a raw registry export or a VigilConf config file into a temp file and attaches it
 * to the request. Import decodes the base64 payload into a temp file, stops the recorder and the
 * Vigil services, and replaces the registry settings from a registry snapshot or a config file. It
 * then either reboots the machine or restarts the services. VigilConf runs its COM operations
 * asynchronously, so both config helpers poll its Status every 100 ms until ConfigActionComplete
 * sees a terminal state.
 */
using System;
using System.IO;
using ATLAUDITLib;
using ATLREQUESTLib;
using ATLVIGILCONFLib;
using Serilog;
using ZentaDex.Core.Logging;
using ZentaDex.Core.VigilServices;
using Vigil.Localization;
using Vigil.PInvoke;

namespace ZentaDex.Core.Utils
{
    internal static class SettingsSnapshotUtil
    {
        /// <summary>
        /// Serializes imports so two callers cannot stop services, rewrite the registry and reboot
        /// at the same time.
        /// </summary>
        private static readonly object lockObject = new object();

        /// <summary>
        /// Exports Settings Snapshot to the XML Request what need to be sent on the calling site
        /// </summary>
        public static bool ExportSettingsSnapShot(Request req, bool bRegSnapShot)
        {
            bool bRetVal = false;
            // GetTempFileName creates an empty file on disk; it is removed at the end of both
            // branches.
            string sTempFile = Path.GetTempFileName();
            if (bRegSnapShot)
            {
                RegistryUtil.ExportRegKey(RegistryHive.LocalMachine, "Software\\ZenleBex\\Vigil DVR", sTempFile);
                req.AddParam("RegSnapshot", "True");
                // The parameter name carries the HKLM path of the exported key so the receiver
                // knows where the data belongs.
                req.AddParamFromFile("HKLM\\Software\\ZenleBex\\Vigil DVR", sTempFile, true);
                bRetVal = true;
            }
            else
            {
                req.AddParam("SettingsSnapShot", "True");
                // The config branch reports success only when VigilConf ends in the ConfExported
                // state.
                if (ExportConfigFile(sTempFile))
                {
                    req.AddParamFromFile("SnapShot", sTempFile, true);
                    bRetVal = true;
                }
            }
            try
            {
                // A failed delete is only logged and does not change the result.
                File.Delete(sTempFile);
            }
            catch (Exception ex)
            {
                Log.Warning(ex.ToString());
            }
            return bRetVal;
        }

        /// <summary>
        /// Imports a snapshotted settings file from a client
        /// </summary>
        /// <param name="sSettings">The embedded XML that the client sent over</param>
        /// <returns>True if successful, false if not</returns>
        public static bool ImportSettingsSnapShot(string sSettings, bool bRegSnapShot, ZentaDexContext serverContext,
            string sRegistryPathFilter = "", bool bImportRegistryOnly = false, bool bReboot = true)
        {
            // Payloads of 1024 characters or fewer are rejected before anything is stopped: a
            // 1024-character string returns false, while a 1025-character one proceeds.
            if (sSettings == null || sSettings.Length <= 1024)
            {
                return false;
            }

            lock (lockObject) // lock due to usage of serverContext.RebootSystem()
            {
                // Created inside the lock so the file and the service shutdown belong to one
                // import.
                string sTempFile = Path.GetTempFileName();

                /* write out settings file to filesystem */
                using (FileStream fs = new FileStream(sTempFile, FileMode.Create))
                {
                    // Invalid base64 throws FormatException here, before the recorder or services
                    // are stopped, so the exception leaves the system running.
                    byte[] data = Convert.FromBase64String(sSettings);
                    fs.Write(data, 0, data.Length);
                }

                AuditLog.AddEntry(Languages.GetLanString(10507), eErrorLevel.eInformation, "Apply Snapshot");
                // The recorder is stopped before the services, and the else branch below restarts
                // them in reverse order.
                serverContext.Recorder.StopRecorder();
                ServiceManager.StopVigilServices();

                if (bRegSnapShot)
                {
                    // Both keys and all their subkeys are emptied first, so the import does not
                    // merge with old values.
                    RegistryUtil.ClearRegKey(RegistryHive.LocalMachine, "Software\\ZenleBex\\Vigil DVR", true);
                    RegistryUtil.ClearRegKey(RegistryHive.LocalMachine, "SOFTWARE\\ZenleBex\\ExternalAnalytics", true);

                    RegistryUtil.ImportRegKey(RegistryHive.LocalMachine, "Software\\ZenleBex\\Vigil DVR", sTempFile);

                    // This makes a new ID for this server to receive new peformance monitoring/audit log DB entries
                    RegistryUtil.DeleteValue(RegistryHive.LocalMachine, "Software\\ZenleBex\\Vigil DVR", "DVRGUID");
                }
                else
                {
                    // Either replaces the whole settings key or, with a filter, only the matching
                    // subkeys; bImportRegistryOnly skips applying the rest of the config file.
                    ImportConfigFile(sTempFile, sRegistryPathFilter, bImportRegistryOnly);
                }

                File.Delete(sTempFile); /* free up file */

                // With the default bReboot = true, the machine is rebooted instead of restarting
                // services, and the lock is still held while RebootSystem runs.
                if (bReboot)
                {
                    serverContext.RebootSystem("Import Settings Snapshot", "", "", false);
                }
                else
                {
                    ServiceManager.StartVigilServices();
                    serverContext.Recorder.StartRecorder();
                }
                return true;
            }
        }

        /// <summary>
        /// Bundles both registry keys into sTempRegFile and has VigilConf write the config file to
        /// sTempFile, which embeds that registry data.
        /// </summary>
        private static bool ExportConfigFile(string sTempFile)
        {
            VigilConf conf = new VigilConf();

            string sTempRegFile = Path.GetTempFileName();
            RegistryUtil.ExportRegKeysToFile(RegistryHive.LocalMachine, "Software\\ZenleBex\\Vigil DVR", sTempRegFile);

            // Same target file as the previous call, but with purgeFile false (its default is
            // true), so the first export's contents are not purged.
            RegistryUtil.ExportRegKeysToFile(RegistryHive.LocalMachine, "SOFTWARE\\ZenleBex\\ExternalAnalytics", sTempRegFile,
                RegistryView.Default, RegistryUtil.EXPORT_REG_FILE_VERSION, false);

            conf.Filename = sTempFile;
            // TempFileName tells VigilConf where to take the registry data from; Filename is the
            // config file it produces.
            conf.TempFileName = sTempRegFile;
            // Silent mode with a zero window handle keeps the COM component from showing UI or
            // posting progress to a window.
            conf.SilentMode = true;
            conf.UpdateHwnd = 0;
            conf.ExportConf();

            //wait for COM to complete
            while (!ConfigActionComplete(conf.Status))
            {
                // The loop has no timeout; it ends only when Status reaches one of the states
                // listed in ConfigActionComplete.
                System.Threading.Thread.Sleep(100);
            }

            // Export failure and version-mismatch states also end the loop, but they yield false
            // here.
            return conf.Status == eVigilConfStatus.VigilConf_ConfExported;
        }

        /// <summary>
        /// Gets a registry data file from the config file in one of two ways, then clears the
        /// target keys and imports that data.
        /// </summary>
        private static bool ImportConfigFile(string sTempFile, string sRegistryPathFilter = "", bool bImportRegistryOnly = false)
        {
            VigilConf conf = new VigilConf();
            conf.Filename = sTempFile;
            conf.SilentMode = true;
            conf.IgnoreVersionCheck = true;
            conf.UpdateHwnd = 0;

            string sTemp = "";
            bool bSuccess = false;
            bool bImportRegistryOnlyTemp = false;
            if (!bImportRegistryOnly)
            {
                conf.ImportConf();

                // The do-while sleeps once before the first status check, giving ImportConf time
                // to move off its starting state.
                do
                {
                    System.Threading.Thread.Sleep(100);
                } while (!ConfigActionComplete(conf.Status));

                // After a full import, VigilConf reports where it placed the extracted registry
                // data; this file is not deleted here.
                sTemp = conf.TempFileName;
                bSuccess = conf.Status == eVigilConfStatus.VigilConf_ConfImported;
            }
            else
            {
                sTemp = Path.GetTempFileName();
                // Marks sTemp as a file this method created, so it is deleted after the import.
                bImportRegistryOnlyTemp = true;
                bSuccess = conf.ExtractRegistryFile(sTemp);
            }

            // On failure, or if the registry file is absent, the method returns before any
            // registry key is touched.
            if (!bSuccess || !File.Exists(sTemp))
            {
                return false;
            }

            bool bRetVal = false;

            // An empty filter clears the whole settings key. Otherwise only direct subkeys whose
            // full path contains the filter, ignoring case, are deleted. For example, "easylink"
            // matches "Software\ZenleBex\Vigil DVR\EasyLink", while "vigil" matches every subkey
            // because it appears in the shared prefix.
            if (string.IsNullOrEmpty(sRegistryPathFilter))
            {
                RegistryUtil.ClearRegKey(RegistryHive.LocalMachine, "Software\\ZenleBex\\Vigil DVR", true);
            }
            else
            {
                var list = RegistryUtil.GetSubKeyNames(RegistryHive.LocalMachine, "Software\\ZenleBex\\Vigil DVR");
                foreach (var k in list)
                {
                    if (("Software\\ZenleBex\\Vigil DVR" + "\\" + k).ToLower().Contains(sRegistryPathFilter.ToLower()))
                    {
                        RegistryUtil.DeleteKey(RegistryHive.LocalMachine, "Software\\ZenleBex\\Vigil DVR" + "\\" + k);
                    }
                }
            }

            // The same filter is passed on, so the import can be limited to the subkeys that were
            // just deleted.
            bRetVal = RegistryUtil.ImportRegKeyFromFile(RegistryHive.LocalMachine, "Software\\ZenleBex\\Vigil DVR", sTemp,
                RegistryUtil.EXPORT_REG_FILE_VERSION, sRegistryPathFilter);

            if (bImportRegistryOnlyTemp)
            {
                // if we are only importing registry data from config, we need to clean up this temporary file
                try
                {
                    File.Delete(sTemp);
                }
                catch (Exception e)
                {
                    Log.Warning(e.ToString());
                }
            }

            return bRetVal;
        }

        /// <summary>
        /// Covers the success, failure and version-mismatch outcomes of export, import and registry
        /// extraction; any other status keeps the callers polling.
        /// </summary>
        private static bool ConfigActionComplete(eVigilConfStatus e)
        {
            return e == eVigilConfStatus.VigilConf_ExtractRegistryFile ||
                   e == eVigilConfStatus.VigilConf_ConfExportFailed ||
                   e == eVigilConfStatus.VigilConf_ConfExported ||
                   e == eVigilConfStatus.VigilConf_ConfImportFailed ||
                   e == eVigilConfStatus.VigilConf_ConfIncorrectVersion ||
                   e == eVigilConfStatus.VigilConf_ConfImported;
        }
    }
}
