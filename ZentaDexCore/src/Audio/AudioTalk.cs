/*
 * Reports whether a camera can take part in two-way audio talk: the index is in range, the camera
 * is active and capturing, and either its IP camera settings enable audio talk or a priority talk
 * device other than "Disabled" is configured.
 */
using ATLVIGILLib;
using ZentaDex.Core.Utils;

namespace ZentaDex.Core.Audio
{
    internal static class AudioTalk
    {
        public static bool IsSupportAudioTalk(int nCamera, ZentaDexContext serverContext)
        {
            // The channel key is 1-based, so camera 0 reads Channel1; the value is read before the
            // range check.
            string sKey = @"Software\ZENLELIX Tech\Vigil DVR\Channel" + (nCamera + 1).ToString();
            string priorityDevice = RegistryUtil.ReadStringValue(
                Vigil.PInvoke.RegistryHive.HKEY_LOCAL_MACHINE,
                sKey,
                "PriorityAudioTalkDevice",
                "");

            if (nCamera >= 0 && nCamera < serverContext.CameraCount)
            {
                int[] eStats = serverContext.Recorder.ActiveCameras;
                tagIPCameraSettings ptIPCamSettings = serverContext.Settings.get_IPCameraSettings(nCamera, false);
                // The active-camera status array is indexed at nCamera + 1, one past the camera
                // index.
                return serverContext.IsCameraActive((eCameraStatus)eStats[nCamera + 1]) &&
                    serverContext.Recorder.IsChannelCapturing(nCamera) &&
                    (ptIPCamSettings.bAudioTalk != 0 || (priorityDevice != "" && priorityDevice != "Disabled"));
            }
            return false;
        }
    }
}
