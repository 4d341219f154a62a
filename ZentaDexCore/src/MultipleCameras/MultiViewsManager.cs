/*
 * Hands out the multi-view channels 256 to 263 to clients identified by a GUID and tracks which
 * client holds each one. A get request that names no channel scans for a free recording channel;
 * one that names a channel succeeds if the client already holds it or asks to seize it. A granted
 * request rebuilds the layout from the request fields and records the lock with a timestamp. On a
 * channel's first lock it also snapshots the prior settings, then saves the new layout with hicap
 * frames off. A close request from the holder releases the lock and saves a layout with no rows.
 */
using ATLIPCAMERALib;
using ATLPARSERLib;
using ATLREQUESTLib;
using ATLVIGILLib;
using System;
using System.Collections.Generic;
using Vigil.Utils;
using ZentaDex.Core.Logging;

namespace ZentaDex.Core.MultipleCameras
{
    internal class MultiViewsManager : IDisposable
    {
        private readonly ZentaDexContext serverContext;

        /// <summary>
        /// Keyed by the channel's MCKey string; each value holds the GUID of the client that locked
        /// the channel and when it was locked.
        /// </summary>
        private readonly Dictionary<string, MultiView> m_cLockedCentralStationChannels = new Dictionary<string, MultiView>();
        /// <summary>
        /// Settings loaded the first time a channel is locked, before its new layout is saved; they
        /// are kept until the channel is cleared or this object is disposed.
        /// </summary>
        private readonly Dictionary<string, MCSettings> m_cOldMCSettings = new Dictionary<string, MCSettings>();

        private bool disposedValue;
        /// <summary>
        /// The 1st values classify a request without a channel, and the 2nd values one that names a
        /// channel; GetMultiViewCmdStatus never returns eGetMultiView_Begin, so that value would
        /// reach the default branch of HandleGetMultiViewCommand.
        /// </summary>
        private enum EnumGetMultiViewStatus : int
        {
            eGetMultiView_Begin = 0,
            eGetMultiView_1st_NoMultiCamSetup,
            eGetMultiView_1st_FindAvailableMultiCam,
            eGetMultiView_1st_FindOldesetLockedMultiCam,
            eGetMultiView_1st_Failed,

            eGetMultiView_2nd_WithPermission,
            eGetMultiView_2nd_WithoutPermission,
            eGetMultiView_2nd_SeizeMultiCam,
        }
        public MultiViewsManager(ZentaDexContext serverContext)
        {
            this.serverContext = serverContext;
        }
        /// <summary>
        /// Saves each stored pre-lock snapshot back; the snapshots and the locks themselves stay in
        /// place.
        /// </summary>
        public void RestoreAllLockedMultiCams()
        {
            foreach (MCSettings structOldMCSettings in m_cOldMCSettings.Values)
            {
                if (structOldMCSettings != null)
                {
                    structOldMCSettings.Save();
                }
            }
        }
        private int CameraBasedZeroByParser(Parser parser)
        {
            // With no Channel field the default text "-1" is parsed, so a request without a
            // channel reads as negative.
            return parser.Field("Channel", "-1").ToInt32WithDefault();
        }
        private string GUIDByParser(Parser parser)
        {
            return parser.Field("GUID", "");
        }
        private bool IsSeizingByParser(Parser parser)
        {
            return parser.Field("IsSeizeLockedChannel", "").ToBooleanWithDefault();
        }
        private int RowsCountByParser(Parser parser)
        {
            return parser.Field("RowsCount", "").ToInt32WithDefault();
        }
        /// <summary>
        /// Once the context is initialized, the recorder channel is closed for any caller before
        /// permission is checked; only the lock holder also releases the lock and clears the view,
        /// and the outcome goes into req's Result parameter.
        /// </summary>
        public void HandleCloseMultiViewCommand(Parser parser, Request req)
        {
            int camera = CameraBasedZeroByParser(parser);
            string strGUID = GUIDByParser(parser);

            if (serverContext.Initialized)
            {
                serverContext.Recorder.CloseCentralStationChannel(camera);
            }
            if (IsHasPermissionToLockedChannel(camera, strGUID))
            {
                RemoveLockedCameraFromStore(camera);
                ClearMultiLiveView(camera);

                req.AddParam("Result", "OK");
            }
            else
            {
                req.AddParam("Result", "NoPermission");
            }
        }

        public Request HandleGetMultiViewCommand(Parser parser)
        {
            Request requestResult = new() { ServerCommand = eCommand.eGetMultiView };

            // A central station channel is created only for a request that names no channel.
            if (serverContext.Initialized && CameraBasedZeroByParser(parser) < 0)
            {
                serverContext.Recorder.CreateCentralStationChannel();
            }

            // Yields the count of recording multi-view channels, the first free one or -1, and the
            // oldest locked one or -1.
            LoadAvaliableMultiViewChannel(out int multiViewChannelsCount, out int unusedCamChannelBasedZero, out int nOldestUsedChannelIndex);

            switch (GetMultiViewCmdStatus(parser, multiViewChannelsCount, ref unusedCamChannelBasedZero, nOldestUsedChannelIndex))
            {
                case EnumGetMultiViewStatus.eGetMultiView_1st_NoMultiCamSetup:
                    requestResult.AddParam("Result", "NoMultiCamChannelSetUp");
                    break;

                case EnumGetMultiViewStatus.eGetMultiView_1st_FindAvailableMultiCam:
                case EnumGetMultiViewStatus.eGetMultiView_2nd_WithPermission:
                case EnumGetMultiViewStatus.eGetMultiView_2nd_SeizeMultiCam:
                    // In the 2nd cases this variable now holds the requested channel, because
                    // GetMultiViewCmdStatus overwrote it through ref.
                    ReCreateMultiViewStream(parser, unusedCamChannelBasedZero);
                    requestResult.AddParam("Channel", unusedCamChannelBasedZero.ToString());
                    requestResult.AddParam("Result", "OK");
                    break;

                case EnumGetMultiViewStatus.eGetMultiView_1st_FindOldesetLockedMultiCam:
                    // Nothing is rebuilt here; a later request that names this channel with
                    // IsSeizeLockedChannel true is classified as a seize.
                    requestResult.AddParam("Channel", nOldestUsedChannelIndex.ToString());
                    requestResult.AddParam("Result", "AllMultiViewsLocked");
                    break;

                case EnumGetMultiViewStatus.eGetMultiView_1st_Failed:
                    requestResult.AddParam("Result", "Failed");
                    break;

                case EnumGetMultiViewStatus.eGetMultiView_2nd_WithoutPermission:
                    requestResult.AddParam("Result", "IsLockedByAnotherClient");
                    break;

                default:
                    requestResult.AddParam("Result", "ZentaDexLogicError");
                    break;
            }
            return requestResult;
        }
        /// <summary>
        /// Example: with no Channel, three recording channels and 257 unlocked, the result is
        /// FindAvailableMultiCam with 257; Channel 258 whose lock GUID matches gives
        /// WithPermission; Channel 258 held by another GUID with seizing set gives SeizeMultiCam;
        /// Channel 100 always gives WithoutPermission.
        /// </summary>
        private EnumGetMultiViewStatus GetMultiViewCmdStatus(Parser parser, int nAvaliableMultiViewChannels, ref int nAvailableCamNoBasedZero, int nOldestUsedChannelIndex)
        {
            EnumGetMultiViewStatus status;
            int camera = CameraBasedZeroByParser(parser);
            string strGUID = GUIDByParser(parser);
            bool bIsSeizeLockedMultiCam = IsSeizingByParser(parser);

            if (camera < 0)
            {
                // Checked in order: no recording channels, then a free channel, then the oldest
                // lock; Failed is left when channels record and none is free but no oldest lock
                // was found.
                if (nAvaliableMultiViewChannels <= 0)
                {
                    status = EnumGetMultiViewStatus.eGetMultiView_1st_NoMultiCamSetup;
                }
                else if (nAvailableCamNoBasedZero >= 0)
                {
                    status = EnumGetMultiViewStatus.eGetMultiView_1st_FindAvailableMultiCam;
                }
                else if (nOldestUsedChannelIndex >= 0)
                {
                    status = EnumGetMultiViewStatus.eGetMultiView_1st_FindOldesetLockedMultiCam;
                }
                else
                {
                    status = EnumGetMultiViewStatus.eGetMultiView_1st_Failed;
                }
            }
            else
            {
                // Written back so the caller rebuilds the requested channel.
                nAvailableCamNoBasedZero = camera;
                if (IsHasPermissionToLockedChannel(camera, strGUID))
                {
                    status = EnumGetMultiViewStatus.eGetMultiView_2nd_WithPermission;
                }
                else if (bIsSeizeLockedMultiCam && camera >= 256 && camera < 264)
                {
                    status = EnumGetMultiViewStatus.eGetMultiView_2nd_SeizeMultiCam;
                }
                else
                {
                    status = EnumGetMultiViewStatus.eGetMultiView_2nd_WithoutPermission;
                }
            }
            return status;
        }
        /// <summary>
        /// Builds the layout from RowsCount rows, each with its SubChannelsCount sub channels; a
        /// count of zero or less adds nothing. The Camera field is zero-based and is stored plus
        /// one, so Row1SubChannel2Camera = 4 stores camera 5, keyed by MCKey.
        /// </summary>
        private MCSettings GetMCSettings(Parser parser, int nAvailableCamNoBasedZero)
        {
            MCSettings mcSettings = new() { ChannelBasedOne = nAvailableCamNoBasedZero + 1 };
            int nRow = RowsCountByParser(parser);

            for (int i = 1; i <= nRow; i++)
            {
                MCRow row = new()
                {
                    Left = parser.Field($"Row{i}Left", "").ToInt32WithDefault(),
                    Top = parser.Field($"Row{i}Top", "").ToInt32WithDefault(),
                    RowHeight = parser.Field($"Row{i}Height", "").ToInt32WithDefault()
                };

                int nSubChannelsCount = parser.Field($"Row{i}SubChannelsCount", "").ToInt32WithDefault();
                for (int j = 1; j <= nSubChannelsCount; j++)
                {
                    MCCamera camera = new()
                    {
                        Left = parser.Field($"Row{i}SubChannel{j}Left", "").ToInt32WithDefault(),
                        Top = parser.Field($"Row{i}SubChannel{j}Top", "").ToInt32WithDefault(),
                        Right = parser.Field($"Row{i}SubChannel{j}Right", "").ToInt32WithDefault(),
                        Bottom = parser.Field($"Row{i}SubChannel{j}Bottom", "").ToInt32WithDefault(),
                        Camera = parser.Field($"Row{i}SubChannel{j}Camera", "").ToInt32WithDefault() + 1,
                        ColumnWidth = parser.Field($"Row{i}SubChannel{j}Width", "").ToInt32WithDefault()
                    };

                    row.Cameras[camera.Camera.MCKey()] = camera;
                }
                mcSettings.Rows[i.MCKey()] = row;
            }
            // Both paths that hand settings to ReStartMultiCameraLiveView call LoadMutexAndEvent
            // first.
            mcSettings.LoadMutexAndEvent();

            return mcSettings;
        }
        private MultiView GetMultiView(Parser parser, int nAvailableCamNoBasedZero)
        {
            return new()
            {
                CamNoBasedZero = nAvailableCamNoBasedZero,
                GUID = GUIDByParser(parser),
                TimeStamp = DateTime.Now
            };
        }
        /// <summary>
        /// The using disposes the new settings once they are saved; the lock is recorded first, so
        /// the snapshot that Load reads in AddToLockedStore is taken before the new layout is
        /// saved.
        /// </summary>
        private void ReCreateMultiViewStream(Parser parser, int nAvailableCamNoBasedZero)
        {
            using MCSettings oMCSettings = GetMCSettings(parser, nAvailableCamNoBasedZero);
            MultiView oMultiView = GetMultiView(parser, nAvailableCamNoBasedZero);

            if (oMCSettings != null && oMultiView != null && nAvailableCamNoBasedZero >= 0)
            {
                AddToLockedStore(oMultiView);
                ReStartMultiCameraLiveView(oMCSettings, nAvailableCamNoBasedZero);
            }
        }
        /// <summary>
        /// Hicap frames are turned off for the channel around the save and back on afterward; with
        /// an uninitialized context nothing is saved at all.
        /// </summary>
        private void ReStartMultiCameraLiveView(MCSettings oMCSettings, int nCamBasedZero)
        {
            if (oMCSettings != null && serverContext.Initialized)
            {
                serverContext.Recorder.set_ShowHicapFrames(nCamBasedZero, false);
                oMCSettings.Save();
                serverContext.Recorder.set_ShowHicapFrames(nCamBasedZero, true);
            }
        }
        /// <summary>
        /// Any existing entry for the channel is replaced, so a relock refreshes the GUID and
        /// timestamp. The pre-lock snapshot is taken only on the first lock, so relocking never
        /// overwrites it with a layout this class saved.
        /// </summary>
        private void AddToLockedStore(MultiView oMultiView)
        {
            if (m_cLockedCentralStationChannels.ContainsKey(oMultiView.CamNoBasedZero.MCKey()))
            {
                _ = m_cLockedCentralStationChannels.Remove(oMultiView.CamNoBasedZero.MCKey());
            }
            m_cLockedCentralStationChannels[oMultiView.CamNoBasedZero.MCKey()] = oMultiView;

            if (!m_cOldMCSettings.ContainsKey(oMultiView.CamNoBasedZero.MCKey()))
            {
                MCSettings oldMCSettings = new() 
                { 
                    ChannelBasedOne = oMultiView.CamNoBasedZero + 1 
                };
                oldMCSettings.Load();

                m_cOldMCSettings[oMultiView.CamNoBasedZero.MCKey()] = oldMCSettings;
            }
        }
        private bool IsHasPermissionToLockedChannel(int nChannel, string GUID)
        {
            // Only channels 256 to 263 can be held, and the GUID match ignores case.
            if (nChannel < 256 || nChannel >= 264)
            {
                return false;
            }
            if (m_cLockedCentralStationChannels.ContainsKey(nChannel.MCKey()))
            {
                MultiView multiView = m_cLockedCentralStationChannels[nChannel.MCKey()];
                if (multiView != null && multiView.GUID.ToLower() == GUID.ToLower())
                {
                    return true;
                }
            }
            return false;
        }
        private void RemoveLockedCameraFromStore(int nCamBasedZero)
        {
            bool isChannelLocked = m_cLockedCentralStationChannels.ContainsKey(nCamBasedZero.MCKey());
            if (isChannelLocked)
            {
                _ = m_cLockedCentralStationChannels.Remove(nCamBasedZero.MCKey());
            }
        }
        /// <summary>
        /// Saves a layout with no rows added through the restart path, then disposes and drops the
        /// pre-lock snapshot without saving it, so RestoreAllLockedMultiCams no longer covers this
        /// channel.
        /// </summary>
        private void ClearMultiLiveView(int nCamBasedZero)
        {
            using (MCSettings oMCSettings = new())
            {
                oMCSettings.ChannelBasedOne = nCamBasedZero + 1;
                oMCSettings.LoadMutexAndEvent();

                ReStartMultiCameraLiveView(oMCSettings, nCamBasedZero);
            }

            string key = nCamBasedZero.MCKey();
            if (m_cOldMCSettings.ContainsKey(key))
            {
                m_cOldMCSettings[key].Dispose();
                _ = m_cOldMCSettings.Remove(key);
            }
        }
        /// <summary>
        /// Counts the enabled Dahua or Hikvision channels among 256 to 263 that are recording, and
        /// picks the lowest of them that is not locked.
        /// </summary>
        private void LoadAvaliableMultiViewChannel(out int nMultiViewChannelsCount, out int nUnUsedChannelIndex, out int nOldestUsedChannelIndex)
        {
            int nMultiViewChannels = 0;
            int nUnUsedChannelBasedZero = -1;
            int nOldestUsedChannelBasedZero = -1;
            DateTime theMinDateTime = DateTime.Now;
            for (int i = 256; i < 264; i++)
            {
                tagIPCameraSettings oIPCameraSettings = serverContext.Settings.get_IPCameraSettings(i, false);
                if (oIPCameraSettings.bEnable != 0 && ((EnumIPCameraType)oIPCameraSettings.nType == EnumIPCameraType.IPCam_Dahua || (EnumIPCameraType)oIPCameraSettings.nType == EnumIPCameraType.IPCam_Hikvision))
                {
                    try
                    {
                        bool isChannelRecording = serverContext.Recorder.IsChannelRecording(i);
                        if (isChannelRecording)
                        {
                            nMultiViewChannels++;
                            if (nUnUsedChannelBasedZero < 0 && !m_cLockedCentralStationChannels.ContainsKey(i.MCKey()))
                            {
                                nUnUsedChannelBasedZero = i;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // An exception stops the scan, so later channels are neither counted nor
                        // offered.
                        AppEventLog.LogError($"Exception LoadAvaliableMultiViewChannel ChannelBasedZero:{i} ex:{ex.Message}");
                        break;
                    }
                }
            }
            // The oldest lock is searched only when channels record, none is free and locks exist.
            // The search runs over every locked entry and starts from now, so the earliest
            // timestamp wins: with 257 locked before 259, the result is 257.
            if (nMultiViewChannels > 0 && nUnUsedChannelBasedZero < 0 && m_cLockedCentralStationChannels.Count > 0)
            {
                foreach (MultiView multiView in m_cLockedCentralStationChannels.Values)
                {
                    if (multiView.TimeStamp < theMinDateTime)
                    {
                        nOldestUsedChannelBasedZero = multiView.CamNoBasedZero;
                        theMinDateTime = multiView.TimeStamp;
                    }
                }
            }
            nMultiViewChannelsCount = nMultiViewChannels;
            nUnUsedChannelIndex = nUnUsedChannelBasedZero;
            nOldestUsedChannelIndex = nOldestUsedChannelBasedZero;
        }

        /// <summary>
        /// Disposing drops the snapshots without saving them; the lock table is left as it is.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    foreach (MCSettings oldCallSettings in m_cOldMCSettings.Values)
                    {
                        oldCallSettings.Dispose();
                    }
                    m_cOldMCSettings.Clear();
                }
                disposedValue = true;
            }
        }
        public void Dispose()
        {
            Dispose(true);
        }
    }
}
