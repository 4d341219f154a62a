/*
 * Describes one row of a multiple-camera layout: its left and top position, a row height that
 * defaults to 240, and the channels placed in the row.
 */
using System.Xml.Serialization;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace ZentaDex.Settings.Configuration.CameraSetup;

public class VigilMultipleCameraRow : VigilSettingsBase<VigilMultipleCameraRow>
{
    public int Left { get; set; }
    public int Top { get; set; }
    public int RowHeight { get; set; } = 240;

    public List<VigilMultipleCameraChannel> Channels { get; set; } = new();
}
