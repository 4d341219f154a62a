/*
 * Hands URLs and audio files to the operating system, picking the mechanism by platform. Both
 * methods swallow every exception, so a failure is silent and the caller gets no indication.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Media;
using System.Threading.Tasks;

namespace ZentaDex.Settings.Support
{
    public class PlatformUtil
    {
        /// <summary>
        /// On Windows the shell opens the URL with its default handler, Linux uses xdg-open and
        /// macOS uses open. Any other platform does nothing.
        /// </summary>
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
            catch
            {
            }
        }

        /// <summary>
        /// Playback blocks a thread-pool thread until the sound ends, so awaiting the task waits
        /// for it to finish. Platforms other than Windows and Linux, macOS included, return without
        /// playing.
        /// </summary>
        public static async Task PlayAudio(string file)
        {
            try
            {
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    await Task.Run(() => {
						using (var player = new SoundPlayer(file)) {
							player.PlaySync();
						}
					});
                }
                else if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
                {
                    await Task.Run(() => {
						// ArgumentList passes the file path as a single argument, so spaces in it
						// need no manual quoting. The task waits for aplay to exit.
						using (var proc = Process.Start(new ProcessStartInfo {
							FileName = "aplay",
							ArgumentList = { file },
							UseShellExecute = false,
							RedirectStandardOutput = true,
							RedirectStandardError = true,
							CreateNoWindow = true,
						})) { proc?.WaitForExit(); }
                    });
                }
            }
            catch
            {
            }
        }
    }
}
