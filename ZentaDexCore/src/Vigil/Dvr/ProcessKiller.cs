using System.Diagnostics;
using Serilog;

namespace Vigil.Dvr.Server
{
    public static class ProcessKiller
    {
        /// <summary>
        /// Kills every process with this name (no extension). Failures are logged, not thrown.
        /// </summary>
        public static void KillProcess(string processName)
        {
            foreach (Process process in Process.GetProcessesByName(processName))
            {
                try
                {
                    process.Kill(true);
                }
                catch (Exception ex)
                {
                    Log.Warning($"Failed to kill process {processName} ({process.Id}): {ex.Message}");
                }
                finally
                {
                    process.Dispose();
                }
            }
        }
    }
}
