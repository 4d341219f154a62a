/*
 * Holds one camera's place in a multiple-camera row: its four edges, the camera number and a
 * column width. It copies these values to and from a current-user registry key whose full path the
 * caller passes in. Each edge and the camera number are read with 0 as the default value.
 */
using System;
using Vigil.PInvoke;
using ZentaDex.Core.Utils;

namespace ZentaDex.Core.MultipleCameras;

// ----------------- Single Camera ---------------- //
class MCCamera
{
    public int Left { get; set; }
    public int Top { get; set; }
    public int Right { get; set; }
    public int Bottom { get; set; }
    public int Camera { get; set; }

    /// <summary>
    /// The width in pixels in the 320x240 coordinate space.  I'm not sure when this would ever be set to something
    /// other than 320, but it's here just in case
    /// </summary>
    public int ColumnWidth { get; set; }

    public MCCamera()
    {
        // Starts from the shared 320 default, so an instance that is never loaded still has a
        // usable column width.
        ColumnWidth = MultipleCameras.MULTIPLE_CAMERAS_WIDTH;
    }

    public void LoadSettings(string sKey)
    {
        Camera = RegistryUtil.ReadIntValue(RegistryHive.CurrentUser, sKey, MultipleCameras.MC_KEY_CAMERA, 0);
        Left = RegistryUtil.ReadIntValue(RegistryHive.CurrentUser, sKey, MultipleCameras.MC_KEY_LEFT, 0);
        Right = RegistryUtil.ReadIntValue(RegistryHive.CurrentUser, sKey, MultipleCameras.MC_KEY_RIGHT, 0);
        Top = RegistryUtil.ReadIntValue(RegistryHive.CurrentUser, sKey, MultipleCameras.MC_KEY_TOP, 0);
        Bottom = RegistryUtil.ReadIntValue(RegistryHive.CurrentUser, sKey, MultipleCameras.MC_KEY_BOTTOM, 0);
        // Unlike the other values, ColumnWidth is read with the 320 constant as its default rather
        // than 0, which matches the constructor.
        ColumnWidth = RegistryUtil.ReadIntValue(RegistryHive.CurrentUser, sKey, MultipleCameras.MC_KEY_COLUMNWIDTH, MultipleCameras.MULTIPLE_CAMERAS_WIDTH);
    }

    public void SaveSettings(string sKey)
    {
        // Writes under the same six value names that LoadSettings reads, so the two methods must
        // keep their key constants in step.
        RegistryUtil.WriteIntValue(RegistryHive.CurrentUser, sKey, MultipleCameras.MC_KEY_CAMERA, Camera);
        RegistryUtil.WriteIntValue(RegistryHive.CurrentUser, sKey, MultipleCameras.MC_KEY_LEFT, Left);
        RegistryUtil.WriteIntValue(RegistryHive.CurrentUser, sKey, MultipleCameras.MC_KEY_RIGHT, Right);
        RegistryUtil.WriteIntValue(RegistryHive.CurrentUser, sKey, MultipleCameras.MC_KEY_TOP, Top);
        RegistryUtil.WriteIntValue(RegistryHive.CurrentUser, sKey, MultipleCameras.MC_KEY_BOTTOM, Bottom);
        RegistryUtil.WriteIntValue(RegistryHive.CurrentUser, sKey, MultipleCameras.MC_KEY_COLUMNWIDTH, ColumnWidth);
    }
}
