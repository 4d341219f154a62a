/*
 * Drives a remote file or folder picker whose listings all come from the server service. LoadFiles
 * is the one place the list is rebuilt: it sets CurrentPath, clears the selection and refreshes
 * the UI, and it runs on start, on opening a folder, going up, changing the filter, and creating
 * or deleting a folder. An empty path or a failed listing shows the workstation's logical drives
 * instead. In file mode the result is a file name checked against the server's invalid characters;
 * in folder mode it is SelectedPath, optionally checked for writability. The two drive collections
 * are filled together only when the drive list is loaded, so they are empty until then.
 */
using ReactiveUI;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Vigil.Avalonia.ViewModels;
using Vigil.Avalonia;
using Vigil.Localization;
using ZentaDex.Settings.Capabilities;
using ZentaDex.Settings.Support;

namespace ZentaDex.Settings.UI.ViewModels
{
    public class FileSystemBrowserWindowViewModel : ViewModelBase
    {
        /// <summary>
        /// One row of the listing. LoadFiles sets IsFolder for folders and IsFile for files; drive
        /// rows set IsDrive and, for optical drives, IsOpticalDrive as well.
        /// </summary>
        public class FileItem
        {
            public bool IsFolder { get; set; } = false;
            public bool IsDrive { get; set; } = false;
            public bool IsOpticalDrive { get; set; } = false;
            public bool IsFile { get; set; } = false;
            public string Path { get; set; } = "";
            public string Name { get; set; } = "";
            /// <summary>
            /// Optical is tested before drive because an optical drive row also has IsDrive set;
            /// the result is one of four icon keys.
            /// </summary>
            public string Icon
            {
                get
                {
                    if (IsOpticalDrive) return "drive_optical";
                    if (IsDrive) return "drive_hdd";
                    if (IsFolder) return "folder";
                    return "file";
                }
            }
            public override string ToString()
            {
                return Name;
            }
        }

        private readonly ZentaDexService serverService;
        private readonly ZentaDexCaps serverCaps;

        private readonly bool fileMode;
        /// <summary>
        /// Separator reported by the server, not the local OS; every path built here ends in it so
        /// folder paths can be joined and compared as plain strings.
        /// </summary>
        private readonly char pathSeparator;
        private readonly char[] invalidFileChars;
        private readonly ObservableCollection<FileItem> fileItems = new();
        private FileItem? selectedFileItem = null;
        /// <summary>
        /// Drive roots, each ending in the separator, in the order the server reported them; the
        /// keys of logicalDriveTypes are the same strings.
        /// </summary>
        readonly List<string> logicalDrivePaths = new();
        readonly Dictionary<string, DriveType> logicalDriveTypes = new();
        private readonly ObservableCollection<string> fileFilterItems = new();
        private string? selectedFileFilterItem = null;
        private string fileName = "";
        private readonly string fileExtension;
        public bool FileMustExist { get; set; } = false;
        public bool CheckFolderWritable { get; set; } = false;
        /// <summary>
        /// When set, every listing keeps only items whose path contains /media/ or /mnt/.
        /// </summary>
        public bool IsExportForLinux { get; set; } = false;
        private readonly bool isLinux;
        public bool AllowAllFolders { get; set; } = true;
        private readonly bool allowOptical;
        /// <summary>
        /// Empty means the drive list is shown rather than a folder.
        /// </summary>
        public string CurrentPath { get; set; } = "";
        public bool IsOptical
        {
            get
            {
                return IsOpticalPath(SelectedPath);
            }
        }

        /// <summary>
        /// The first filter is always *.*; when an extension is given, *.ext is added and
        /// preselected, so the first listing is already filtered to it.
        /// </summary>
        public FileSystemBrowserWindowViewModel(bool fileMode, string startPath, string startFile, string fileExtension, ZentaDexCaps serverCaps, ZentaDexService serverService, bool allowOptical = false)
        {
            this.fileMode = fileMode;
            this.fileName = startFile;
            this.fileExtension = fileExtension;
            this.serverService = serverService;
            this.serverCaps = serverCaps;
            this.pathSeparator = serverCaps.DirectorySeparator;
            this.invalidFileChars = serverCaps.InvalidFileChars;
            this.isLinux = serverCaps.IsLinux;
            this.allowOptical = allowOptical;

            // Set up file extension.

            fileFilterItems.Add("*.*");
            if (!string.IsNullOrEmpty(fileExtension))
            {
                fileFilterItems.Add("*." + fileExtension);
                this.selectedFileFilterItem = fileFilterItems[1];
            }
            else
            {
                this.selectedFileFilterItem = fileFilterItems[0];
            }

            // Load initial files.

            LoadInitialFiles(startPath);
        }

        /// <summary>
        /// Task.Yield defers the load so properties set in the caller's object initializer, such as
        /// AllowAllFolders or IsExportForLinux, are in place before the first listing. On Linux
        /// with all folders allowed and no start path, browsing begins at / instead of the drive
        /// list.
        /// </summary>
        private async Task LoadInitialFiles(string startPath)
        {
            // Yield first so that properties set in an object initializer are applied.
            await Task.Yield();
            if (isLinux && AllowAllFolders && string.IsNullOrEmpty(startPath)) startPath = "/";
            await LoadFiles(startPath);
        }

        /// <summary>
        /// Returns false when the path could not be listed. With loadRootOnFail false the current
        /// listing is left as it was; otherwise the drive list is shown and false is still
        /// returned. The busy state brackets both outcomes.
        /// </summary>
        private async Task<bool> LoadFiles(string path, bool loadRootOnFail = true)
        {
            SetBusy(true);
            bool success = true;

            // Check if the path exists and try to load files.

            FolderInfo? folderInfo = null;
            // On Linux without AllowAllFolders, a path outside every known drive root becomes the
            // drive list. For example, with drive /media/usb/, going up to /media/ shows the
            // drives again.
            if (IsDiskDriveForLinux(path)) path = "";
            if (!string.IsNullOrEmpty(path))
            {
                // Make sure path ends in slash.  
                // This is needed to avoid going up more than it should (eg, if they type C: in the path box, we don't want it to go up to the root of the drive by chopping off the last character).

                if (!path.EndsWith(pathSeparator)) path += pathSeparator;

                // Now get files at path.

                folderInfo = (await serverService.GetFolderInfo(path, fileMode, selectedFileFilterItem ?? "")).FolderInfo;
                // A null FolderInfo means the server could not list the path.
                if (folderInfo == null)
                {
                    if (!loadRootOnFail)
                    {
                        // Couldn't load folders, and we don't want to load the root.  Just exit out.

                        SetBusy(false);
                        return false;
                    }

                    // Load the root instead.

                    success = false;
                    path = "";
                }
            }

            // At this point, if folderInfo is still null, we'll be loading the root of the workstation.

            fileItems.Clear();
            // Holds the path with its trailing separator, or empty when falling back to the drive
            // list.
            CurrentPath = path; 
            if (folderInfo != null)
            {
                // Loading files at root.

                string? fullRootPath = "";
                if (!logicalDrivePaths.Contains(path))
                {
                    fullRootPath = path.TrimEnd(pathSeparator);
                    fullRootPath = fullRootPath.Substring(0, fullRootPath.LastIndexOf(pathSeparator) + 1);
                }

                // Folder paths get a trailing separator so they can be passed straight back to
                // LoadFiles. Name is the text after the last separator; for example, with
                // separator \ the folder C:\Data\Logs gives the name Logs.
                foreach (string p in folderInfo.Folders)
                {
                    fileItems.Add(new FileItem()
                    {
                        Path = p + pathSeparator,
                        Name = p[(p.LastIndexOf(pathSeparator) + 1)..],
                        IsFolder = true
                    });
                }
                // A file keeps its containing folder as Path and its leaf as Name; for example,
                // /home/u/a.txt gives Path /home/u/ and Name a.txt. SelectedPath therefore yields
                // the folder when a file is selected.
                foreach (string p in folderInfo.Files)
                {
                    FileItems.Add(new FileItem()
                    {
                        Path = p[..(p.LastIndexOf(pathSeparator) + 1)],
                        Name = p[(p.LastIndexOf(pathSeparator) + 1)..],
                        IsFile = true
                    });
                }
            }
            else
            {
                // Load logical drives on system.

                await RefreshLogicalDrives();

                // RefreshLogicalDrives fills both collections with the same keys, so the type
                // lookup always finds an entry.
                foreach (string p in logicalDrivePaths)
                {
                    fileItems.Add(new FileItem()
                    {
                        Path = p,
                        Name = p,
                        IsDrive = true,
                        IsOpticalDrive = logicalDriveTypes[p] == DriveType.CDRom
                    });
                }
            }

            // At this point any folders and files have been loaded.  The file items will now be displayed.

            selectedFileItem = null;

            // At the drive list this leaves only drives mounted under those folders.
            if (IsExportForLinux)
            {
                // Just leave media and mnt drives in FileItems.

                var filtered = FileItems.Where(f => f.Path.Contains("/media/") || f.Path.Contains("/mnt/")).ToList();
                fileItems.Clear();
                filtered.ForEach(f => fileItems.Add(f));
            }

            RefreshUI();
            SetBusy(false);
            return success;
        }

        /// <summary>
        /// If the server returns null, the drive list cached in serverCaps is reused. Optical
        /// drives are skipped unless allowOptical is set, so they are absent from both collections
        /// and IsOpticalPath then matches nothing. Drive names get a trailing separator so they
        /// compare equal to folder paths built elsewhere.
        /// </summary>
        private async Task RefreshLogicalDrives()
        {
            // Refresh logical drive information.

            List<VigilDiskDriveCaps>? result = await serverService.GetDiskDrives();
            serverCaps.DiskDrives = result ?? serverCaps.DiskDrives;
            logicalDrivePaths.Clear();
            logicalDriveTypes.Clear();
            foreach (VigilDiskDriveCaps drive in serverCaps.DiskDrives)
            {
                if (!allowOptical && drive.DriveType == DriveType.CDRom) continue;

                string path = drive.DriveName;
                if (!path.EndsWith(pathSeparator)) path += pathSeparator;
                logicalDrivePaths.Add(path);
                logicalDriveTypes[path] = drive.DriveType;
            }
        }

        /// <summary>
        /// Drive rows are not files, so they take the folder branch. A file, or the current folder
        /// when nothing is selected in folder mode, closes the dialog without running Validate, so
        /// the name and writability checks are not applied on those paths.
        /// </summary>
        public async void OpenSelectedItem()
        {
            // Open the currently selected item.  This normally opens a folder.

            if (selectedFileItem != null)
            {
                if (selectedFileItem.IsFile)
                {
                    // Double-clicked on a file.  Save the selected file and close the window with OK button pressed.

                    OK = true;
                    Close();
                    return;
                }
                else
                {
                    // Double-clicked on a folder.  Load that folder.  If it fails, prompt user and load the root again.

                    if (!await LoadFiles(selectedFileItem.Path, false))
                    {
                        await Prompt(VigilLocalization.GetString("IDS_FAIL_LOAD_FOLDER_INFO"), null, VigilMessageBox.Icon.Error, VigilMessageBox.Buttons.Ok);
                    }
                }
            }
            else if (!fileMode && !string.IsNullOrEmpty(CurrentPath))
            {
                // User wants to select the current folder.

                OK = true;
                Close();
            }
        }

        /// <summary>
        /// Only folders can be deleted, and only inside a folder (CanCreateFolder is false at the
        /// drive list), after a yes/no confirmation naming the folder.
        /// </summary>
        public async void DeleteSelectedItem()
        {
            // Delete item currently selected.

            bool deleteFolder = selectedFileItem != null && selectedFileItem.IsFolder && CanCreateFolder;
            if (deleteFolder)
            {
                deleteFolder = await Prompt(VigilLocalization.GetString("IDS_CONFIRM_DELETE_FOLDER_X").Replace("[XXX]", selectedFileItem!.Name), null, VigilMessageBox.Icon.Question, VigilMessageBox.Buttons.YesNo) == VigilMessageBox.Result.Yes;
            }
            if (deleteFolder)
            {
                ZentaDexService.DeleteFolderResult result = await serverService.DeleteFolder(selectedFileItem!.Path);
                if (!result.Deleted)
                {
                    string message = VigilLocalization.GetString("IDS_FAILED_TO_DELETE_FOLDER");
                    // The server's error text is appended only when it supplied one.
                    if (!string.IsNullOrEmpty(result.Error)) message += Environment.NewLine + Environment.NewLine + VigilLocalization.GetString("IDS_ERRORCAPTION") + ": " + result.Error;
                    await Prompt(message, null, VigilMessageBox.Icon.Error, VigilMessageBox.Buttons.Ok);
                }
                else
                {
                    // On success the current folder is relisted, without falling back to the drive
                    // list.
                    await LoadFiles(CurrentPath, false);
                }
            }
        }

        /// <summary>
        /// File mode trims through FileName so the view updates, rejects the first character found
        /// from the server's invalid list, and, when FileMustExist is set, requires
        /// FileNameWithExtension to match a name in the current listing exactly. Folder mode checks
        /// writability unless the path is on an optical drive. An unknown result shows an error but
        /// still passes; a false result blocks.
        /// </summary>
        private async Task<bool> Validate()
        {
            if (fileMode)
            {
                FileName = fileName.Trim();
                foreach (char c in invalidFileChars)
                {
                    if (fileName.Contains(c))
                    {
                        await Prompt(VigilLocalization.GetString("IDS_FILE_NAME_NOT_CONTAIN_X").Replace("[XXX]", c.ToString()), null, VigilMessageBox.Icon.Warning, VigilMessageBox.Buttons.Ok);
                        return false;
                    }
                }
                if (FileMustExist && !fileItems.Any(f => f.Name == FileNameWithExtension))
                {
                    await Prompt(VigilLocalization.GetString("IDS_ITEM_X_DOES_NOT_EXIST").Replace("[XXX]", FileNameWithExtension), null, VigilMessageBox.Icon.Warning, VigilMessageBox.Buttons.Ok);
                    return false;
                }
            }
            else
            {
                if (CheckFolderWritable && !IsOpticalPath(SelectedPath))
                {
                    ShowBusy(VigilLocalization.GetString("IDS_PLEASE_WAIT"));
                    bool? writeable = await serverService.IsFolderWritable(SelectedPath);
                    CloseBusy();
                    if (writeable == null)
                    {
                        await Prompt(VigilLocalization.GetString("IDS_FAIL_CHECK_FOLDER_WRITABILITY"), null, VigilMessageBox.Icon.Error, VigilMessageBox.Buttons.Ok);
                    }
                    else if (writeable == false)
                    {
                        await Prompt(VigilLocalization.GetString("IDS_NO_PERMISSION_WRITE_FILE"), null, VigilMessageBox.Icon.Information, VigilMessageBox.Buttons.Ok);
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Prefix match against drive roots; for example, with optical root D:\ the path D:\Setup\
        /// is optical.
        /// </summary>
        private bool IsOpticalPath(string path)
        {
            foreach (string currPath in logicalDriveTypes.Keys)
            {
                if (path.StartsWith(currPath) && logicalDriveTypes[currPath] == DriveType.CDRom) return true;
            }
            return false;
        }

        private bool IsDiskDriveForLinux(string path)
        {
            return isLinux && IsPathDiskDrive(path) && !AllowAllFolders;
        }

        /// <summary>
        /// True when the path is non-empty, a current path exists, and no drive root occurs in it,
        /// compared case-insensitively. Before the first folder has been listed CurrentPath is
        /// empty, so this returns false.
        /// </summary>
        private bool IsPathDiskDrive(string path)
        {
            if (!string.IsNullOrEmpty(path) && !string.IsNullOrEmpty(CurrentPath))
            {
                foreach (string p in logicalDrivePaths)
                {
                    if (path.ToLower().Contains(p.ToLower())) return false;
                }
                return true;
            }
            return false;
        }

        public string Title
        {
            get
            {
                if (fileMode)
                {
                    return VigilLocalization.GetString("IDS_BEEPSELECTFILEPROMPT");
                }
                else
                {
                    return VigilLocalization.GetString("IDS_SELECT_FOLDER");
                }
            }
        }

        public bool IsFileMode
        {
            get
            {
                return fileMode;
            }
        }

        public ObservableCollection<FileItem> FileItems
        {
            get
            {
                return fileItems;
            }
        }

        public FileItem? SelectedFileItem
        {
            get
            {
                return selectedFileItem;
            }
            set
            {
                selectedFileItem = value;
                // Picking a file copies its name into the name box; picking a folder or drive
                // keeps what was typed. RefreshUI updates the properties that depend on the
                // selection.
                if (value != null && value.IsFile) fileName = value.Name;
                RefreshUI();
            }
        }

        /// <summary>
        /// On Linux the filesystem root / counts as not available, the same as the drive list.
        /// </summary>
        public bool CurrentPathAvailable
        {
            get
            {
                if (isLinux)
                {
                    return !string.IsNullOrEmpty(CurrentPath) && !CurrentPath.Equals("/");
                }
                else
                {
                    return !string.IsNullOrEmpty(CurrentPath);
                }
            }
        }

        /// <summary>
        /// Uses the selected item's Path (a folder, or the folder holding a selected file), falling
        /// back to CurrentPath.
        /// </summary>
        public string? SelectedPath
        {
            get
            {
                if (string.IsNullOrEmpty(selectedFileItem?.Path)) return CurrentPath;
                return selectedFileItem.Path;
            }
        }

        public bool PathSelected
        {
            get
            {
                return !string.IsNullOrEmpty(SelectedPath);
            }
        }

        /// <summary>
        /// Also gates deletion: both need a real folder, not the drive list.
        /// </summary>
        public bool CanCreateFolder
        {
            get
            {
                return !string.IsNullOrEmpty(CurrentPath);
            }
        }

        public string FileName 
        { 
            get 
            { 
                return fileName; 
            } 
            set
            {
                fileName = value;
                RefreshUI();
            }
        }
        /// <summary>
        /// Appends the extension unless the lowercased name already ends with it. For example, with
        /// extension xml, Report gives Report.xml and report.XML is unchanged.
        /// </summary>
        public string FileNameWithExtension
        {
            get
            {
                if (fileMode && !string.IsNullOrEmpty(fileExtension) && !fileName.ToLower().EndsWith("." + fileExtension))
                {
                    return fileName + "." + fileExtension;
                }
                return fileName;
            }
        }

        public ObservableCollection<string> FileFilterItems
        {
            get
            {
                return fileFilterItems;
            }
        }

        public string? SelectedFileFilterItem
        {
            get
            {
                return selectedFileFilterItem;
            }
            // Changing the filter relists the current folder. At the drive list nothing reloads,
            // and the filter applies from the next listing.
            set
            {
                selectedFileFilterItem = value;
                if (value != null && !string.IsNullOrEmpty(CurrentPath))
                {
                    LoadFiles(CurrentPath, false);
                }
            }
        }

        public bool OKAvailable
        {
            get
            {
                if (fileMode)
                {
                    // File mode needs a folder to be open and a non-blank name; folder mode needs
                    // any selected or current path.
                    return !string.IsNullOrEmpty(CurrentPath) && !string.IsNullOrEmpty(FileName.Trim());
                }
                else
                {
                    return PathSelected;
                }
            }
        }

        /// <summary>
        /// Drops the trailing separator and cuts after the previous one. For example, C:\Data\Logs\
        /// becomes C:\Data\. From C:\ no separator remains, LastIndexOf gives -1, the substring is
        /// empty, and the drive list is shown.
        /// </summary>
        public async void OnFolderUp()
        {
            string path = CurrentPath.TrimEnd(pathSeparator);
            path = path.Substring(0, path.LastIndexOf(pathSeparator) + 1);
            await LoadFiles(path, false);
        }

        /// <summary>
        /// Existing folder names and the server's invalid characters are passed to the name dialog.
        /// The new path is built in the same form as folder items' Path, so after relisting it can
        /// be matched and selected. If it is not in the new listing, the selection is cleared.
        /// </summary>
        public async void OnNewFolder()
        {
            List<string> existingNames = new();
            foreach (FileItem f in fileItems.Where(i => i.IsFolder))
            {
                existingNames.Add(f.Name);
            }
            var context = new EditNameWindowViewModel("", -1, VigilLocalization.GetString("IDS_VCM_FOLDER_NAME"), VigilLocalization.GetString("IDS_VCM_FOLDER_NAME"), false, existingNames, invalidFileChars.ToList());
            await ShowDialog(context);
            if (context.OK)
            {
                string newPath = CurrentPath + context.Text.Trim() + pathSeparator;
                ZentaDexService.CreateFolderResult result = await serverService.CreateFolder(newPath);
                if (!result.Created)
                {
                    string message = VigilLocalization.GetString("IDS_FAILEDTOCREATEFOLDER");
                    if (!string.IsNullOrEmpty(result.Error)) message += Environment.NewLine + Environment.NewLine + VigilLocalization.GetString("IDS_ERROR_CAPTION") + ": " + result.Error;
                    await Prompt(message, null, VigilMessageBox.Icon.Error, VigilMessageBox.Buttons.Ok);
                }
                else
                {
                    await LoadFiles(CurrentPath, false);
                    SelectedFileItem = fileItems.FirstOrDefault(i => i.Path == newPath);
                }
            }
        }

        public async void OnOK()
        {
            if (await Validate())
            {
                OK = true;
                Close();
            }
        }

        public void OnCancel()
        {
            Close();
        }

        /// <summary>
        /// Enter acts like a double-click on the selected item.
        /// </summary>
        public void OnEnter()
        {
            OpenSelectedItem();
        }
    }
}
