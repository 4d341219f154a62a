/*
 * Reads the Linux OS release description and exposes it through properties, some of them named
 * like Windows version fields. The constructor runs `cat /etc/os-release`, passes the whole output
 * to Parse, and Parse fills the private fields that the getters return. Global.GetOSVersionInfo
 * creates one instance per call and copies six of these properties into its out parameters, so
 * each call starts a new process and reads the file again.
 */
using System;
using System.Diagnostics;
using System.Linq;

namespace ZentaDex.Core
{
    public class OsVersionInfoLinux
    {
        /// <summary>
        /// Every field starts as an empty string, so a key that is missing from os-release reads as
        /// "" and never as null.
        /// </summary>
        private string prettyName = "";
        private string name = "";
        private string versionID = "";
        private string version = "";
        private string versionCodeName = "";
        private string id = "";
        private string homeURL = "";
        private string supportURL = "";
        private string bugReportURL = "";

        public OsVersionInfoLinux()
        {
            string results = ExecuteCommand("cat", "/etc/os-release");
            Parse(results);
        }

        public string PrettyName
        {
            get { return prettyName; }
        }
        public string Name
        {
            get { return name; }
        }
        public string VersionID
        {
            get { return versionID; }
        }
        /// <summary>
        /// CurrentVersion, CSDVersion and DisplayVersion all return the same VERSION_ID value.
        /// </summary>
        public string CurrentVersion
        {
            get { return versionID; }
        }
        public string CSDVersion
        {
            get { return versionID; }
        }
        public string DisplayVersion
        {
            get { return versionID; }
        }
        /// <summary>
        /// Always returns the fixed text "Linux", whatever the file contains.
        /// </summary>
        public string ProductName
        {
            get { return "Linux"; }
        }
        public string Version
        {
            get { return version; }
        }
        public string VersionCodeName
        {
            get { return versionCodeName; }
        }
        /// <summary>
        /// Returns VERSION_CODENAME, the same value as VersionCodeName.
        /// </summary>
        public string CurrentBuild
        {
            get { return versionCodeName; }
        }
        public string Id
        {
            get { return id; }
        }
        /// <summary>
        /// Returns ID, the same value as Id.
        /// </summary>
        public string OSProductType
        {
            get { return id; }
        }
        public string HomeURL
        {
            get { return homeURL; }
        }
        public string SupportURL
        {
            get { return supportURL; }
        }
        public string BugReportURL
        {
            get { return bugReportURL; }
        }

        public void Parse(string osInfo)
        {
            // Splits only on "\n", so any "\r" at the end of a line stays in the value.
            string[] osInfoLines = osInfo.Split("\n", StringSplitOptions.None);
            foreach (string item in osInfoLines)
            {
                string key = "";
                string value = "";
                string[] keyValuePair = item.Split("=", StringSplitOptions.None);
                // A line with no "=" gives one part and is skipped, so blank lines add nothing.
                // Only the text between the first and second "=" is used as the value.
                if (keyValuePair.Count() > 1)
                {
                    try
                    {
                        key = keyValuePair[0];
                        value = keyValuePair[1];
                        // Removes every double quote in the value, not just the outer pair.
                        value = value.Replace("\"", "");
                    }
                    catch (Exception)
                    { continue; }
                    // Example: the line VERSION_ID="22.04" gives key VERSION_ID and value 22.04,
                    // which is stored in versionID. Keys are case-sensitive, unknown keys are
                    // ignored, and if a key appears twice the later line wins.
                    switch (key)
                    {
                        case "PRETTY_NAME":
                            prettyName = value;
                            break;
                        case "NAME":
                            name = value;
                            break;
                        case "VERSION_ID":
                            versionID = value;
                            break;
                        case "VERSION":
                            version = value;
                            break;
                        case "VERSION_CODENAME":
                            versionCodeName = value;
                            break;
                        case "ID":
                            id = value;
                            break;
                        case "HOME_URL":
                            homeURL = value;
                            break;
                        case "SUPPORT_URL":
                            supportURL = value;
                            break;
                        case "BUG_REPORT_URL":
                            bugReportURL = value;
                            break;
                        default:
                            continue;
                    }
                }
            }
        }


        /// <summary>
        /// Helper function to execute commands line
        /// </summary>
        /// <param name="command"></param>
        /// <param name="arguments"></param>
        /// <returns></returns>
        private string ExecuteCommand(string command, string arguments)
        {
            // Runs the command directly without a shell and redirects its standard output so the
            // text can be returned to the constructor.
            ProcessStartInfo processStartInfo = new ProcessStartInfo();
            if (processStartInfo != null)
            {
                processStartInfo.FileName = command;
                processStartInfo.UseShellExecute = false;
                processStartInfo.RedirectStandardOutput = true;

                processStartInfo.Arguments = arguments;
                var process = Process.Start(processStartInfo);
                if (process != null)
                {
                    var reader = process.StandardOutput;
                    if (reader != null)
                    {
                        // ReadToEnd blocks until the child process closes its output. The method
                        // does not wait for the process to exit or check its exit code.
                        return reader.ReadToEnd();
                    }
                }
            }
            // Reached when Process.Start returns null, so the constructor fails and no instance is
            // created.
            throw new Exception("Failed to create new ProcessStartInfo");
        }
    }
}
