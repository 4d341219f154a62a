/*
 * Holds the fields read from the text that systemctl status prints for one unit. Parse fills them
 * and read-only properties expose them. Parse takes the first line as the name and each later key:
 * value line as a field, stopping at the first blank line. Values are kept as the raw text after
 * the colon, and ServiceManagerLinux reads Actived to decide whether a unit is running.
 */
using System;
using System.Linq;

namespace ZentaDex.Core.VigilServices
{
    internal class SytemCtlStatus
    {
        public string Name
        {
            get { return name; }
        }

        public string Loaded
        {
            get { return loaded; }
        }

        public bool Actived
        {
            get { return actived; }
        }

        public bool Enabled
        {
            get { return enabled; }
        }

        public string Pid
        {
            get { return pid; }
        }

        public string Process
        {
            get { return process; }
        }

        public string Tasks
        {
            get { return tasks; }
        }

        public string Memory
        {
            get { return memory; }
        }

        public string Cpu
        {
            get { return cpu; }
        }

        public string CGroup
        {
            get { return cgroup; }
        }


        /// <summary>
        /// Defaults stay in place for any key the text lacks, and Parse never resets them. Parsing
        /// twice therefore keeps earlier values wherever the second text has no such key.
        /// </summary>
        private string name = "";
        private string loaded = "";
        private bool   actived = false;
        private bool   enabled = false;
        private string pid = "";
        private string process = "";
        private string tasks = "";
        private string memory = "";
        private string cpu = "";
        private string cgroup = "";

        public void Parse(string statusText)
        {
            string[] lines = statusText.Split("\n");

            int i = 0;
            foreach (string line in lines)
            {
                // Nothing printed after the first blank line is read. An empty input splits into
                // one blank line and leaves every field at its default.
                if (line.Trim().Length == 0)
                    break;
                
                if (i == 0)
                {
                    name = line;
                    i++;
                    continue;
                }
                string key = "";
                string value = "";
                // Splitting on every colon keeps only the text between the first and second colon
                // as the value, leading space included. For example, Main PID: 1234 (worker) gives
                // key Main PID and value ' 1234 (worker)', and a line with no colon is skipped.
                string[] lineArray = line.Split(":");
                if (lineArray.Count() > 1)
                {
                    key = lineArray[0].Trim();
                    try
                    {
                        value = lineArray[1];
                    }
                    catch (IndexOutOfRangeException)
                    {
                        continue;
                    }
                }
                else
                {
                    continue;
                }

                switch (key)
                {
                    case "Loaded":
                        loaded = value;
                        // enabled becomes true for any Loaded value that lacks the word disabled,
                        // including a not-found unit.
                        if (value.Contains("disabled") == true)
                        {
                            enabled = false;
                        }
                        else
                        { 
                            enabled = true;
                        }
                        break;
                    
                    case "Active":
                        // Only a state that begins with "active" counts as active. For example,
                        // "Active: failed (Result: exit-code)" yields " failed (Result" and sets
                        // actived to false, as do "activating" and "deactivating".
                        if (value.Trim().StartsWith("active") == false)
                        { 
                            actived = false;
                        }
                        else
                        {
                            actived = true;
                        }
                        break;

                    // A later line with the same key overwrites an earlier one, so repeated
                    // Process lines leave only the last.
                    case "Process":
                        process = value;
                        break;

                    case "Main PID":
                        pid = value;
                        break;
                    
                    case "Tasks":
                        tasks = value;
                        break;
                    
                    case "Memory":
                        memory = value;
                        break;
                        
                    case "CPU":
                        cpu = value;
                        break;
                        
                    case "CGroup":
                        cgroup = value;
                        break;
                }
            }

            return;
        }
    }
}
