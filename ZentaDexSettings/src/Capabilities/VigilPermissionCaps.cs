/*
 * Describes one permission entry, with optional camera and audio channel numbers that default to
 * -1 and separate flags for whether each one applies.
 */
namespace ZentaDex.Settings.Capabilities
{
    public class VigilPermissionCaps
    {
        public int ID { get; set; }
        public string LanguageID { get; set; } = "";
        public string Description { get; set; } = "";
        public bool IsCameraChannel { get; set; }
        public int CameraChannel { get; set; } = -1;
        public bool IsAudioChannel { get; set; }
        public int AudioChannel { get; set; } = -1;
        public int NestingLevel { get; set; }
    }
}
