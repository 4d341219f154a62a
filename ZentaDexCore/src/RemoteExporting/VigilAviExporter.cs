/*
 * Runs an external AVI exporter as a separate process and lets the caller poll its state. Export
 * serialises the ExportParameters to JSON in a new temporary file. It then starts the exporter
 * with that file's path as its single argument. IsRunning and Succeeded read the process state.
 * Dispose kills the process if it is still running and deletes the temporary file. The exporter
 * path comes from a registry override or one of several install folders.
 */
using Newtonsoft.Json;
using System;
using System.Diagnostics;
using System.IO;

namespace ZentaDex.Core.RemoteExporting;

internal class VigilAviExporter : IDisposable
{
    private Process exporterProcess;
    private bool disposedValue;
    private readonly ExportParameters exportParams;
    private string exportRequestFile;

    public VigilAviExporter(ExportParameters exportParams)
    {
        this.exportParams = exportParams;
    }

    public void Export()
    {
        try
        {
            // GetTempFileName creates an empty, uniquely named file. Its path is kept so that
            // Dispose can delete it.
            exportRequestFile = Path.GetTempFileName();
            File.WriteAllText(exportRequestFile, JsonConvert.SerializeObject(exportParams));
            exporterProcess = Process.Start(GetVigilAviExporterExe(), exportRequestFile);
        }
        catch
        {
            // Failures are only logged. exporterProcess stays null, so IsRunning and Succeeded
            // both return false.
            Serilog.Log.Error("VigilAviExporter: Failed to start export.");
        }
    }

    public bool IsRunning()
    {
        return exporterProcess != null && !exporterProcess.HasExited;
    }

    public bool Succeeded()
    {
        // This is only meaningful once IsRunning is false, because ExitCode throws while the
        // process is still running. An exit code of 0 counts as success.
        return exporterProcess != null && exporterProcess.ExitCode == 0;
    }

    private string GetVigilAviExporterExe()
    {
        // Checked in order, and the first file that exists wins: the VigilAviExporterExe registry
        // value, the app folder, the x86 Vigil folder, then Program Files and Program Files (x86).
        string[] potentialPaths = new string[]
        {
            ZentaDex.Core.Utils.RegistryUtil.ReadStringValue(Vigil.PInvoke.RegistryHive.CurrentUser, @"Software\ZENLELIX Tech\Vigil DVR", @"VigilAviExporterExe", ""),
            System.IO.Path.Combine(Global.GetAppPath(), @"VigilAviExporter\VigilAviExporter.exe"),
            System.IO.Path.Combine(Global.VigilFolderPathX86(), @"VigilAviExporter\VigilAviExporter.exe"),
            System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), @"VIGIL\VigilAviExporter\VigilAviExporter.exe"),
            System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), @"VIGIL\VigilAviExporter\VigilAviExporter.exe"),
        };
        foreach (string potentialPath in potentialPaths)
        {
            // An empty registry value is skipped instead of being passed to File.Exists.
            if (!string.IsNullOrEmpty(potentialPath) && System.IO.File.Exists(potentialPath))
            {
                return potentialPath;
            }
        }

        // if we can't find it, return the default exe name and hope for the best
        return "VigilAviExporter.exe";
    }

    protected virtual void Dispose(bool disposing)
    {
        if (!disposedValue)
        {
            if (disposing)
            {
                try
                {
                    // Kills only the process this instance started, if it is still running.
                    Process[] exporterProcesses = IsRunning() ? new[] { this.exporterProcess } : Array.Empty<Process>();
                    foreach (Process exporterProcess in exporterProcesses)
                    {
                        exporterProcess.Kill();
                    }
                    try
                    {
                        // This also runs when Export never created a file. File.Delete with a null
                        // path throws, and the inner catch swallows that.
                        File.Delete(exportRequestFile);
                    }
                    catch { }
                }
                catch
                {
                }
            }

            disposedValue = true;
        }
    }

    public void Dispose()
    {
        // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Newtonsoft.Json serialises these properties under the names written here, so renaming a
    /// property changes the JSON the exporter reads.
    /// </summary>
    internal class ExportParameters
    {
        public string StartTime { get; set; }

        public string EndTime { get; set; }

        public int Channel { get; set; }

        /// <summary>
        /// Unless the caller overrides them, AudioChannel is serialised as -1 and both column masks
        /// with all 32 bits set.
        /// </summary>
        public int AudioChannel { get; set; } = -1;

        public string[] ExportFiles { get; set; } = Array.Empty<string>();

        public string DigitalPresetSourceInfo { get; set; }

        public int OverlayTextType { get; set; }

        public string DataOSDFile { get; set; }

        public string SiteName { get; set; } = "";

        public string CameraName { get; set; } = "";

        public uint DataOSDColumnMaskHiRes { get; set; } = 0xFFFFFFFF;

        public uint DataOSDColumnMaskLoRes { get; set; } = 0xFFFFFFFF;
    }
}
