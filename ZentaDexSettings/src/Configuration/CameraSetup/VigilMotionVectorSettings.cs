/*
 * Holds the settings for a direction-of-motion alarm: a vector value, a timeout that defaults to
 * 1, and UI coordinates kept as a string.
 */
using System.Xml.Serialization;
using System.Text.Json;
using System.Text.Json.Serialization;
using ZentaDex.Settings.Support;

namespace ZentaDex.Settings.Configuration.CameraSetup;

public class VigilMotionVectorSettings : VigilSettingsBase<VigilMotionVectorSettings>
{
    public int Vector { get; set; }
    public int VectorTimeout { get; set; } = 1;
    public string VectorUICoords { get; set; } = "";
}
