/*
 * Holds the shared constants and path builders for the multiple-camera registry layout: a
 * per-channel key, with RowN subkeys under it and ChannelN subkeys under each row.
 */
namespace ZentaDex.Core.MultipleCameras;

static class MultipleCameras
{
    public const int MC_MAX_CAMERAS = 16;
    public const int MC_MAX_ROWS = 16;
    public const string MC_KEY = "MultipleCamera";
    public const string MC_KEY_ROW = "Row";
    public const string MC_KEY_CAMERA = "Camera";
    public const string MC_KEY_LEFT = "Left";
    public const string MC_KEY_RIGHT = "Right";
    public const string MC_KEY_TOP = "Top";
    public const string MC_KEY_BOTTOM = "Bottom";
    public const string MC_KEY_ROWHEIGHT = "RowHeight";
    public const string MC_KEY_COLUMNWIDTH = "ColumnWidth";

    /// <summary>
    /// These are the default row height and column width in the 320x240 coordinate space.
    /// </summary>
    public const int MULTIPLE_CAMERAS_HEIGHT = 240;
    public const int MULTIPLE_CAMERAS_WIDTH = 320;

    public static string MCRegKey(int nChannel)
    {
        return @"Software\ZENLELIX Tech\Vigil DVR\Channel" + nChannel + @"\" + MC_KEY;
    }
    public static string MCRegKeyRow(int nChannel, int nRow)
    {
        return MCRegKey(nChannel) + @"\" + MC_KEY_ROW + nRow;
    }
    public static string MCRegKeyCamera(int nChannel, int nRow, int nCamera)
    {
        // For example, channel 2, row 1, camera 3 gives ...\Channel2\MultipleCamera\Row1\Channel3.
        return MCRegKeyRow(nChannel, nRow) + @"\Channel" + nCamera;
    }
    /// <summary>
    /// An extension on int that builds dictionary keys such as "k5"; it is used for both row keys
    /// and camera keys.
    /// </summary>
    public static string MCKey(this int nKey)
    {
        return @"k" + nKey;
    }
}
