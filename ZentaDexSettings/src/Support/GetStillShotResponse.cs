/*
 * Result of a still-shot request. It carries the image bytes and motion values with the source
 * dimensions, plus flags for signal loss, authentication failure and capture state, and a
 * reconnect time.
 */
namespace ZentaDex.Settings.Support
{
    public class GetStillShotResponse
    {
        public byte[] ImageBytes { get; set; }

        public int[] Motion { get; set; }

        public int OriginalWidth { get; set; }

        public int OriginalHeight { get; set; }

        public bool SignalLoss { get; set; }

        public bool SoftwareSignalLoss { get; set; }

        public int ReconnectTime { get; set; }

        public bool AuthFailed { get; set; }

        public bool NotCapturing { get; set; }
    }
}
