/*
 * Represents one row of a multiple-camera layout: its position, its height and the cameras it
 * contains. LoadSettings reads the row key for a channel and row. It then walks the numbered
 * camera subkeys from 1 upward until one is missing. SaveSettings writes the row values back and
 * renumbers the camera subkeys 1, 2, 3 and so on, in dictionary enumeration order. The subkey
 * numbers written can therefore differ from the ones that were loaded.
 */
using System.Collections.Generic;
using Vigil.PInvoke;
using ZentaDex.Core.Utils;

namespace ZentaDex.Core.MultipleCameras;

// ----------------- Multiple Camera Row ---------------- //
class MCRow
{
    /// <summary>
    /// Keyed by MCKey of each camera's Camera value, for example "k4" for camera 4.
    /// </summary>
    Dictionary<string, MCCamera> m_cameras = new Dictionary<string, MCCamera>();

    public int Left { get; set; }
    public int Top { get; set; }
    public int RowHeight { get; set; }
    public Dictionary<string, MCCamera> Cameras { get { return m_cameras; } }

    public MCRow()
    {
        RowHeight = MultipleCameras.MULTIPLE_CAMERAS_HEIGHT;
    }

    public void LoadSettings(int nChannel, int nRow)
    {
        string sKey = MultipleCameras.MCRegKeyRow(nChannel, nRow);
        Left = RegistryUtil.ReadIntValue(RegistryHive.CurrentUser, sKey, MultipleCameras.MC_KEY_LEFT, 0);
        Top = RegistryUtil.ReadIntValue(RegistryHive.CurrentUser, sKey, MultipleCameras.MC_KEY_TOP, 0);
        RowHeight = RegistryUtil.ReadIntValue(RegistryHive.CurrentUser, sKey, MultipleCameras.MC_KEY_ROWHEIGHT, MultipleCameras.MULTIPLE_CAMERAS_HEIGHT);

        // Check how many camera
        int nCamera = 1;
        sKey = MultipleCameras.MCRegKeyCamera(nChannel, nRow, nCamera);
        m_cameras.Clear();
        // The scan stops at the first missing subkey. If Channel1 and Channel3 exist but Channel2
        // does not, only Channel1 is loaded.
        while(RegistryUtil.KeyExists(RegistryHive.CurrentUser, sKey))
        {
            MCCamera tmp = new MCCamera();
            tmp.LoadSettings(sKey);
            string sNewKey = MultipleCameras.MCKey(tmp.Camera);
            // The dictionary key comes from the Camera value stored inside the subkey, not from
            // the subkey number. When two subkeys name the same camera, the first one is kept and
            // the later one is dropped.
            if(!m_cameras.ContainsKey(sNewKey))
            {
                m_cameras[sNewKey] = tmp;
            }
            nCamera++;
            sKey = MultipleCameras.MCRegKeyCamera(nChannel, nRow, nCamera);
        }
    }

    public void SaveSettings(int nChannel, int nRow)
    {
        string sKey = MultipleCameras.MCRegKeyRow(nChannel, nRow);
        RegistryUtil.WriteIntValue(RegistryHive.CurrentUser, sKey, MultipleCameras.MC_KEY_LEFT, Left);
        RegistryUtil.WriteIntValue(RegistryHive.CurrentUser, sKey, MultipleCameras.MC_KEY_TOP, Top);
        RegistryUtil.WriteIntValue(RegistryHive.CurrentUser, sKey, MultipleCameras.MC_KEY_ROWHEIGHT, RowHeight);

        int nCamera = 1;
        // This does not remove old camera subkeys beyond the new count. MCSettings.SaveSettings
        // deletes the whole channel key before it calls this method.
        foreach(MCCamera camera in m_cameras.Values)
        {
            string sSaveAppSetting = MultipleCameras.MCRegKeyCamera(nChannel, nRow, nCamera);
            camera.SaveSettings(sSaveAppSetting);
            nCamera++;
        }
    }
}
