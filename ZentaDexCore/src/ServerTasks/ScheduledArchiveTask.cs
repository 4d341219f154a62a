/*
 * Launches a scheduled archive export once archive scheduling is enabled and the NextExport time
 * in the ArchiveSchedule registry key has been reached. If an archive process is already running,
 * it is left alone while the VigilArchiveIsBusy flag is set and is killed otherwise. The launcher
 * is then started with auto-login and scheduled-export arguments. The launcher path comes from the
 * registry, with a default under Program Files (x86).
 */
using System;
using System.Diagnostics;
using System.IO;
using Vigil.Dvr.Server;
using Vigil.PInvoke;
using Serilog;
using ZentaDex.Core.Utils;

namespace ZentaDex.Core.ServerTasks
{
    internal class ScheduledArchiveTask : IntervalTask
    {
        private const string VIGIL_ARCHIVE_EXE = "VIGILArchiveDotNet.exe";

        public ScheduledArchiveTask(TimeSpan interval)
            : base(interval)
        {
        }

        protected override void Run()
        {
            if (!RegistryUtil.ReadBoolValue(RegistryHive.LocalMachine, "Software\\ZENLELIX Tech\\Vigil DVR\\ArchiveSchedule", "Enabled", false))
            {
                // Quick exit if user disabled this.
                return;
            }

            // The far-future default keeps a missing value from triggering an export. If parsing
            // fails, nextExport stays DateTime.MinValue and the check below passes.
            string dateString = RegistryUtil.ReadStringValue(RegistryHive.LocalMachine, "Software\\ZENLELIX Tech\\Vigil DVR\\ArchiveSchedule", "NextExport", "3000-01-01");
            DateTime nextExport;
            DateTime.TryParse(dateString, out nextExport);

            if (DateTime.Now >= nextExport)
            {
                // If Archive is hung, then kill it.
                if (Global.ProcessIsRunning(VIGIL_ARCHIVE_EXE))
                {
                    // An archive is already running - check if busy.

                    // If it's busy now, then bail out.
                    if (RegistryUtil.ReadBoolValue(RegistryHive.LocalMachine, "Software\\ZENLELIX Tech\\Vigil DVR", "VigilArchiveIsBusy", false))
                        return;

                    // Hung, kill it.
                    ProcessKiller.KillProcess(Path.GetFileNameWithoutExtension(VIGIL_ARCHIVE_EXE));
                }

                Log.Information("Launching VIGIL Archive scheduled export.");

                string defaultPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86),
                                                  @"Vigil\Archive\VIGILArchive.exe");
                string launcher = RegistryUtil.ReadStringValue(RegistryHive.LocalMachine, "Software\\ZENLELIX Tech\\Vigil DVR\\ArchiveSchedule", "ArchiveLauncher", defaultPath);

                // arguments: login = 0 (auto-login), and then tell it this is a scheduled export.
                try
                {
                    // The process handle is disposed at once, so this run does not wait for the
                    // export to finish; start failures are logged rather than thrown.
                    using (var prc = Process.Start(launcher, "-login:0 -scheduledexport"))
                    {
                    }
                }
                catch (Exception ex)
                {
                    Log.Error(ex.ToString());
                }
            }
        }
    }
}
