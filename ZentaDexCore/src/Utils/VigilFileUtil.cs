/*
 * Decides whether an update package may be applied by comparing the version given for the package
 * with the running server's version and with the version of an installed executable under the
 * Vigil folders. VGLCheckVersion gets the installed version through GetInstalledProductVersion.
 * That method either takes the server context's version or resolves an EnumVigilFile to candidate
 * folders and a file name, then reads that file's version resource. When the product yields
 * nothing, the package file name is matched against known substrings to pick an EnumVigilFile
 * instead. No state is kept between calls, and every lookup reads the file system again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;
using Vigil.Utils;

namespace ZentaDex.Core.Utils;

internal static class VigilFileUtil
{
    /// <summary>
    /// Outcomes of VGLCheckVersion. That method returns Ok, NeedUpdateServer, OdlerVersion,
    /// AppNotInstalled or VGLFileNoVersionIfo.
    /// </summary>
    public enum EnumVGLUpdateCheckResult
    {
        eVGLUpdateCheckOk,
        eVGLUpdateCheckNeedUpdateServer,
        eVGLUpdateCheckOdlerVersion,
        eVGLUpdateCheckSameVersion,
        eVGLUpdateCheckAppNotInstalled,
        eVGLUpdateCheckVGLFileNoVersionIfo,
        eVGLUpdateCheckNoSUPKey
    }

    /// <summary>
    /// Product identifiers for update packages. The first member is fixed at 1 and each later one
    /// adds one, so values run from 1 to 22 in declaration order. Inserting or reordering members
    /// shifts every later number.
    /// </summary>
    public enum EnumVGLProductID
    {
        eUPDATE_PRODUCT_ZENTADEX = 1,
        eUPDATE_PRODUCT_VIGIL_CLIENT,
        eUPDATE_PRODUCT_VFS_SERVER,
        eUPDATE_PRODUCT_HEALTH_MONITOR,
        eUPDATE_PRODUCT_UPDATE_SERVICE,
        eUPDATE_PRODUCT_HD_VIEWER,
        eUPDATE_PRODUCT_VPOS,
        eUPDATE_PRODUCT_VCM,
        eUPDATE_PRODUCT_DLL_UPDATE,
        eUPDATE_PRODUCT_VRM,
        eUPDATE_PRODUCT_GATEKEEPER_VS,
        eUPDATE_PRODUCT_VIGIL_DLL,
        eUPDATE_PRODUCT_SERVER_DOC,
        eUPDATE_PRODUCT_CLIENT_DOC,
        eUPDATE_PRODUCT_VCM_DOC,
        eUPDATE_PRODUCT_DLL_UPDATE_V6,
        eUPDATE_PRODUCT_REMOTE_UPDATER,
        eUPDATE_PRODUCT_VCM_CLIENT,
        eUPDATE_PRODUCT_VCM_SERVICE,
        eUPDATE_PRODUCT_ANALOG_SETTINGS_UTIL,
        eUPDATE_PRODUCT_EASY_SETUP_WIZARD,
        eUPDATE_PRODUCT_ANALYTICS_BRIDGE
    }

    /// <summary>
    /// Classifies the package for nProductID whose version text is vglVersion. serverContext must
    /// not be null, because the server version is always read. vglVersion must not be null, because
    /// it is split directly. An equal version counts as Ok wherever versions are compared.
    /// </summary>
    public static EnumVGLUpdateCheckResult VGLCheckVersion(EnumVGLProductID nProductID, string vglFileName, string vglVersion, ZentaDexContext serverContext)
    {
        // Read for every product, not only the server, because it drives the NeedUpdateServer rule
        // for the other products below.
        Version installVersionServer = GetInstalledProductVersion(EnumVGLProductID.eUPDATE_PRODUCT_ZENTADEX, serverContext);
        // Null when the product has no case in GetInstalledProductVersion or when its executable
        // is not found in any candidate folder.
        Version installVersionVGL = GetInstalledProductVersion(nProductID, serverContext);

        if(installVersionVGL == null)
        {
            // Products with no case in GetInstalledProductVersion, such as
            // eUPDATE_PRODUCT_HEALTH_MONITOR and eUPDATE_PRODUCT_DLL_UPDATE_V6, reach this step.
            // Here the executable is inferred from the package file name. A name matching no
            // pattern also leaves this null.
            installVersionVGL = GetVigilFileVersionByVGLFileName(vglFileName);
        }

        Version vglFileVersion = null;
        // Only the first three dot-separated parts are used and any further parts are ignored.
        // With fewer than three parts, vglFileVersion stays null.
        string[] vglNumber = vglVersion.Split('.');

        if (vglNumber.Length >= 3)
        {
            // The third part becomes the Revision and Build is fixed at 0, so "5.20.100" gives
            // 5.20.0.100. Each part is passed to NoneExceptionConvert.ToInt32WithDefault with 0 as
            // the default argument.
            vglFileVersion = new Version(NoneExceptionConvert.ToInt32WithDefault(vglNumber[0], 0), NoneExceptionConvert.ToInt32WithDefault(vglNumber[1], 0), 0, NoneExceptionConvert.ToInt32WithDefault(vglNumber[2], 0));
        }

        // When all three versions are known, the rule depends on the product.
        if (installVersionServer != null
            && installVersionVGL != null
            && vglFileVersion != null
            )
        {
            if (nProductID == EnumVGLProductID.eUPDATE_PRODUCT_DLL_UPDATE_V6)
            {
                // Whenever all three versions are known, this product is reported as OdlerVersion
                // whatever the numbers are.
                return EnumVGLUpdateCheckResult.eVGLUpdateCheckOdlerVersion;
            }
            else if (nProductID == EnumVGLProductID.eUPDATE_PRODUCT_ZENTADEX || nProductID == EnumVGLProductID.eUPDATE_PRODUCT_DLL_UPDATE)
            {
                if (vglFileVersion.CompareTo(installVersionVGL) < 0)
                {
                    return EnumVGLUpdateCheckResult.eVGLUpdateCheckOdlerVersion;
                }
                else
                {
                    return EnumVGLUpdateCheckResult.eVGLUpdateCheckOk;
                }
            }
            else
            {
                if (vglFileVersion.CompareTo(installVersionServer) == 0 && vglFileVersion.CompareTo(installVersionVGL) >= 0)
                {
                    return EnumVGLUpdateCheckResult.eVGLUpdateCheckOk;
                }
                else if (vglFileVersion.CompareTo(installVersionServer) != 0)
                {
                    // Any difference from the server, higher or lower, returns NeedUpdateServer
                    // whatever the installed product version is.
                    return EnumVGLUpdateCheckResult.eVGLUpdateCheckNeedUpdateServer;
                }
                else if (vglFileVersion.CompareTo(installVersionVGL) < 0)
                {
                    return EnumVGLUpdateCheckResult.eVGLUpdateCheckOdlerVersion;
                }
            }
        }
        else if (installVersionVGL != null && vglFileVersion != null)
        {
            // With the server version unknown, the package is compared only with the installed
            // product, and equal or newer is Ok.
            if (vglFileVersion.CompareTo(installVersionVGL) < 0)
            {
                return EnumVGLUpdateCheckResult.eVGLUpdateCheckOdlerVersion;
            }
            else
            {
                return EnumVGLUpdateCheckResult.eVGLUpdateCheckOk;
            }

        }
        else if (installVersionVGL == null)
        {
            // Tested before the package version, so an uninstalled product is reported as
            // AppNotInstalled even when vglVersion also had fewer than three parts.
            return EnumVGLUpdateCheckResult.eVGLUpdateCheckAppNotInstalled;
        }
        else if (vglFileVersion == null)
        {
            // Reached when the product is installed but vglVersion had fewer than three
            // dot-separated parts, for example "5.20".
            return EnumVGLUpdateCheckResult.eVGLUpdateCheckVGLFileNoVersionIfo;
        }
        else
        {
            return EnumVGLUpdateCheckResult.eVGLUpdateCheckOk;
        }

        return EnumVGLUpdateCheckResult.eVGLUpdateCheckVGLFileNoVersionIfo;
    }

    /// <summary>
    /// The server, DLL update, Vigil DLL and server documentation products use
    /// serverContext.ServerVersion. The other products read the file version of one executable, and
    /// documentation products use the application they belong to. eUPDATE_PRODUCT_HEALTH_MONITOR
    /// and eUPDATE_PRODUCT_DLL_UPDATE_V6 have no case and return null.
    /// </summary>
    public static Version GetInstalledProductVersion(EnumVGLProductID vglID, ZentaDexContext serverContext)
    {
        Version vgver = null;
        switch (vglID)
        {
            case EnumVGLProductID.eUPDATE_PRODUCT_ZENTADEX:
                vgver = serverContext.ServerVersion;
                break;
            case EnumVGLProductID.eUPDATE_PRODUCT_VIGIL_CLIENT:
                vgver = GetVigilFileVersion(EnumVigilFile.eVigilClientEXE);
                break;
            case EnumVGLProductID.eUPDATE_PRODUCT_VFS_SERVER:
                vgver = GetVigilFileVersion(EnumVigilFile.eVigilVFSServiceEXE);
                break;
            case EnumVGLProductID.eUPDATE_PRODUCT_UPDATE_SERVICE:
                vgver = GetVigilFileVersion(EnumVigilFile.eVigilUpdateEXE);
                break;
            case EnumVGLProductID.eUPDATE_PRODUCT_HD_VIEWER:
                vgver = GetVigilFileVersion(EnumVigilFile.eVigilHDViewerEXE);
                break;
            case EnumVGLProductID.eUPDATE_PRODUCT_VPOS:
                vgver = GetVigilFileVersion(EnumVigilFile.eVPOSEXE);
                break;
            case EnumVGLProductID.eUPDATE_PRODUCT_VCM:
                vgver = GetVigilFileVersion(EnumVigilFile.eVigilVCMClientEXE);
                break;
            case EnumVGLProductID.eUPDATE_PRODUCT_DLL_UPDATE:
                vgver = serverContext.ServerVersion;
                break;
            case EnumVGLProductID.eUPDATE_PRODUCT_VRM:
                vgver = GetVigilFileVersion(EnumVigilFile.eVigilVRMEXE);
                break;
            case EnumVGLProductID.eUPDATE_PRODUCT_GATEKEEPER_VS:
                vgver = GetVigilFileVersion(EnumVigilFile.eGatekeeperVSEXE);
                break;
            case EnumVGLProductID.eUPDATE_PRODUCT_VIGIL_DLL:
                vgver = serverContext.ServerVersion;
                break;
            case EnumVGLProductID.eUPDATE_PRODUCT_SERVER_DOC:
                vgver = serverContext.ServerVersion;
                break;
            case EnumVGLProductID.eUPDATE_PRODUCT_CLIENT_DOC:
                vgver = GetVigilFileVersion(EnumVigilFile.eVigilClientEXE);
                break;
            case EnumVGLProductID.eUPDATE_PRODUCT_VCM_DOC:
                vgver = GetVigilFileVersion(EnumVigilFile.eVigilVCMClientEXE);
                break;
            case EnumVGLProductID.eUPDATE_PRODUCT_VCM_CLIENT:
                vgver = GetVigilFileVersion(EnumVigilFile.eVigilVCMClientEXE);
                break;
            case EnumVGLProductID.eUPDATE_PRODUCT_VCM_SERVICE:
                vgver = GetVigilFileVersion(EnumVigilFile.eVigilVCMServiceEXE);
                break;
            case EnumVGLProductID.eUPDATE_PRODUCT_ANALOG_SETTINGS_UTIL:
                vgver = GetVigilFileVersion(EnumVigilFile.eVigilAnalogSettingsUtilityExe);
                break;
            case EnumVGLProductID.eUPDATE_PRODUCT_EASY_SETUP_WIZARD:
                vgver = GetVigilFileVersion(EnumVigilFile.eVigilEasySetupWizardEXE);
                break;
            case EnumVGLProductID.eUPDATE_PRODUCT_REMOTE_UPDATER:
                vgver = GetVigilFileVersion(EnumVigilFile.eVigilRemoteUpdaterEXE);
                break;
            case EnumVGLProductID.eUPDATE_PRODUCT_ANALYTICS_BRIDGE:
                vgver = GetVigilFileVersion(EnumVigilFile.eVigilAnalyticsBridgeEXE);
                break;
            default:
                break;
        }
        return vgver;
    }

    /// <summary>
    /// Formats an installed file's version as major.minor.build, with minor padded to two digits
    /// and build to four. Returns an empty string when the file is not found in any candidate
    /// folder.
    /// </summary>
    public static String GetVigilFileVersionString(EnumVigilFile eFile)
    {
        Version version = GetVigilFileVersion(eFile);

        if (version != null)
        {
            // Components a Version was not given are -1, so each is clamped to 0 before
            // formatting.
            int iMajor = Math.Max(0, version.Major);
            int iMinor = Math.Max(0, version.Minor);
            int iBuild = Math.Max(0, Math.Max(version.Revision, version.Build));

            return String.Format("{0}.{1:00}.{2:0000}", iMajor, iMinor, iBuild);
        }

        return "";
    }

    /// <summary>
    /// Tries the candidate folders in the order GetVigilFileAppPaths lists them and returns the
    /// version of the first folder that holds the file. An empty folder list, or no existing file,
    /// gives null.
    /// </summary>
    private static Version GetVigilFileVersion(EnumVigilFile eFile)
    {
        foreach (string appPath in GetVigilFileAppPaths(eFile))
        {
            FileVersionInfo versionInfo = GetFileVersion(Path.Combine(appPath, GetVigilFileName(eFile)));
            if (versionInfo != null)
            {
                // The version is parsed from the FileVersion string. If the file exists but that
                // string is missing or not in a form Version accepts, the constructor throws and
                // the exception leaves this method.
                return new Version(versionInfo.FileVersion);
            }
        }

        return null;
    }

    /// <summary>
    /// Lists the folders where a file may be installed, most preferred first. Files with no case,
    /// including eEndVigilFileEnum, get an empty list, so their version lookup gives null.
    /// </summary>
    private static List<string> GetVigilFileAppPaths(EnumVigilFile eFile)
    {
        List<string> appPaths = new List<string>();
        switch (eFile)
        {
            case EnumVigilFile.eATLCameraControlDLL:
            case EnumVigilFile.eATLPOSDLL:
                // Folder names are appended by plain concatenation, so these paths rely on
                // VigilFolderPathX86 ending with a separator. The cases that use the Vigil folder
                // itself strip that trailing backslash instead.
                appPaths.Add(Global.VigilFolderPathX86() + "Server");
                break;
            case EnumVigilFile.eATLIPCameraDLL:
            case EnumVigilFile.eCSIIPCameraDLL:
            case EnumVigilFile.eVigilUpdateEXE:
            case EnumVigilFile.eVigilVCMServiceEXE:
            case EnumVigilFile.eSVCStreamServerEXE:
            case EnumVigilFile.eSVCPosMonitorEXE:
                appPaths.Add(StringUtil.DelTrailingBackslash(Global.VigilFolderPathX86()));
                break;
            case EnumVigilFile.eVigilAudioTalkDLL:
            case EnumVigilFile.eVigilDaemonDLL:
            case EnumVigilFile.eVigilDIODLL:
            case EnumVigilFile.eVigilIPCameraDLL:
                // These DLLs are looked up in the Windows system folder rather than under the
                // Vigil folder.
                appPaths.Add(StringUtil.DelTrailingBackslash(Environment.GetFolderPath(Environment.SpecialFolder.System)));
                break;
            case EnumVigilFile.eGatekeeperVSEXE:
                appPaths.Add(Global.VigilFolderPathX86() + "GatekeeperVS");
                break;
            case EnumVigilFile.eVPOSEXE:
                appPaths.Add(Global.VigilFolderPathX86() + "POS Reporter");
                break;
            case EnumVigilFile.eVigilClientEXE:
            case EnumVigilFile.eDVRLinkEXE:
                // The client, VCM and VRM executables each have two folder names. The first folder
                // that contains the file wins.
                appPaths.Add(Global.VigilFolderPathX86() + "VIGIL Client");
                appPaths.Add(Global.VigilFolderPathX86() + "Client");
                break;
            case EnumVigilFile.eVigilHDViewerEXE:
                appPaths.Add(Global.VigilFolderPathX86() + "HD Viewer");
                break;
            case EnumVigilFile.eVigilVCMClientEXE:
                appPaths.Add(Global.VigilFolderPathX86() + "VCM Client");
                appPaths.Add(Global.VigilFolderPathX86() + "VCM");
                break;
            case EnumVigilFile.eVigilVFSServiceEXE:
                appPaths.Add(Global.VigilFolderPathX86() + "VFS");
                break;
            case EnumVigilFile.eVigilVRMEXE:
                appPaths.Add(Global.VigilFolderPathX86() + "VIGIL VRM");
                appPaths.Add(Global.VigilFolderPathX86() + "VRM");
                break;
            case EnumVigilFile.eGatekeeperEXE:
                appPaths.Add(Global.VigilFolderPathX86() + "Gatekeeper");
                break;
            case EnumVigilFile.ePicoLCDExe:
                appPaths.Add(Global.VigilFolderPathX86() + "picoLCD");
                break;
            case EnumVigilFile.eTSIEXE:
                appPaths.Add(Global.VigilFolderPathX86() + "EasyView");
                break;
            case EnumVigilFile.eVDMEXE:
            case EnumVigilFile.eVDMClientEXE:
            case EnumVigilFile.eSVCVDMEXE:
                appPaths.Add(Global.VigilFolderPathX86() + "VDM");
                break;
            case EnumVigilFile.eSVCSweepLogEXE:
                appPaths.Add(Global.VigilFolderPathX86() + "SWEEPLOG");
                break;
            case EnumVigilFile.eVigilAnalyticsBridgeEXE:
                appPaths.Add(Global.VigilFolderPathX86() + "Vigil Analytics Bridge");
                break;
            case EnumVigilFile.eVigilMediaServerEXE:
                appPaths.Add(Global.VigilFolderPathX86() + "Media Server");
                break;
            case EnumVigilFile.eVigilInstallWizardEXE:
                appPaths.Add(Global.VigilFolderPathX86() + "Installation Wizard");
                break;
            case EnumVigilFile.eVSXIPSetupEXE:
                appPaths.Add(Global.VigilFolderPathX86() + "Utility");
                break;
            case EnumVigilFile.eVigilANPREXE:
                appPaths.Add(Global.VigilFolderPathX86() + "ANPR");
                break;
            case EnumVigilFile.eSVCRenneviaEXE:
                appPaths.Add(Global.VigilFolderPathX86() + "Rennevia");
                break;
            case EnumVigilFile.eVigilWebControlOCX:
                appPaths.Add(Global.VigilFolderPathX86() + "VigilWebControl");
                break;
            case EnumVigilFile.eSVCDataManagerEXE:
                appPaths.Add(Global.VigilFolderPathX86() + "Data Manager");
                break;
            case EnumVigilFile.eVigilEasySetupWizardEXE:
                String easySetupDir = Global.VigilFolderPathX86() + "Easy Installation Wizard";
                // Only the folder's existence decides. If "Easy Installation Wizard" exists it is
                // used even when the executable is not in it, and "Easy Setup Wizard" is then
                // never tried.
                if(!Directory.Exists(easySetupDir))
                {
                    easySetupDir = Global.VigilFolderPathX86() + "Easy Setup Wizard";
                }

                appPaths.Add(easySetupDir);
                break;
            case EnumVigilFile.eVigilRemoteUpdaterEXE:
                appPaths.Add(Global.VigilFolderPathX86() + "Vigil Remote Updater");
                break;
            case EnumVigilFile.eVigilONVIFServerExE:
                appPaths.Add(Global.VigilFolderPathX86() + "ONVIF Server");
                break;
            case EnumVigilFile.eVigilAnalogSettingsUtilityExe:
                appPaths.Add(Global.VigilFolderPathX86() + "Analog Settings Utility");
                break;
            case EnumVigilFile.eVigilFacialRecognitionExe:
                appPaths.Add(Global.VigilFolderPathX86() + "Facial Recognition");
                break;
            case EnumVigilFile.eVigilAnalogSettingsUtilityV500Exe:
                appPaths.Add(Global.VigilFolderPathX86() + "Analog Settings Utility - V500");
                break;
            case EnumVigilFile.eVigilCloudPluginExe:
                // The cloud plugin and the 64-bit analytics DLL sit under the ProgramFiles special
                // folder instead of VigilFolderPathX86 and are joined with Path.Combine.
                appPaths.Add(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), @"VIGIL\Cloud Plugin"));
                break;
            case EnumVigilFile.eATLExternalAnalyticsDLL:
                appPaths.Add(Path.Combine(Global.VigilFolderPathX86(), @"Vigil Analytics Bridge"));
                break;
            case EnumVigilFile.eATLExternalAnalytics64DLL:
                appPaths.Add(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), @"VIGIL\Server\ATL"));
                break;
            default:
                break;
        }
        return appPaths;
    }

    /// <summary>
    /// Returns the bare file name searched for in each folder from GetVigilFileAppPaths. Values
    /// with no case, including eEndVigilFileEnum, give an empty string.
    /// </summary>
    public static String GetVigilFileName(EnumVigilFile eFile)
    {
        switch (eFile)
        {
            case EnumVigilFile.eATLCameraControlDLL:
                return "ATLCameraControl.dll";
            case EnumVigilFile.eATLIPCameraDLL:
                return "ATLIPCamera.dll";
            case EnumVigilFile.eATLPOSDLL:
                return "ATLPOS.dll";
            case EnumVigilFile.eCSIIPCameraDLL:
                return "CSIIPCamera.dll";
            case EnumVigilFile.eVigilAudioTalkDLL:
                return "VigilAudioTalk.dll";
            case EnumVigilFile.eVigilDaemonDLL:
                return "VigilDaemon.dll";
            case EnumVigilFile.eVigilDIODLL:
                return "VigilDIO.dll";
            case EnumVigilFile.eVigilIPCameraDLL:
                return "VigilIPCamera.dll";
            case EnumVigilFile.eGatekeeperVSEXE:
                return "GatekeeperVS.exe";
            case EnumVigilFile.eVPOSEXE:
                return "V-POS.exe";
            case EnumVigilFile.eVigilClientEXE:
                return "Vigil Client.exe";
            case EnumVigilFile.eVigilHDViewerEXE:
                return "VigilHDViewer.exe";
            case EnumVigilFile.eVigilUpdateEXE:
                return "VigilUpdate.exe";
            case EnumVigilFile.eVigilVCMClientEXE:
                return "VCM.exe";
            case EnumVigilFile.eVigilVCMServiceEXE:
                return "SVCVCM.exe";
            case EnumVigilFile.eVigilVFSServiceEXE:
                return "SVCFileSystem.exe";
            case EnumVigilFile.eVigilVRMEXE:
                return "VigilVRM.exe";
            case EnumVigilFile.eGatekeeperEXE:
                return "Gatekeeper.exe";
            case EnumVigilFile.ePicoLCDExe:
                return "picoLCD.exe";
            case EnumVigilFile.eTSIEXE:
                return "TSI.exe";
            case EnumVigilFile.eVDMEXE:
                return "VDM.exe";
            case EnumVigilFile.eVDMClientEXE:
                return "VDMClient.exe";
            case EnumVigilFile.eSVCVDMEXE:
                return "SVCVDM.exe";
            case EnumVigilFile.eSVCSweepLogEXE:
                return "SVCSweepLog.exe";
            case EnumVigilFile.eSVCStreamServerEXE:
                return "SVCStreamServer.exe";
            case EnumVigilFile.eVigilAnalyticsBridgeEXE:
                return "VigilAnalyticsBridge.exe";
            case EnumVigilFile.eVigilMediaServerEXE:
                return "VIGILMediaServer.exe";
            case EnumVigilFile.eVigilInstallWizardEXE:
                return "VIGIL Installation Wizard.exe";
            case EnumVigilFile.eSVCPosMonitorEXE:
                return "SVCPOSMonitor.exe";
            case EnumVigilFile.eVSXIPSetupEXE:
                return "VISIXIPSetup.exe";
            case EnumVigilFile.eDVRLinkEXE:
                return "DVRLink.exe";
            case EnumVigilFile.eVigilANPREXE:
                return "Vigil ANPR.exe";
            case EnumVigilFile.eSVCRenneviaEXE:
                return "SVCRennevia.exe";
            case EnumVigilFile.eVigilWebControlOCX:
                return "VigilWebControl.ocx";
            case EnumVigilFile.eSVCDataManagerEXE:
                return "SVCDataManager.exe";
            case EnumVigilFile.eVigilEasySetupWizardEXE:
                return "VIGIL Easy Setup Wizard.exe";
            case EnumVigilFile.eVigilRemoteUpdaterEXE:
                return "VIGIL Remote Updater.exe";
            case EnumVigilFile.eVigilONVIFServerExE:
                return "VIGIL ONVIF Server.exe";
            case EnumVigilFile.eVigilAnalogSettingsUtilityExe:
                return "VIGIL Analog Settings Utility.exe";
            case EnumVigilFile.eVigilFacialRecognitionExe:
                return "VIGIL Facial Recognition.exe";
            case EnumVigilFile.eVigilAnalogSettingsUtilityV500Exe:
                return "VIGIL Analog Settings Utility - V500.exe";
            case EnumVigilFile.eVigilCloudPluginExe:
                return "VIGILCloudPlugin.exe";
            case EnumVigilFile.eATLExternalAnalyticsDLL:
                return "ATLExternalAnalytics.dll";
            case EnumVigilFile.eATLExternalAnalytics64DLL:
                return "ATLExternalAnalytics64.dll";
            default:
                return "";
        }
    }

    /// <summary>
    /// Returns null only when no file exists at the path. An existing file yields a FileVersionInfo
    /// even if it carries no version resource.
    /// </summary>
    private static FileVersionInfo GetFileVersion(string file)
    {
        if (File.Exists(file))
        {
            return FileVersionInfo.GetVersionInfo(file);
        }

        return null;
    }

    /// <summary>
    /// Used by VGLCheckVersion when the product lookup gave null. It turns the package name into an
    /// EnumVigilFile and reads that file's version.
    /// </summary>
    private static Version GetVigilFileVersionByVGLFileName(String sFullName)
    {
        EnumVigilFile eFile = GetVigilFileTypeByVGLFileName(sFullName);

        switch (eFile)
        {
            case EnumVigilFile.eVDMEXE:
                // A VDM package may belong to any of three executables in the VDM folder. ?? moves
                // on only when the previous lookup returned null, so the first one found wins.
                return GetVigilFileVersion(EnumVigilFile.eVDMEXE) ??
                       GetVigilFileVersion(EnumVigilFile.eVDMClientEXE) ??
                       GetVigilFileVersion(EnumVigilFile.eSVCVDMEXE);
            default:
                return GetVigilFileVersion(eFile);
        }
    }

    /// <summary>
    /// Lowercases the name and treats '+' as a space, then returns the file type for the first
    /// pattern the name contains. With no match it returns eEndVigilFileEnum, which leads to a null
    /// version and so to AppNotInstalled in VGLCheckVersion.
    /// </summary>
    private static EnumVigilFile GetVigilFileTypeByVGLFileName(String sFullName)
    {
        // Example: "Vigil+Client+Update+6.zip" becomes "vigil client update 6.zip", which contains
        // "vigil client update " and maps to eVigilClientEXE.
        String sName = sFullName.ToLower().Replace("+", " ");

        if (sName.Contains("zentadexupdate"))
        {
            return EnumVigilFile.eVigilUpdateEXE;
        }
        else if (sName.Contains("vigilclientupdate "))
        {
            return EnumVigilFile.eVigilClientEXE;
        }
        else if (sName.Contains("vigil client update "))
        {
            return EnumVigilFile.eVigilClientEXE;
        }
        else if (sName.Contains("vigilclientupdate(withnet)"))
        {
            return EnumVigilFile.eVigilClientEXE;
        }
        else if (sName.Contains("vigil client update-dvplayer"))
        {
            return EnumVigilFile.eVigilClientEXE;
        }
        else if (sName.Contains("vigilvfsupdate"))
        {
            return EnumVigilFile.eVigilVFSServiceEXE;
        }
        else if (sName.Contains("vigilupdateserviceupdate"))
        {
            return EnumVigilFile.eVigilUpdateEXE;
        }
        else if (sName.Contains("vigilhdviewerupdate"))
        {
            return EnumVigilFile.eVigilHDViewerEXE;
        }
        else if (sName.Contains("posreporterupdate"))
        {
            return EnumVigilFile.eVPOSEXE;
        }
        else if (sName.Contains("vigilvcmupdate"))
        {
            return EnumVigilFile.eVigilVCMClientEXE;
        }
        else if (sName.Contains("vigilvrmupdate"))
        {
            return EnumVigilFile.eVigilVRMEXE;
        }
        else if (sName.Contains("gatekeepervsupdate"))
        {
            return EnumVigilFile.eGatekeeperEXE;
        }
        else if (sName.Contains("zentadexdllpatch(v6)"))
        {
            // The "(v6)" name is tested before the shorter "zentadexdllpatch" that it also
            // contains. Both map to eVigilUpdateEXE, so the order does not change the result.
            return EnumVigilFile.eVigilUpdateEXE;
        }
        else if (sName.Contains("zentadexdllpatch"))
        {
            return EnumVigilFile.eVigilUpdateEXE;
        }
        else if (sName.Contains("vigildecoderdllpatch"))
        {
            return EnumVigilFile.eVigilUpdateEXE;
        }
        else if (sName.Contains("vigilclientusersguideupdate"))
        {
            // User guide packages resolve to the executable of the application they document.
            return EnumVigilFile.eVigilClientEXE;
        }
        else if (sName.Contains("zentadexusersguideupdate"))
        {
            return EnumVigilFile.eVigilUpdateEXE;
        }
        else if (sName.Contains("vigilvcmusersguideupdate"))
        {
            return EnumVigilFile.eVigilVCMClientEXE;
        }
        else if (sName.Contains("vigilremoteupdaterupdate"))
        {
            return EnumVigilFile.eVigilRemoteUpdaterEXE;
        }
        else if (sName.Contains("vigilanalogsettingsutilityupdate"))
        {
            return EnumVigilFile.eVigilAnalogSettingsUtilityExe;
        }
        else if (sName.Contains("vigilanalyticsbridgeupdate"))
        {
            return EnumVigilFile.eVigilAnalyticsBridgeEXE;
        }                
        else if (sName.Contains("vigileasysetupupdate"))
        {
            return EnumVigilFile.eVigilEasySetupWizardEXE;
        }
        else if (sName.Contains("vigilvcmclientupdate"))
        {
            return EnumVigilFile.eVigilVCMClientEXE;
        }
        else if (sName.Contains("vigilvcmserverupdate"))
        {
            return EnumVigilFile.eVigilVCMServiceEXE;
        }
        else if (sName.Contains("vigilonvifserverupdate"))
        {
            return EnumVigilFile.eVigilONVIFServerExE;
        }
        else if (sName.Contains("vigilvdmupdate"))
        {
            // eVDMEXE gets special handling in GetVigilFileVersionByVGLFileName, which also tries
            // the VDM client and VDM service executables.
            return EnumVigilFile.eVDMEXE;
        }            
        else if (sName.Contains("vigilwebupdate"))
        {
            return EnumVigilFile.eVigilWebControlOCX;
        }
        return EnumVigilFile.eEndVigilFileEnum;
    }

    /// <summary>
    /// Values start at 0 in declaration order. eEndVigilFileEnum is the last member and the
    /// no-match result of GetVigilFileTypeByVGLFileName, and it has no folder list or file name.
    /// </summary>
    public enum EnumVigilFile
    {
        eATLCameraControlDLL,
        eATLIPCameraDLL,
        eATLPOSDLL,
        eCSIIPCameraDLL,
        eVigilAudioTalkDLL,
        eVigilDaemonDLL,
        eVigilDIODLL,
        eVigilIPCameraDLL,
        eGatekeeperVSEXE,
        eVPOSEXE,
        eVigilClientEXE,
        eVigilHDViewerEXE,
        eVigilUpdateEXE,
        eVigilVCMServiceEXE,
        eVigilVCMClientEXE,
        eVigilVFSServiceEXE,
        eVigilVRMEXE,
        eGatekeeperEXE,
        ePicoLCDExe,
        eTSIEXE,
        eVDMEXE,
        eVDMClientEXE,
        eSVCVDMEXE,
        eSVCSweepLogEXE,
        eSVCStreamServerEXE,
        eVigilAnalyticsBridgeEXE,
        eVigilMediaServerEXE,
        eVigilInstallWizardEXE,
        eSVCPosMonitorEXE,
        eVSXIPSetupEXE,
        eDVRLinkEXE,
        eVigilANPREXE,
        eSVCRenneviaEXE,
        eVigilWebControlOCX,
        eSVCDataManagerEXE,
        eVigilEasySetupWizardEXE,
        eVigilRemoteUpdaterEXE,
        eVigilONVIFServerExE,
        eVigilAnalogSettingsUtilityExe,
        eVigilFacialRecognitionExe,
        eVigilAnalogSettingsUtilityV500Exe,
        eVigilCloudPluginExe,
        eATLExternalAnalyticsDLL,
        eATLExternalAnalytics64DLL,
        eEndVigilFileEnum
    }
}
