/*
 * Backs a window that tests, one port at a time, whether each of a device's Vigil Connect ports
 * can be reached. The constructor copies the port numbers into the ports dictionary, adding Chat
 * only when chat is supported, and every later lookup is keyed by those names. RunTest marks each
 * port Testing, awaits VigilConnect.CheckConnection for it, records OK or Fail, and refreshes the
 * view after each change. The per-port properties are thin wrappers over GetPortString and the
 * three test-state helpers, so adding a port means a new dictionary key plus its matching
 * properties.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Vigil.Avalonia.ViewModels;
using Vigil.Localization;

using ZentaDex.Settings.Support;
using ZentaDex.Settings.Configuration.ServerSettings;

namespace ZentaDex.Settings.UI.ViewModels
{
    public class VigilConnectTestConnectionWindowViewModel : ViewModelBase
    {
        /// <summary>
        /// Maps port name to port number; its key set decides which ports are tested and which get
        /// an entry in testProgress.
        /// </summary>
        readonly Dictionary<string, int> ports = new Dictionary<string, int>();

        /// <summary>
        /// None means not tested in the current run, which includes ports skipped after a cancel.
        /// </summary>
        enum TestProgress
        {
            None,
            Testing,
            OK,
            Fail
        }

        /// <summary>
        /// Holds one state per key of ports. ResetTestState fills it, so it has no Chat entry when
        /// chat is unsupported.
        /// </summary>
        readonly Dictionary<string, TestProgress> testProgress = new Dictionary<string, TestProgress>();
        /// <summary>
        /// Set by the busy indicator's cancel action and read by RunTest only between ports.
        /// </summary>
        bool cancelTest = false;

        readonly string serial = "";

        public VigilConnectTestConnectionWindowViewModel(string serial, VigilIPPortSettings ipPortSettings, bool chatSupported)
        {
            this.serial = serial;
            ports["Data"] = ipPortSettings.DataPort;
            ports["Live"] = ipPortSettings.LivePort;
            ports["Playback"] = ipPortSettings.PlaybackPort;
            ports["RemoteUpdate"] = ipPortSettings.RemoteUpdatePort;
            ports["CameraControl"] = ipPortSettings.CameraControlPort;
            ports["RemoteRegister"] = ipPortSettings.RemoteRegisterPort;
            ports["SmartSearch"] = ipPortSettings.SmartSearchPort;

            // Leaving the key out, rather than storing a placeholder, is what makes
            // ChatPortAvailable false and ChatPort read "N/A".
            if (chatSupported)
                ports["Chat"] = ipPortSettings.ChatPort;

            ports["HTTP"] = ipPortSettings.HTTPPort;

            ResetTestState();
        }

        private void ResetTestState()
        {
            // Puts every known port back to None and clears cancelTest, so a new run starts with
            // no results shown.
            foreach (var type in ports.Keys)
            {
                testProgress[type] = TestProgress.None;
            }

            cancelTest = false;
            RefreshUI();
        }

        public async Task RunTest()
        {
            // The task passed here only sets cancelTest when run; RunTest acts on it at its next
            // check between ports.
            ShowBusy(VigilLocalization.GetString("IDS_VESW_INTERNET_CONNECTIVITY_TESTING", "Testing"), new Task(() =>
            {
                cancelTest = true;
            }));

            // Comes after ShowBusy and clears cancelTest, so a flag left set by an earlier run
            // does not stop this one.
            ResetTestState();
            foreach (var type in ports.Keys)
            {
                testProgress[type] = TestProgress.Testing;
                RefreshUI();
                // The third argument is true only for the Data port; every other port is checked
                // with false.
                bool success = await ZentaDex.Settings.Support.VigilConnect.CheckConnection(serial, ports[type], (type == "Data"));
                testProgress[type] = success ? TestProgress.OK : TestProgress.Fail;
                RefreshUI();
                // Checked after the result is stored, so a cancel lets the port in progress finish
                // and leaves the remaining ports at None.
                if (cancelTest)
                    break;
            }
            CloseBusy();
        }

        private string GetPortString(string portName)
        {
            // Gives "N/A" for a port that was never added; among the names used below, only Chat
            // can be missing.
            return ports.ContainsKey(portName) ? ports[portName].ToString() : "N/A";
        }

        private bool GetTestInProgress(string portName)
        {
            // ContainsKey guards the lookup, so asking about an absent port gives false instead of
            // throwing.
            return testProgress.ContainsKey(portName) && testProgress[portName] == TestProgress.Testing;
        }

        private bool GetTestOK(string portName)
        {
            return testProgress.ContainsKey(portName) && testProgress[portName] == TestProgress.OK;
        }

        private bool GetTestFail(string portName)
        {
            return testProgress.ContainsKey(portName) && testProgress[portName] == TestProgress.Fail;
        }

        public bool ChatPortAvailable
        {
            get 
            {
                return ports.ContainsKey("Chat");
            }
        }

        public string DataPort
        {
            get { return GetPortString("Data"); }
        }

        public string LivePort
        {
            get { return GetPortString("Live"); }
        }

        public string PlaybackPort
        {
            get { return GetPortString("Playback"); }
        }

        public string RemoteUpdatePort
        {
            get { return GetPortString("RemoteUpdate"); }
        }

        public string CameraControlPort
        {
            get { return GetPortString("CameraControl"); }
        }

        public string RemoteRegisterPort
        {
            get { return GetPortString("RemoteRegister"); }
        }

        public string SmartSearchPort
        {
            get { return GetPortString("SmartSearch"); }
        }

        public string ChatPort
        {
            get { return GetPortString("Chat"); }
        }

        public string HTTPPort
        {
            get { return GetPortString("HTTP"); }
        }

        public bool DataTestInProgress
        {
            get 
            { 
                return GetTestInProgress("Data");
            }
        }

        public bool LiveTestInProgress
        {
            get
            {
                return GetTestInProgress("Live");
            }
        }

        public bool PlaybackTestInProgress
        {
            get
            {
                return GetTestInProgress("Playback");
            }
        }

        public bool RemoteUpdateTestInProgress
        {
            get
            {
                return GetTestInProgress("RemoteUpdate");
            }
        }

        public bool CameraControlTestInProgress
        {
            get
            {
                return GetTestInProgress("CameraControl");
            }
        }

        public bool RemoteRegisterTestInProgress
        {
            get
            {
                return GetTestInProgress("RemoteRegister");
            }
        }

        public bool SmartSearchTestInProgress
        {
            get
            {
                return GetTestInProgress("SmartSearch");
            }
        }

        public bool ChatTestInProgress
        {
            get
            {
                return GetTestInProgress("Chat");
            }
        }

        public bool HTTPTestInProgress
        {
            get
            {
                return GetTestInProgress("HTTP");
            }
        }

        public bool DataTestOK
        {
            get
            {
                return GetTestOK("Data");
            }
        }

        public bool LiveTestOK
        {
            get
            {
                return GetTestOK("Live");
            }
        }

        public bool PlaybackTestOK
        {
            get
            {
                return GetTestOK("Playback");
            }
        }

        public bool RemoteUpdateTestOK
        {
            get
            {
                return GetTestOK("RemoteUpdate");
            }
        }

        public bool CameraControlTestOK
        {
            get
            {
                return GetTestOK("CameraControl");
            }
        }

        public bool RemoteRegisterTestOK
        {
            get
            {
                return GetTestOK("RemoteRegister");
            }
        }

        public bool SmartSearchTestOK
        {
            get
            {
                return GetTestOK("SmartSearch");
            }
        }

        public bool ChatTestOK
        {
            get
            {
                return GetTestOK("Chat");
            }
        }

        public bool HTTPTestOK
        {
            get
            {
                return GetTestOK("HTTP");
            }
        }

        public bool DataTestFail
        {
            get
            {
                return GetTestFail("Data");
            }
        }

        public bool LiveTestFail
        {
            get
            {
                return GetTestFail("Live");
            }
        }

        public bool PlaybackTestFail
        {
            get
            {
                return GetTestFail("Playback");
            }
        }

        public bool RemoteUpdateTestFail
        {
            get
            {
                return GetTestFail("RemoteUpdate");
            }
        }

        public bool CameraControlTestFail
        {
            get
            {
                return GetTestFail("CameraControl");
            }
        }

        public bool RemoteRegisterTestFail
        {
            get
            {
                return GetTestFail("RemoteRegister");
            }
        }

        public bool SmartSearchTestFail
        {
            get
            {
                return GetTestFail("SmartSearch");
            }
        }

        public bool ChatTestFail
        {
            get
            {
                return GetTestFail("Chat");
            }
        }

        public bool HTTPTestFail
        {
            get
            {
                return GetTestFail("HTTP");
            }
        }

        public void OnOK()
        {
            // Closes without setting OK.
            Close();
        }

        public async void OnTestConnection()
        {
            // The method returns void, so a caller cannot await the run; all the work happens in
            // RunTest.
            await RunTest();
        }
    }
}
