using ATLVIGILLib;
using System;
using System.Threading;
using System.Net.NetworkInformation;
using Serilog;
using Vigil.Dvr.Server;
using ZentaDex.Core.Logging;
using ZentaDex.Core.Utils;
using ZentaDex.Settings;

namespace ZentaDex.Core.VideoOutput
{
    /// <summary>
    /// Drives the analog video-output multiplexer. Layout, page, output type and the camera on each
    /// screen are kept in the registry under the AnalogOutMultiplexer key, and every call acts on
    /// the monitor in MonitorNumber.
    /// </summary>
    internal class AnalogOutMultiplexer
    {
        /// <summary>
        /// Multiplexer monitor number. Valid channel numbers are 0 and above. When set to 0,
        /// the AnalogOutMultiplexer will uses legacy monitor number to save and load layouts.
        /// Only HIK systems should set this to a non-zero value.
        /// </summary>
        private int m_nMonitorNumber;
        private readonly object lockObject = new();
        private readonly ZentaDexContext serverContext;

        public AnalogOutMultiplexer(ZentaDexContext serverContext)
        {
            this.serverContext = serverContext;
        }

        /// <summary>
        /// Saved layout of the given monitor, read under that monitor's key prefix; 0 when nothing
        /// was saved.
        /// </summary>
        public int Layout(int nMonitor)
        {
            return RegistryUtil.ReadIntValue(VigilDVRConfig.RegistryHive, @$"{VigilDVRConfig.VigilDVRRegistry}\AnalogOutMultiplexer", MonitorKey(nMonitor)
                 + "LastLayout", 0);
        }

        public int Page(int nMonitor)
        {
            return RegistryUtil.ReadIntValue(VigilDVRConfig.RegistryHive, @$"{VigilDVRConfig.VigilDVRRegistry}\AnalogOutMultiplexer", MonitorKey(nMonitor)
                 + "LastPage", 0);
        }

        public int OutputType(int nMonitor)
        {
            return RegistryUtil.ReadIntValue(VigilDVRConfig.RegistryHive, @$"{VigilDVRConfig.VigilDVRRegistry}\AnalogOutMultiplexer", MonitorKey(nMonitor)
                 + "LastOutputType",0);
        }

        public int CurrentLayout
        {
            get => RegistryUtil.ReadIntValue(VigilDVRConfig.RegistryHive, @$"{VigilDVRConfig.VigilDVRRegistry}\AnalogOutMultiplexer", MonitorKey()
                 + "LastLayout", 0);

            set => RegistryUtil.WriteIntValue(VigilDVRConfig.RegistryHive, @$"{VigilDVRConfig.VigilDVRRegistry}\AnalogOutMultiplexer", MonitorKey()
                 + "LastLayout", value);
        }

        public int CurrentPage
        {
            get => RegistryUtil.ReadIntValue(VigilDVRConfig.RegistryHive, @$"{VigilDVRConfig.VigilDVRRegistry}\AnalogOutMultiplexer", MonitorKey()
                 + "LastPage", 0);

            set => RegistryUtil.WriteIntValue(VigilDVRConfig.RegistryHive, @$"{VigilDVRConfig.VigilDVRRegistry}\AnalogOutMultiplexer", MonitorKey()
                 + "LastPage", value);
        }

        /// <summary>
        /// Defaults to 2 when nothing was saved. ChangeLayout falls back to this value when it is
        /// passed output type 0.
        /// </summary>
        public int CurrentOutputType
        {
            get => RegistryUtil.ReadIntValue(VigilDVRConfig.RegistryHive, @$"{VigilDVRConfig.VigilDVRRegistry}\AnalogOutMultiplexer", MonitorKey()
                 + "LastOutputType", 2);

            set => RegistryUtil.WriteIntValue(VigilDVRConfig.RegistryHive, @$"{VigilDVRConfig.VigilDVRRegistry}\AnalogOutMultiplexer", MonitorKey()
                 + "LastOutputType", value);
        }

        public bool IsSupportMultiplexer
        {
            // True only for an initialized eVPCIe851 board with more than one monitor.
            get => serverContext.Initialized && serverContext.BoardType == eLanlanexBoard.eVPCIe851 && serverContext.Master.MaxMonitors > 1;
        }

        /// <summary>
        /// HIK and CVD systems use multiple monitors. For example, to replicate the monitor feed
        /// to a video wall. These settings are used only for backward-compatibility.
        /// </summary>
        public int MaxMonitors
        {
            get => serverContext.Initialized ? serverContext.Master.MaxMonitors : 0;
        }

        /// <summary>
        /// HIK supports a single multiplexed unit. Monitor 0 is reserved for backward-compatibility. 
        /// All HIK systems are configured for Monitor 1. CPro support 1 multiplexed unit. Monitor 
        /// one is an alias to the default monitor settings
        /// </summary>
        private void FixHikMonitorNumber()
        {
            // On HIK and CPro, monitor 0 is never used, so any value of 0 or below becomes 1.
            if (serverContext.IsHIK || serverContext.IsCpro) {
                if (m_nMonitorNumber <= 0) {
                    m_nMonitorNumber = 1;
                }
            }
        }

        /// <summary>
        /// The lock is re-entrant, so reading this inside ChangeLayout's lock on the same thread
        /// does not deadlock.
        /// </summary>
        public int MonitorNumber
        {
            get {
                lock (lockObject) {
                    FixHikMonitorNumber();
                    return m_nMonitorNumber;
                }
              }
            set {
                lock (lockObject) {
                    m_nMonitorNumber = value;
                    FixHikMonitorNumber();
                }
               }
        }

        /// <summary>
        /// -1 means the current MonitorNumber. A "MonitorN" prefix is used only for HIK or CPro
        /// with N &gt; 0; otherwise the legacy unprefixed names apply, e.g. "Monitor1LastLayout"
        /// versus "LastLayout".
        /// </summary>
        private string MonitorKey(int nMonitorNumber = -1)
        {
            if (nMonitorNumber == -1) {
                nMonitorNumber = MonitorNumber;
            }

            if (nMonitorNumber > 0) {
                if (serverContext.IsHIK || serverContext.IsCpro) {
                    return @$"Monitor{nMonitorNumber}";
                }
            }

            return "";
        }

        // Although there are 4 layouts, pages, and screen, only a single one is used
        // at a time. Changes to the multiplexer output are done using Windows
        // registry. For non HIK systems, this is the only way to update the multiplexer
        // output. For HIK systems, these values are used on loading chime and upon 
        // restart. This code is done for legacy reasons.

        public int GetCamera(int nLayout, int nPage, int nScreen)
        {
            // Mux channels keep one camera per layout, page and screen, e.g.
            // "Monitor1Layout1Page0Screen2", and return -1 when unset. Other monitors keep a
            // single MonitorOut value that ignores all three arguments and defaults to 0.
            if(serverContext.IsMuxChannel(MonitorNumber))
                return RegistryUtil.ReadIntValue(VigilDVRConfig.RegistryHive, @$"{VigilDVRConfig.VigilDVRRegistry}\AnalogOutMultiplexer",
                    MonitorKey() + "Layout" + nLayout + "Page" + nPage + "Screen" + nScreen, -1);
            return RegistryUtil.ReadIntValue(VigilDVRConfig.RegistryHive, @$"{VigilDVRConfig.VigilDVRRegistry}\MonitorOut", "Monitor" + MonitorNumber, 0);
        }

        public void SetCamera(int nLayout, int nPage, int nScreen, int nCamera)
        {
            // The camera index must lie in [0, CameraCount); anything else is ignored without
            // saving.
            if (!serverContext.Initialized || nCamera < 0 || nCamera >= serverContext.CameraCount) {
                return;
            }

            // The hardware is updated only when this layout and page are the ones on screen, but
            // the choice is always saved. The old camera is detached before the new one is
            // attached.
            if (nLayout == CurrentLayout && nPage == CurrentPage) {
                StopFeed(nScreen);
                serverContext.Recorder.SetAnalogOutMultiplexerCamera(MonitorNumber, nCamera, nScreen);
            }

            if (serverContext.IsMuxChannel(MonitorNumber))
                RegistryUtil.WriteIntValue(VigilDVRConfig.RegistryHive, @$"{VigilDVRConfig.VigilDVRRegistry}\AnalogOutMultiplexer",
                   MonitorKey() + "Layout" + nLayout + "Page" + nPage + "Screen" + nScreen, nCamera);
            else
                RegistryUtil.WriteIntValue(VigilDVRConfig.RegistryHive, @$"{VigilDVRConfig.VigilDVRRegistry}\MonitorOut", "Monitor" + MonitorNumber, nCamera);
        }

        private void StopFeed(int nScreen)
        {
            if (serverContext.Initialized) {
                int nCamera = GetCamera(CurrentLayout, CurrentPage, nScreen);
                // -1 means no camera is assigned, so there is nothing to stop. Otherwise the
                // camera is detached (screen -1) before the channel is stopped.
                if (nCamera >= 0) {
                    serverContext.Recorder.SetAnalogOutMultiplexerCamera(MonitorNumber, nCamera, -1);
                    serverContext.Recorder.StopAnalogOutMultiplexerChannel(MonitorNumber, nScreen);
                }
            }
        }

        public void ChangeLayout(int nLayout, int nPage, int nOutputType = 0)
        {
            lock (lockObject) {
                if (!serverContext.Initialized) {
                    return;
                }

                // An output type of 0 means "use the saved output type".
                if (nOutputType == 0) {
                    // 0 implies use default
                    nOutputType = CurrentOutputType;
                }

                // Only layouts 0 to 7 change the shape. Other values are still saved, and because
                // they have 0 screens the feed loop below does nothing.
                switch (nLayout) {
                    case 0:
                        serverContext.Recorder.ChangeAnalogOutMultiplexerShape(MonitorNumber, eAnalogMultiplexerShapes.eAnalogMultiplexerShape1x1, (eAnalogMultiplexerOutputType)nOutputType);
                        break;
                    case 1:
                        serverContext.Recorder.ChangeAnalogOutMultiplexerShape(MonitorNumber, eAnalogMultiplexerShapes.eAnalogMultiplexerShape2x2, (eAnalogMultiplexerOutputType)nOutputType);
                        break;
                    case 2:
                        serverContext.Recorder.ChangeAnalogOutMultiplexerShape(MonitorNumber, eAnalogMultiplexerShapes.eAnalogMultiplexerShape3x3, (eAnalogMultiplexerOutputType)nOutputType);
                        break;
                    case 3:
                        serverContext.Recorder.ChangeAnalogOutMultiplexerShape(MonitorNumber, eAnalogMultiplexerShapes.eAnalogMultiplexerShape4x4, (eAnalogMultiplexerOutputType)nOutputType);
                        break;
                    case 4:
                        serverContext.Recorder.ChangeAnalogOutMultiplexerShape(MonitorNumber, eAnalogMultiplexerShapes.eAnalogMultiplexerShape6LayoutNew, (eAnalogMultiplexerOutputType)nOutputType);
                        break;
                    case 5:
                        serverContext.Recorder.ChangeAnalogOutMultiplexerShape(MonitorNumber, eAnalogMultiplexerShapes.eAnalogMultiplexerShape8, (eAnalogMultiplexerOutputType)nOutputType);
                        break;
                    case 6:
                        serverContext.Recorder.ChangeAnalogOutMultiplexerShape(MonitorNumber, eAnalogMultiplexerShapes.eAnalogMultiplexerShape10, (eAnalogMultiplexerOutputType)nOutputType);
                        break;
                    case 7:
                        serverContext.Recorder.ChangeAnalogOutMultiplexerShape(MonitorNumber, eAnalogMultiplexerShapes.eAnalogMultiplexerShape13, (eAnalogMultiplexerOutputType)nOutputType);
                        break;
                }
                // On CPro, layouts 1 to 3 return here, leaving the feeds and CurrentPage
                // unchanged.
                if (serverContext.IsCpro && (nLayout == 1 || nLayout == 2 || nLayout == 3)) {
                    CurrentLayout = nLayout;
                    // Lower shapes are part of higher shapes
                    return;
                }

                // This is saved after KillAllFeeds, so KillAllFeeds stops the screens of the old
                // layout.
                KillAllFeeds();
                CurrentLayout = nLayout;
                if (!serverContext.IsMuxChannel(MonitorNumber) && nLayout == 0 && nPage >= 0) {

                    // For non HIK systems, layout 0 is special, sorta. This is for support of a channel change. The
                    // paging information has already been set, so we don't need to change. However, we need to change
                    // the output feed to the camera currently being shown. The nPage variable holds the camera index
                    // number rather than the page number in this case.

                    CurrentPage = 0;
                    // nPage is a 1-based camera number here: nPage 3 selects camera index 2. An
                    // nPage of 0 gives -1, which SetCamera ignores.
                    SetCamera(nLayout, 0, 0, nPage - 1);
                    return;
                }

                // This is set before the loop so that GetCamera reads the mapping of the requested
                // page.
                CurrentPage = nPage;
                for (int screen = 0; screen < GetScreensPerLayout(nLayout); screen++) {
                    int nCamera = GetCamera(nLayout, nPage, screen);
                    if (nCamera >= 0) {

                        // The page might not be correct, but the multiplexer output won't call our
                        // feed callback until all 16 screens are filled (or 36 in this case).

                        serverContext.Recorder.SetAnalogOutMultiplexerCamera(MonitorNumber, nCamera, screen);

                        // For non HIK systems save the output feed. In this mode the multiplexer only has a single
                        // layout in one page.

                        if(!serverContext.IsMuxChannel(MonitorNumber))
                            // Save the output feed
                            RegistryUtil.WriteIntValue(VigilDVRConfig.RegistryHive, @$"{VigilDVRConfig.VigilDVRRegistry}\MonitorOut", "Monitor" + MonitorNumber, nCamera);
                    }
                    else {
                        // Screens without a camera are stopped explicitly so they don't keep a
                        // stale feed.
                        serverContext.Recorder.StopAnalogOutMultiplexerChannel(MonitorNumber, screen);
                    }
                }
            }
        }

        /// <summary>
        /// Layouts 0 to 3 are square grids of 1, 4, 9 and 16 screens. Layouts 4 to 7 have fixed
        /// counts. Any other value has 0 screens.
        /// </summary>
        public int GetScreensPerLayout(int nLayout)
        {
            switch (nLayout) {
                case 0:
                case 1:
                case 2:
                case 3:
                    // The shape starts with 0
                    return (nLayout + 1) * (nLayout + 1);
                case 4:
                    return 6;
                case 5:
                    return 8;
                case 6:
                    return 10;
                case 7:
                    return 13;
                default:
                    return 0;
            }
        }

        public int GetPagesPerLayout(int nLayout)
        {
            // Rounds up so a partial last page still counts: 10 cameras in layout 1 give ceil(10 /
            // 4) = 3 pages. Only layouts 0 to 7 have a screen count to divide by.
            return (int)Math.Ceiling((double)serverContext.CameraCount / GetScreensPerLayout(nLayout));
        }

        public void StartStopAnalogOutMultiplexer(bool bStart)
        {
            if (!serverContext.Initialized) {
                return;
            }

            // For HIK, changes to shape and output must be done for each
            // monitor. Each monitor supports a multiplexer channel
            var currentMonitorNumber = MonitorNumber;
            // On HIK, monitor 0 is reserved, so the loop starts at 1.
            var analogMultiplexerCount = serverContext.IsHIK ? 1 : 0;

            for (var analogMultiplexerChannel = analogMultiplexerCount; analogMultiplexerChannel < serverContext.Master.MaxMonitors; analogMultiplexerChannel++) {

                MonitorNumber = analogMultiplexerChannel;
                if (bStart) {
                    serverContext.Recorder.ShowAnalogOutMultiplexerOSD[MonitorNumber] = serverContext.Settings.EnableAnalogOutMultiplexerOSD;
                    // Restart the multiplexer with the last saved layout
                    ChangeLayout(CurrentLayout, CurrentPage, CurrentOutputType);
                }
                else {
                    KillAllFeeds();
                }
            }

            MonitorNumber = currentMonitorNumber;
        }

        private void KillAllFeeds()
        {
            // Stops only the screens of the saved layout.
            int nScreenCount = GetScreensPerLayout(CurrentLayout);
            for(int nScreen = 0; nScreen < nScreenCount; nScreen++) {
                StopFeed(nScreen);
            }
        }
    }
}
