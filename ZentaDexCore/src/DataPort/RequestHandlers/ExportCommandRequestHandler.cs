/*
 * Handles the export-related commands of the data port. BuildResponse reads the Operation field,
 * runs the matching Process method, and then appends Result, which is "Invalid" for an operation
 * it does not know. Destination listings come from a DestinationManager loaded from the registry
 * on each call. Folder browsing uses GetFolderContents and HasSubfolder against the server's own
 * file system. ServerLocalExport builds one RemoteExportItem per camera from tab-separated
 * "camera:value" fields, then walks the request's records with MoveFirst/MoveNext to collect
 * source files and destinations, so the parser cursor is rewound before each pass.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using ATLEXTERNALANALYTICSLib;
using ATLIPCAMERALib;
using ATLPARSERLib;
using ATLREQUESTLib;
using ATLVIGILLib;
using Vigil.PInvoke;
using Vigil.Utils;
using ZentaDex.Core.Analytics;
using ZentaDex.Core.Analytics.External;
using ZentaDex.Core.Destinations;
using ZentaDex.Core.ExportAuditing;
using ZentaDex.Core.RemoteExporting;
using ZentaDex.Core.Users;
using ZentaDex.Core.Utils;

namespace ZentaDex.Core.DataPort.RequestHandlers
{
    class ExportCommandRequestHandler : RequestHandler
    {
        public ExportCommandRequestHandler(Parser request, Socket socket, ZentaDexContext serverContext) : base(request, socket, serverContext) { }
        /// <summary>
        /// Result is added after the handler's own parameters, so it always comes last. An unknown
        /// operation gets Result "Invalid" and nothing else.
        /// </summary>
        public override void BuildResponse()
        {
            var isValidCall = true;
            var operation = Request.Field("Operation", "");
            switch (operation)
            {
                case "GetExportDestinations": ProcessGetExportDestinations(); break;
                case "ServerLocalExport": ProcessServerLocalExport(); break;
                case "GetSubfolders": ProcessGetSubfolders(); break;
                case "GetFolderContents": ProcessGetFolderContents(); break;
                case "CheckFileExists": ProcessCheckFileExists(); break;
                case "GetExportStatus": ProcessGetExportStatus(); break;
                case "KillExporterWindows": ProcessKillExporterWindows(); break;
                case "ConfirmExporterPrompt": ProcessConfirmExporterPrompt(); break;
                default: isValidCall = false; break;
            }
            Response.AddParam("Result", isValidCall ? "OK" : "Invalid");
        }
        /// <summary>
        /// Emits one group of Name, DestinationType, DriveType, Path and HasSubfolder parameters
        /// for each export drive, with the enum values sent as integers.
        /// </summary>
        private void ProcessGetExportDestinations()
        {
            var destinationManager = new DestinationManager();
            destinationManager.Load(RegistryHive.HKEY_LOCAL_MACHINE, @"Software\ZenleBex\Vigil DVR");

            foreach (var destination in destinationManager.GetDestinations(Destination.EnumDestinationType.eExportDrive).Values)
            {
                // Silent-send drives are skipped even if GetDestinations returns them, so clients
                // never see them as selectable targets. ServerLocalExport adds them to every
                // export on its own.
                if (destination.DestinationType == Destination.EnumDestinationType.eExportSilentSendDrive) continue;

                Response.AddParam("Name", destination.Name);
                Response.AddParam("DestinationType", ((int)destination.DestinationType).ToString());
                Response.AddParam("DriveType", ((int)destination.DriveType).ToString());
                Response.AddParam("Path", destination.Path);
                // The check runs on the server's file system, so a path that does not exist there
                // reports False.
                Response.AddParam("HasSubfolder", HasSubfolder(destination.Path).ToString());
            }
        }

        /// <summary>
        /// Turns "key:value" entries separated by svSplitChar into a dictionary. Each entry is
        /// split only at its first camSplitChar, so "1:10:00\t2:x" gives {"1":"10:00", "2":"x"}.
        /// Entries without the separator are dropped, a repeated key keeps its last value, and an
        /// empty string gives an empty dictionary.
        /// </summary>
        private Dictionary<string,string> QuickExportCamDict(string sv, char svSplitChar, char camSplitChar)
        {
            Dictionary<string, string> d = new Dictionary<string, string>();
            var cameras = sv.Split(svSplitChar).ToList();
            foreach (var c in cameras)
            {
                var kv = c.Split(new[] { camSplitChar }, 2);
                if (kv != null && kv.Length == 2)
                {
                    d[kv[0]] = kv[1];
                }
            }
            return d;
        }
        /// <summary>
        /// Creates one export item per listed camera. Per-camera values are looked up by the raw
        /// camera string, not by the parsed number, so the keys in StartTime, EndTime, FileName and
        /// the other fields must match the CameraNumber entries exactly.
        /// </summary>
        private void ProcessServerLocalExport()
        {
            //this returns the ExportID of the export job.
            var cameras = Request.Field("CameraNumber", "").Split('\t').ToList();
            var channelAudio = QuickExportCamDict(Request.Field("AudioChannel", ""), '\t', ':');
            var startTimes = QuickExportCamDict(Request.Field("StartTime", ""), '\t', ':');
            var endTimes = QuickExportCamDict(Request.Field("EndTime", ""), '\t', ':');
            var filenames = QuickExportCamDict(Request.Field("FileName", ""), '\t', ':');
            var POSDatas = QuickExportCamDict(Request.Field("POSData", ""), '\t', ':');
            var POSDataEmbeddeds = QuickExportCamDict(Request.Field("POSDataEmbedded", ""), '\t', ':');
            //divide export tasks by camera
            foreach (var cam in cameras)
            {
                Console.WriteLine(cam);
                if (!string.IsNullOrEmpty(cam))
                {
                    // A camera string that is not a number becomes camera 0.
                    var camNum = NoneExceptionConvert.ToInt32WithDefault(cam, 0);
                    // AudioChannel falls back to "-1" when the camera has no entry, so a missing
                    // channel converts to -1 rather than the default 0.
                    var remoteExport = new RemoteExportItem()
                    {
                        ExportID = System.Guid.NewGuid().ToString(),
                        RemoteIP = GetRemoteHostIP(),
                        IsFromRelayServer = IsFromRelayServer(),
                        Username = Request.Field("Username", ""),
                        LoginSessionID = Request.Field("LoginSessionID", ""),
                        SourceDevice = Request.Field("Device", ""),
                        ExportType = (RemoteExportItem.EnumExportType)NoneExceptionConvert.ToInt32WithDefault(Request.Field("ExportType", ""), 0),
                        JPGQuality = NoneExceptionConvert.ToInt32WithDefault(Request.Field("JPGQuality", ""), 0),
                        AudioChannel = NoneExceptionConvert.ToInt32WithDefault(channelAudio.ContainsKey(cam) ? channelAudio[cam] : "-1", 0),
                        IsImageWithZoom = NoneExceptionConvert.ToBooleanVerboseWithDefault<string>(Request.Field("IsImageWithZoom", ""), false),
                        DigitalPresetSourceInfo = Request.Field("DigitalPresetSourceInfo", ""),
                        POSStartTime = Request.Field("POSStartTime", ""),
                        POSEndTime = Request.Field("POSEndTime", ""),
                        OverlayTextType = NoneExceptionConvert.ToInt32WithDefault(Request.Field("OverlayTextType", ""), 0),
                        SiteName = this.ServerContext.Settings.SiteName,
                        CameraName = this.ServerContext.Settings.CameraNames[camNum],
                    };

                    remoteExport.SearchParameters.CameraNumber = camNum;
                    // The dictionary indexer throws KeyNotFoundException when a listed camera has
                    // no StartTime or EndTime entry, so every camera must appear in both fields.
                    remoteExport.SearchParameters.RequestedStartTime = startTimes[cam];
                    remoteExport.SearchParameters.RequestedEndTime = endTimes[cam];
                    remoteExport.SearchParameters.CueTime = Request.Field("CueTime", "");

                    // An audit record is attached only when ExportAuditLogon is non-empty. Its
                    // dates and camera are copied from the search parameters set just above, so
                    // those must be assigned first.
                    if (Request.Field("ExportAuditLogon", "").Length > 0)
                    {
                        remoteExport.ExportAudit = new ExportAudit()
                        {
                            AuditDirectory = ServerContext.Settings.ExportAuditFileDir,
                            CameraNumber = remoteExport.SearchParameters.CameraNumber,
                            CameraName = this.ServerContext.Settings.CameraNames[remoteExport.SearchParameters.CameraNumber],
                            CaseNumber = Request.Field("ExportAuditCaseNumber", ""),
                            Dvr = this.ServerContext.Settings.SiteName,
                            EndDate = remoteExport.SearchParameters.RequestedEndTime,
                            ExportDescription = Request.Field("ExportAuditDescription", ""),
                            Logon = Request.Field("ExportAuditLogon", ""),
                            OperatorName = Request.Field("ExportAuditOperatorName", ""),
                            RemoteClientIp = GetRemoteHostIP(),
                            StartDate = remoteExport.SearchParameters.RequestedStartTime
                        };
                        // The four request fields numbered 1 to 4 go into generic-field slots 0 to
                        // 3.
                        remoteExport.ExportAudit.GenericField(0, Request.Field("ExportAuditGenericField1", ""));
                        remoteExport.ExportAudit.GenericField(1, Request.Field("ExportAuditGenericField2", ""));
                        remoteExport.ExportAudit.GenericField(2, Request.Field("ExportAuditGenericField3", ""));
                        remoteExport.ExportAudit.GenericField(3, Request.Field("ExportAuditGenericField4", ""));
                    }
                    // Field reads take values from the current record, so the cursor is rewound
                    // and every record is scanned. Any record with a non-empty SourceFile adds one
                    // source file.
                    Request.MoveFirst();

                    //SourceFiles
                    while (!Request.IsEOF())
                    {
                        var file = Request.Field("SourceFile", "");
                        if (file.Length > 0)
                        {
                            remoteExport.SourceFiles.Add(file);
                        }
                        Request.MoveNext();
                    }
                    // The source-file pass leaves the cursor at EOF, so it is rewound before the
                    // records are scanned again for Destination names.
                    Request.MoveFirst();

                    //Destinations
                    var filenameOnly = Path.GetFileName(filenames[cam]);
                    // The destination list is reloaded from the registry for each camera, so the
                    // lookups below resolve against a fresh load.
                    var destinationManager = new DestinationManager();
                    destinationManager.Load(RegistryHive.HKEY_LOCAL_MACHINE, @"Software\ZenleBex\Vigil DVR");
                    while (!Request.IsEOF())
                    {
                        // A Destination name that matches nothing returns null and is ignored.
                        var destination = destinationManager.GetDestinationByName(Request.Field("Destination", ""));
                        if (destination != null)
                        {
                            // Named destinations take the camera's requested FileName as given.
                            // Only a silent-send drive gets a name that does not clash with an
                            // existing file.
                            destination.FileName = destination.DestinationType != Destination.EnumDestinationType.eExportSilentSendDrive ?
                                filenames[cam] :
                                Global.GetNonConflictingFileName(filenames[cam]);
                            remoteExport.Destinations.Add(destination);
                        }
                        Request.MoveNext();
                    }
                    // Every silent-send drive is added, whether or not the request names it. The
                    // bare file name is placed in that drive's folder: a path "D:\Exports" and a
                    // file "cam1.avi" give "D:\Exports\cam1.avi" before the clash check.
                    foreach (var destination in destinationManager.GetDestinations(Destination.EnumDestinationType.eExportSilentSendDrive).Values)
                    {
                        destination.FileName = Global.GetNonConflictingFileName(StringUtil.AddTrailingBackslash(destination.Path) + filenameOnly);
                        remoteExport.SilentDestinations.Add(destination);
                    }
                    foreach (var destination in remoteExport.Destinations)
                    {
                        // CD/DVD destinations get a fresh temp file, with ".avi" appended for AVI
                        // exports. Every other drive type uses its final FileName as the temp
                        // name.
                        var tempFilename = destination.DriveType == Destination.DestinationDriveType.eCDR_DVDR ?
                            (Path.GetTempFileName() + (remoteExport.ExportType == RemoteExportItem.EnumExportType.eEXPORT_AVI ? ".avi" : "")) :
                            destination.FileName;
                        destination.TempFilename = destination.DestinationType != Destination.EnumDestinationType.eExportSilentSendDrive ?
                            tempFilename :
                            Global.GetNonConflictingFileName(tempFilename);
                    }
                    // Leaves the cursor on the first record once both record passes are done.
                    Request.MoveFirst();

                    //POS data
                    if (POSDatas.ContainsKey(cam) && POSDatas[cam].Length > 0)
                    {
                        // POS data arrives Base64-encoded. It is decoded into text with the system
                        // default encoding and appended to a new temp file whose path travels with
                        // the export item.
                        remoteExport.POSDataTempFile = Path.GetTempFileName();
                        using (var fs = new FileStream(remoteExport.POSDataTempFile, FileMode.Append))
                        {
                            using (var writer = new StreamWriter(fs, Encoding.Default))
                            {
                                writer.Write(Encoding.Default.GetString(System.Convert.FromBase64String(POSDatas[cam])));
                            }
                        }
                        // Once POSData is present for a camera, POSDataEmbedded must also have an
                        // entry for it, or the indexer throws.
                        remoteExport.POSDataEmbedded = NoneExceptionConvert.ToBooleanVerboseWithDefault(POSDataEmbeddeds[cam], false);
                        // A missing or unparsable mask becomes 4294967295, which casts to uint as
                        // all 32 bits set, so every column is selected.
                        remoteExport.POSDataColumnMaskHiRes = (uint)NoneExceptionConvert.ToLongWithDefault(Request.Field("POSDataColumnMaskHiRes", ""), 4294967295L);
                        remoteExport.POSDataColumnMaskLoRes = (uint)NoneExceptionConvert.ToLongWithDefault(Request.Field("POSDataColumnMaskLoRes", ""), 4294967295L);
                    }

                    // An ExportID parameter is added only for cameras that have at least one
                    // requested destination, and the value sent is "-1", not the GUID generated
                    // above.
                    if (remoteExport.Destinations.Count > 0)
                    {
                        remoteExport.ExportID = "-1";
                        Response.AddParam("ExportID", remoteExport.ExportID);
                    }
                }
            }

        }
        /// <summary>
        /// Returns one Path/HasSubfolder pair for each direct subfolder. A folder that does not
        /// exist gives an empty reply.
        /// </summary>
        private void ProcessGetSubfolders()
        {
            GetFolderContents(Request.Field("Path", ""), out List<string> folders, out _);
            foreach (var folder in folders)
            {
                Response.AddParam("Path", folder);
                Response.AddParam("HasSubfolder", HasSubfolder(folder).ToString());
            }
        }
        /// <summary>
        /// Folders are listed only when Dirs parses as true. Files are then filtered by the
        /// comma-separated Extensions field, written without dots.
        /// </summary>
        private void ProcessGetFolderContents()
        {
            GetFolderContents(Request.Field("Path", ""), out List<string> folders, out List<string> files);

            if (NoneExceptionConvert.ToBooleanVerboseWithDefault<string>(Request.Field("Dirs", ""), false))
            {
                foreach (var folder in folders)
                {
                    Response.AddParam("Type", "Folder");
                    Response.AddParam("Path", folder);
                    Response.AddParam("HasSubfolder", HasSubfolder(folder).ToString());
                }
            }

            // Whitespace is not trimmed, so "avi, jpg" yields " jpg", which matches no extension.
            var extensions = StringUtil.Explode(Request.Field("Extensions", ""), ",", bIncludeEmptyStrings: false, bTrimWhiteSpace: false);

            foreach (var file in files)
            {
                bool addItem = false;
                // An empty Extensions field lets every file through.
                if (extensions.Count == 0)
                {
                    addItem = true;
                }
                else
                {
                    // "clip.avi" gives ".avi", and Substring(1) strips the dot to "avi" for the
                    // comparison. A file with no extension is excluded whenever a filter is given.
                    var ext = Path.GetExtension(file);
                    if (!string.IsNullOrEmpty(ext))
                    {
                        addItem = extensions.Contains(ext.Substring(1));
                    }
                }
                if (addItem)
                {
                    Response.AddParam("Type", "File");
                    Response.AddParam("Path", file);
                }
            }
        }
        private void ProcessCheckFileExists()
        {
            // The path is checked on the server; the boolean is sent as "True" or "False".
            Response.AddParam("FileExists", File.Exists(Request.Field("Path", "")).ToString());
        }
        private void ProcessGetExportStatus()
        {
            // The list is created empty here, so only the ExportPrompt parameter is emitted. The
            // loop shows the per-export layout of the reply.
            var exports = new List<RemoteExportItem>();
            Response.AddParam("ExportPrompt", "Not Implement");
            foreach (var exportItem in exports)
            {
                Response.AddParam("ExportID", exportItem.ExportID);
                Response.AddParam("StartTime", exportItem.StartTime.ToString("yyyy-MM-dd HH:mm:ss"));
                // FinishTime is filled only when the numeric status is 6 or more; otherwise it is
                // sent as an empty string.
                Response.AddParam("FinishTime", ((int)exportItem.Status >= 6) ? exportItem.FinishTime.ToString("yyyy-MM-dd HH:mm:ss") : "");
                Response.AddParam("ExportStatus", ((int)exportItem.Status).ToString());
                Response.AddParam("Type", ((int)exportItem.ExportType).ToString());
                Response.AddParam("ErrorMessageID", exportItem.ErrorMessageID.ToString());
                var filepaths = new List<string>();
                // For file-copy exports there is one path per source file per destination: the
                // destination FileName followed by the source's bare name. Other export types list
                // each destination's FileName once.
                if (exportItem.ExportType == RemoteExportItem.EnumExportType.eCopyFile)
                {
                    foreach (var file in exportItem.SourceFiles)
                    {
                        foreach (var destination in exportItem.Destinations)
                        {
                            filepaths.Add(destination.FileName + Path.GetFileName(file));
                        }
                    }
                }
                else
                {
                    foreach (var destination in exportItem.Destinations)
                    {
                        filepaths.Add(destination.FileName);
                    }
                }
                // All paths for one export are joined with "|" into a single parameter.
                Response.AddParam("FilePaths", string.Join("|", filepaths));
            }
        }
        private void ProcessKillExporterWindows()
        {
        }
        private void ProcessConfirmExporterPrompt()
        {
        }
        /// <summary>
        /// Returns full paths of the direct subfolders and files of sPath. For a directory that
        /// does not exist, both lists stay empty instead of an exception being thrown.
        /// </summary>
        private void GetFolderContents(string sPath, out List<string> colFolders, out List<string> colFiles)
        {
            colFolders = new List<string>();
            colFiles = new List<string>();

            if (!Directory.Exists(sPath))
            {
                return;
            }

            foreach (var folder in Directory.GetDirectories(sPath))
            {
                colFolders.Add(folder);
            }

            foreach (var file in Directory.GetFiles(sPath))
            {
                colFiles.Add(file);
            }
        }

        /// <summary>
        /// Returns false for a missing path. Otherwise it is true only when at least one direct
        /// subdirectory exists.
        /// </summary>
        private bool HasSubfolder(string sPath)
        {
            return Directory.Exists(sPath) && Directory.GetDirectories(sPath).Count() > 0;
        }
    }
}
