/*
 * Opens a URL with the operating system's default handler: shell execute on Windows, xdg-open on
 * Linux, open on macOS. Other platforms do nothing, and any exception from starting the process is
 * discarded, so callers get no failure signal.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace ZentaDex.Settings;

public class PlatformUtil
{
    public static void LaunchURL(string url)
    {
        try
        {
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                Process.Start(new ProcessStartInfo { Verb = "open", FileName = url, UseShellExecute = true });
            }
            else if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
            {
                Process.Start("xdg-open", url);
            }
            else if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
            {
                Process.Start("open", url);
            }
        }
        catch { }
    }
}
